/*
 * Cycles a title label through a list of background names, wrapping around at both ends.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ChooseBrainstormBkgd : MonoBehaviour
{
    public List<string> backgrounds;

    public int i;

    public TextMeshProUGUI bkgdTitle;
    
    public void ChangeBackground(int step)
    {
        // With three names and i at 0, a step of -1 gives -1, which wraps to 2; stepping past 2
        // wraps to 0.
        i += step;
        if(i < 0)
        {
            i = backgrounds.Count - 1;
        }
        else if(i > backgrounds.Count - 1)
        {
            i = 0;
        }

        bkgdTitle.text = backgrounds[i];
    }

    public void SetBackground(int index)
    {
        // The index must be between 0 and Count - 1, or the list indexer throws.
        i = index;
        bkgdTitle.text = backgrounds[i];
    }

}
