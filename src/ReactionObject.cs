/*
 * Handles taps and long presses on one reaction shown on a note. A press shorter than 0.2 seconds
 * toggles the local user's vote through NoteReaction.NewLocalReaction; holding past 0.75 seconds
 * opens the note panel's list of users who gave this reaction, once per press. NoteReaction sets
 * reactionProperties when it creates the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReactionObject : MonoBehaviour
{
    NotePanel notePanel;
    NoteReaction noteReaction;

    [SerializeField]
    private SpriteRenderer reactionSpriteRenderer;
    public ReactionProperties reactionProperties;

    private float timer;
    private bool canOpen;

    private void Start()
    {
        notePanel = FindObjectOfType<NotePanel>();
        noteReaction = GetComponentInParent<NoteReaction>();
    }

    private void OnMouseDown()
    {
        timer = 0;
        canOpen = true;
        notePanel.actualNote = noteReaction.GetComponentInParent<NoteGestion>().gameObject;
        notePanel.WorldAnchor = notePanel.actualNote.GetComponent<NoteMovement>().settingsAnchor.transform;
    }

    private void OnMouseDrag()
    {
        timer += Time.deltaTime;

        if (timer > 0.75f && canOpen)
        {
            canOpen = false;
            // If the panel is already open, its old user rows are cleared before the new ones are
            // added.
            if (!notePanel.reactionPanel.activeSelf)
            {
                notePanel.reactionPanel.SetActive(true);
            }
            else
            {
                notePanel.reactionUserList.RemoveReactionUserList();
            }

            notePanel.WorldAnchor = notePanel.actualNote.GetComponent<NoteMovement>().settingsAnchor.transform;
            notePanel.reactionUserList.AddReactionUserList(reactionProperties.usersId, reactionProperties.reactionIndex);
            notePanel.UpdatePositionPanel();
        }
    }

    private void OnMouseUp()
    {
        // Presses between 0.2 and 0.75 seconds neither toggle the vote nor open the list.
        if (timer < 0.2f)
        {
            List<string> userId = new List<string>();
            userId.Add(noteReaction.client.gameManager.idMember);
            noteReaction.NewLocalReaction(reactionSpriteRenderer.sprite, userId, false);
        }
    }
}
