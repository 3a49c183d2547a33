/*
 * Keeps a note's reaction list and its row of reaction child objects in step, both for changes the
 * local user makes and for changes the server pushes. NewServerReaction takes the server's full
 * reaction list with a state code and dispatches to add, update or remove; NewLocalReaction
 * toggles the local user's vote and sends the whole list back through SendReaction. The code
 * relies on entry i of noteGestion.note.reactionListWrapper.reactionList being child i of this
 * transform, with two other children always kept last. Beyond three reactions, extra ones are
 * hidden and tracked by ShowMoreReaction or, when the row is expanded, by HideMoreReaction.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoteReaction : MonoBehaviour
{
    /// <summary>
    /// Instantiated for each new reaction; its hierarchy must hold a TextMeshPro for the count, a
    /// SpriteRenderer for the icon and a ReactionObject.
    /// </summary>
    public GameObject reactionPrefab;

    public NoteGestion noteGestion;
    
    public ShowMoreReaction showMoreReaction;
    public HideMoreReaction hideMoreReaction;

    /// <summary>
    /// Supplies noteReactions, the sprite list whose positions are the reactionIndex values stored
    /// in each reaction.
    /// </summary>
    private NewNoteSystemManager newNoteSystemManager;
    
    /// <summary>
    /// Public so ReactionObject and SettingsObject can read the local user's member id through
    /// client.gameManager.
    /// </summary>
    public WS_Client client;

    private void Start()
    {
        client = FindObjectOfType<WS_Client>();
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
    }

    /// <summary>
    /// modificationState -1 removes, 0 updates and 1 adds; reactionReceived is the note's complete
    /// reaction list as the server now holds it, and each handler diffs it against the local list
    /// and applies at most one change.
    /// </summary>
    public void NewServerReaction(int modificationState, ReactionWrapper reactionReceived)
    {
        switch (modificationState)
        {
            case -1:
                RemoveReaction(reactionReceived);
                break;
            case 0:
                UpdateReaction(reactionReceived);
                break;
            case 1:
                AddReaction(reactionReceived);
                break;
            default:
                Debug.LogWarning("Invalid modification state : " + modificationState);
                UserLogManager.Instance.AddLog($"Invalid modification state : {modificationState}");
                break;
        }
    }

    private void AddReaction(ReactionWrapper reactionReceived)
    {
        // Looks for the first received reaction whose reactionIndex is not yet in the local list;
        // only that one is added, since the outer loop ends with break after it.
        for (int i = 0; i < reactionReceived.reactionList.Count; i++)
        {
            bool reactionListed = false;

            for (int j = 0; j < noteGestion.note.reactionListWrapper.reactionList.Count; j++)
            {
                if (reactionReceived.reactionList[i].reactionIndex == noteGestion.note.reactionListWrapper.reactionList[j].reactionIndex)
                {
                    reactionListed = true;
                    break;
                }
            }
            
            if (!reactionListed)
            {
                noteGestion.note.reactionListWrapper.reactionList.Add(reactionReceived.reactionList[i]);
                GameObject newReaction = Instantiate(reactionPrefab, transform);
                // Places the new object just before the two last children, so it becomes the last
                // reaction and lines up with the list entry just appended.
                newReaction.transform.SetSiblingIndex(transform.childCount -3);
                newReaction.GetComponentInChildren<TextMeshPro>().text = reactionReceived.reactionList[i].usersId.Count.ToString();
                newReaction.GetComponentInChildren<SpriteRenderer>().sprite = newNoteSystemManager.noteReactions[reactionReceived.reactionList[i].reactionIndex];
                newReaction.GetComponent<ReactionObject>().reactionProperties = reactionReceived.reactionList[i];
                // From the fourth reaction on, a new one either hides behind the show-more control
                // or, if the row is expanded (hideMoreReaction active), stays visible and is
                // recorded so a later collapse hides it. For example, with three reactions shown
                // and the row collapsed, a fourth is deactivated and the show-more control is
                // turned on.
                if (noteGestion.note.reactionListWrapper.reactionList.Count > 3)
                {
                    if(!hideMoreReaction.gameObject.activeSelf)
                    {
                        showMoreReaction.reactionsToShow.Add(newReaction);
                        newReaction.SetActive(false);
                        if(!showMoreReaction.gameObject.activeSelf)
                        {
                            showMoreReaction.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        hideMoreReaction.reactionsToHide.Add(newReaction);
                    }
                }

                break;
            }
        }
    }

    private void RemoveReaction(ReactionWrapper reactionReceived)
    {
        // Finds the first local reaction whose reactionIndex is missing from the received list and
        // deletes both that entry and the child at the same position i.
        for (int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++)
        {
            bool stillListed = false;

            for (int j = 0; j < reactionReceived.reactionList.Count; j++)
            {
                if (noteGestion.note.reactionListWrapper.reactionList[i].reactionIndex == reactionReceived.reactionList[j].reactionIndex)
                {
                    stillListed = true;
                    break;
                }
            }
            
            if (!stillListed)
            {
                noteGestion.note.reactionListWrapper.reactionList.Remove(noteGestion.note.reactionListWrapper.reactionList[i]);
                
                // The child is taken out of both bookkeeping lists before it is destroyed, so
                // neither list keeps a reference to a destroyed object.
                if(showMoreReaction.reactionsToShow.Contains(transform.GetChild(i).gameObject))
                    showMoreReaction.reactionsToShow.Remove(transform.GetChild(i).gameObject);
                
                if(hideMoreReaction.reactionsToHide.Contains(transform.GetChild(i).gameObject))
                    hideMoreReaction.reactionsToHide.Remove(transform.GetChild(i).gameObject);
                
                // Destroy takes effect at the end of the frame, so CheckRemainingReactions below
                // still finds this child in the hierarchy.
                Destroy(transform.GetChild(i).gameObject);

                // With three or fewer reactions left, there is nothing to hide behind "show more",
                // so both controls are reset and the hidden reactions are shown again.
                if (noteGestion.note.reactionListWrapper.reactionList.Count < 4)
                {
                    showMoreReaction.gameObject.SetActive(false);
                    showMoreReaction.reactionsToShow.Clear();
                    hideMoreReaction.gameObject.SetActive(false);
                    hideMoreReaction.reactionsToHide.Clear();
                }
                // Refills the visible slots after the removal, possibly showing a reaction that
                // was hidden.
                CheckRemainingReactions();
                
                break;
            }
        }
    }

    /// <summary>
    /// Compares user counts position by position and applies the first entry whose count differs,
    /// replacing the local entry, its ReactionObject properties and the shown count. The received
    /// list is read with the same index i, so it must be in local order and at least as long.
    /// Example: local counts [2,1] and received [2,3] give i=1, and that label becomes "3".
    /// </summary>
    private void UpdateReaction(ReactionWrapper reactionReceived)
    {
        for (int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++)
        {
            if (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count !=
                reactionReceived.reactionList[i].usersId.Count)
            {
                transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = reactionReceived
                    .reactionList[i].usersId.Count.ToString();
                transform.GetChild(i).GetComponent<ReactionObject>().reactionProperties =
                    reactionReceived.reactionList[i];
                noteGestion.note.reactionListWrapper.reactionList[i] = reactionReceived.reactionList[i];
                break;
            }
        }
    }
    
    /// <summary>
    /// With reactionReceived false this is a tap by the local user and userId holds only that
    /// user's id: the vote is removed if the user already gave this reaction (deleting the reaction
    /// when it was the last vote), added if the reaction exists without it, or a new reaction is
    /// created, and the whole list is then sent. With reactionReceived true it only builds a
    /// display object from a full user list, without touching noteGestion's list or sending
    /// anything.
    /// </summary>
    public void NewLocalReaction(Sprite reactionSprite, List<string> userId, bool reactionReceived)
    {
        // Start may not have run yet when this is first called, so the manager is looked up here
        // when still unset.
        if (!newNoteSystemManager)
        {
            newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();
        }
        if (!reactionReceived)
        {
            if (noteGestion.note.reactionListWrapper.reactionList.Count > 0)
            {
                for (int i = 0; i < noteGestion.note.reactionListWrapper.reactionList.Count; i++)
                {
                    // A sprite's position in noteReactions is the reaction's id, so the tapped
                    // sprite is matched by IndexOf.
                    if (noteGestion.note.reactionListWrapper.reactionList[i].reactionIndex == newNoteSystemManager.noteReactions.IndexOf(reactionSprite))
                     {
                        foreach (string reactedUserId in noteGestion.note.reactionListWrapper.reactionList[i].usersId)
                        {
                            if (reactedUserId == userId[0])
                            {
                                // With other voters left only the count drops: users [a,b] with a
                                // tapping show "1" and lose a. The return right after Remove also
                                // matters, since the foreach over usersId cannot go on once that
                                // list has changed.
                                if (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count > 1)
                                {
                                    transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = (noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count - 1).ToString();
                                    noteGestion.note.reactionListWrapper.reactionList[i].usersId.Remove(reactedUserId);
                                    SendReaction();
                                    return;
                                }
                                else
                                {
                                    // Last voter: the entry and its child at position i go away,
                                    // with the same cleanup as RemoveReaction.
                                    noteGestion.note.reactionListWrapper.reactionList.Remove( noteGestion.note.reactionListWrapper.reactionList[i]);
                                
                                    if(showMoreReaction.reactionsToShow.Contains(transform.GetChild(i).gameObject))
                                        showMoreReaction.reactionsToShow.Remove(transform.GetChild(i).gameObject);
                                
                                    if(hideMoreReaction.reactionsToHide.Contains(transform.GetChild(i).gameObject))
                                        hideMoreReaction.reactionsToHide.Remove(transform.GetChild(i).gameObject);
                                
                                    Destroy(transform.GetChild(i).gameObject);

                                    if (noteGestion.note.reactionListWrapper.reactionList.Count < 4)
                                    {
                                        showMoreReaction.gameObject.SetActive(false);
                                        showMoreReaction.reactionsToShow.Clear();
                                        hideMoreReaction.gameObject.SetActive(false);
                                        hideMoreReaction.reactionsToHide.Clear();
                                    }
                                    CheckRemainingReactions();
                                    SendReaction();
                                    
                                    return;
                                }
                            }
                        }

                        // Reached only when the matching reaction exists without this user, so the
                        // vote is added and the count redrawn.
                        noteGestion.note.reactionListWrapper.reactionList[i].usersId.Add(userId[0]);
                        transform.GetChild(i).GetComponentInChildren<TextMeshPro>().text = noteGestion.note.reactionListWrapper.reactionList[i].usersId.Count.ToString();
                        SendReaction();
                        return;
                     }
                }
            }

            // No reaction with this sprite exists yet, so a new one with a count of 1 is created
            // as the last reaction.
            GameObject newReaction = Instantiate(reactionPrefab, transform);
            newReaction.transform.SetSiblingIndex(transform.childCount -3);
            newReaction.GetComponentInChildren<TextMeshPro>().text = "1";

            newReaction.GetComponentInChildren<SpriteRenderer>().sprite = reactionSprite;
            
            ReactionProperties reaction = new ReactionProperties();
            reaction.usersId.Add(userId[0]);
            reaction.reactionIndex = newNoteSystemManager.noteReactions.IndexOf(reactionSprite);
            noteGestion.note.reactionListWrapper.reactionList.Add(reaction);
            newReaction.GetComponent<ReactionObject>().reactionProperties = reaction;

            if (noteGestion.note.reactionListWrapper.reactionList.Count > 3)
            {
                if(!hideMoreReaction.gameObject.activeSelf)
                {
                    showMoreReaction.reactionsToShow.Add(newReaction);
                    newReaction.SetActive(false);
                    if(!showMoreReaction.gameObject.activeSelf)
                    {
                        showMoreReaction.gameObject.SetActive(true);
                    }
                }
                else
                {
                    hideMoreReaction.reactionsToHide.Add(newReaction);
                }
            }
            
            SendReaction();
        }
        else
        {
                // The count shown is the number of ids received, and the same list object becomes
                // the reaction's usersId.
                GameObject newReaction = Instantiate(reactionPrefab, transform);
                newReaction.transform.SetSiblingIndex(transform.childCount -3);
                TextMeshPro reactionText = newReaction.GetComponentInChildren<TextMeshPro>();
                reactionText.text = userId.Count.ToString();
                
                newReaction.GetComponentInChildren<SpriteRenderer>().sprite = reactionSprite;

                ReactionProperties reaction = new ReactionProperties();
                reaction.usersId = userId;
                reaction.reactionIndex = newNoteSystemManager.noteReactions.IndexOf(reactionSprite);
                newReaction.GetComponent<ReactionObject>().reactionProperties = reaction;
                
                // childCount includes the two trailing children, so more than five children means
                // more than three reactions; the fourth reaction makes six children and is hidden
                // behind show-more.
                if (transform.childCount > 5)
                {
                    showMoreReaction.reactionsToShow.Add(newReaction);
                    newReaction.SetActive(false);
                    if (!showMoreReaction.gameObject.activeSelf)
                    {
                        showMoreReaction.gameObject.SetActive(true);
                    }
                }
        }
    }

    /// <summary>
    /// Refills the visible slots after a removal. When the row is expanded, it finds the reaction
    /// at sibling index 3 and, if the first entry of reactionsToHide sits before index 4, drops
    /// that reaction from reactionsToHide so a collapse will not hide it. When collapsed, it shows
    /// every hidden reaction if fewer than four remain, or else only the one at sibling index 3,
    /// the fourth slot.
    /// </summary>
    private void CheckRemainingReactions()
    {
        // true includes inactive objects, which are the hidden reactions this method may show
        // again.
        ReactionObject[] reactionObjects = GetComponentsInChildren<ReactionObject>(true);
        foreach (var reaction in reactionObjects)
        {
            if (hideMoreReaction.gameObject.activeSelf)
            {
                if (reaction.transform.GetSiblingIndex() == 3)
                {
                    if (hideMoreReaction.reactionsToHide[0].transform.GetSiblingIndex() < 4)
                    {
                        hideMoreReaction.reactionsToHide.Remove(reaction.gameObject);
                    }

                    break;
                }
            }
            else if (!reaction.gameObject.activeSelf)
            {
                if (noteGestion.note.reactionListWrapper.reactionList.Count < 4)
                {
                    reaction.gameObject.SetActive(true);
                }
                else if (reaction.transform.GetSiblingIndex() == 3)
                {
                    reaction.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sends the note id and its full reaction list as a "new reaction" action; JsonUtility turns
    /// the list into a string that is stored as a string value in the JObject, so properties
    /// carries that JSON nested as text.
    /// </summary>
    private void SendReaction()
    {
        JObject allProperties = new JObject();
        allProperties["id"] = noteGestion.note.id;
        ReactionWrapper reactionWrapper = new ReactionWrapper();
        reactionWrapper.reactionList = noteGestion.note.reactionListWrapper.reactionList;
        allProperties["reactionListWrapper"] = JsonUtility.ToJson(reactionWrapper);

        DataEmit newMessageEmit = new DataEmit
        {
            action = "new reaction",
            properties = allProperties.ToString()
        };
        // client is set in Start, so it is looked up again if it is still null when a reaction is
        // sent.
        if (client == null)
        {
            client = (WS_ViewBrainstorm)FindObjectOfType<WS_Client>();
        }
        
        client.SendData(JsonUtility.ToJson(newMessageEmit));
    }
}
