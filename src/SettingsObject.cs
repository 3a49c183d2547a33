/*
 * Runs the actions of a note's settings menu. NoteSettingsInteraction first refreshes which note
 * it acts on from NotePanel.actualNote, then dispatches on the clicked object's name: Modify and
 * Delete go through NewNoteSystemManager, and any other object is taken as a reaction button whose
 * Image sprite is added as the local user's reaction. UpdateObjectState shows or hides the modify
 * and delete entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsObject : MonoBehaviour
{
    [SerializeField] private GameObject note;
    [SerializeField] private NotePanel notePanel;

    [SerializeField] private NoteMovement noteMovement;
    [SerializeField] public NoteReaction noteReaction;

    [SerializeField] private GameObject reactionBackground;

    [SerializeField] private NewNoteSystemManager newNoteSystemManager;

    [SerializeField] private BoxCollider2D closeUICollider;
    
    [Header("Settings Object")]
    [SerializeField] private GameObject modifyObject;
    [SerializeField] private GameObject reactionObject;
    [SerializeField] private GameObject deleteObject;
    
    private void Start()
    {
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
    }

    void OnEnable()
    {
        if (!closeUICollider.enabled)
        {
            closeUICollider.enabled = true;
        }
    }

    public void NoteSettingsInteraction(GameObject obj)
    {
        SetValue();
        
        // Any object not named Modify or Delete falls to the default case, so reaction buttons
        // need no particular name.
        switch (obj.name)
        {
            case "Modify":
                newNoteSystemManager.ResetNote(false);
                newNoteSystemManager.SetUpdateNote(noteMovement.gameObject, 
                    note.GetComponent<NoteGestion>());
                noteMovement.ModifyPanel();
                break;
            
            case "Delete":
                newNoteSystemManager.SetUpdateNote(noteMovement.gameObject,
                    note.GetComponent<NoteGestion>());
                newNoteSystemManager.HideNote(false);
                gameObject.SetActive(false);
                break; 
            
            default:
                // The default case uses the manager's noteReaction rather than the one SetValue
                // just found on the note.
                noteReaction = newNoteSystemManager.noteReaction;
                List<string> userId = new List<string>();
                userId.Add(noteReaction.client.gameManager.idMember);
                
                noteReaction.NewLocalReaction(obj.GetComponent<Image>().sprite, userId, false);
                break;
        }
    }
    
    public void UpdateObjectState(bool modify, bool delete)
    {
        modifyObject.SetActive(modify);
        deleteObject.SetActive(delete);
    }


    public void SetValue()
    {
        // Keeps the previously chosen note when the panel has no current note.
        if (notePanel.actualNote)
        {
            note = notePanel.actualNote;
        }
        
        
        if(note)
        {
            noteMovement = note.GetComponent<NoteMovement>();
            noteReaction = note.GetComponentInChildren<NoteReaction>();
        }
    }
}
