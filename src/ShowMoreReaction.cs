/*
 * Expands a note's reaction row: Show activates each hidden reaction, moves it into
 * HideMoreReaction's list so it can be hidden again, then swaps this control for the hide control.
 * Awake starts the control inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowMoreReaction : MonoBehaviour
{
    private NoteReaction noteReaction;

    private void Awake()
    {
        noteReaction = GetComponentInParent<NoteReaction>();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        for (int i = 0; i < reactionsToShow.Count; i++)
        {
            if (!reactionsToShow[i].activeInHierarchy)
            {
                reactionsToShow[i].SetActive(true);
                noteReaction.hideMoreReaction.reactionsToHide.Add(reactionsToShow[i]);
            }
        }
        
        reactionsToShow.Clear();
        noteReaction.hideMoreReaction.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    
    public List<GameObject> reactionsToShow = new List<GameObject>();
}
