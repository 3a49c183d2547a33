/*
 * Hides the extra reaction objects. Hide turns off each listed object that is active in the
 * hierarchy and passes it to the show-more control of the parent NoteReaction. It then shows that
 * control and hides this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideMoreReaction : MonoBehaviour
{
    public List<GameObject> reactionsToHide = new();

    private NoteReaction noteReaction;

    void Awake()
    {
        noteReaction = GetComponentInParent<NoteReaction>();
        gameObject.SetActive(false);
    }
    public void Hide()
    {
        for(int i = 0; i < reactionsToHide.Count; i++)
        {
            // Inactive entries are not passed on; the Clear below drops them.
            if (reactionsToHide[i].activeInHierarchy)
            {
                reactionsToHide[i].SetActive(false);
                noteReaction.showMoreReaction.reactionsToShow.Add(reactionsToHide[i]);
            }
        }

        reactionsToHide.Clear();
        noteReaction.showMoreReaction.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
