/*
 * Keeps one comment's reaction buttons, the children of this transform, in step with the comment's
 * reactionList, where list entry i and child i describe the same reaction. A local click goes
 * through NewReaction, which toggles the user's id in a reaction, updates the count label and
 * sends the whole reaction set with SendReaction. Server updates arrive through NewServerReaction.
 * NewReaction can run right after the prefab is instantiated, before Start, so it looks up the
 * manager and client itself when they are missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using TMPro;
using System;
using System.Linq;

public class BrainstormCommentReaction : MonoBehaviour
{
    /// <summary>
    /// Owner of the reactionList that the child buttons mirror position by position.
    /// </summary>
    [SerializeField] private BrainstormCommentObject commentObject;
    public GameObject reactionPrefab;
    private BrainstormCommentsManager brainstormCommentsManager;
    public WS_Client client;
    public SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    // Start is called before the first frame update
    void Start()
    {
        client = FindFirstObjectByType<WS_Client>();
        brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
    }

    /// <summary>
    /// The manager picks the state by comparing how many reaction types the shown comment has with
    /// the received list. Fewer received means a type vanished, more means a new one appeared, and
    /// equal means the same types with possibly changed user counts.
    /// </summary>
    public void NewServerReaction(int modificationState, ReactionWrapper reactionReceived)
    {
        // if modificationState = -1 => Delete reaction icon
        // if modificationState = 0 => Update reaction number
        // if modificationState = 1 => Create reaction icon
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
                UserLogManager.Instance.AddLog("Invalid modification state : " + modificationState, "NewServerReaction");
                break;
        }
    }

    /// <summary> Add a reaction to a comment </summary>
    /// <param name="reactionReceived">Reaction to add</param>
    private void AddReaction(ReactionWrapper reactionReceived)
    {
        // Appends only the first received reaction type missing locally, then stops. With local
        // types [0,2] and received [0,1,2], type 1 is added to the end of the list and its button
        // to the end of the children, so positions stay aligned even though the order differs from
        // the received list.
        for (int i = 0; i < reactionReceived.reactionList.Count; i++)
        {
            bool reactionFound = false;
            for (int j = 0; j < commentObject.properties.reactionListWrapper.reactionList.Count; j++)
            {
                if (reactionReceived.reactionList[i].reactionIndex == commentObject.properties.reactionListWrapper.reactionList[j].reactionIndex)
                {
                    reactionFound = true;
                    break;
                }
            }

            if (!reactionFound)
            {
                commentObject.properties.reactionListWrapper.reactionList.Add(reactionReceived.reactionList[i]);
                GameObject newReaction = Instantiate(reactionPrefab, transform);
                // The new button shows the count of users from the received entry, e.g. three ids
                // give "3", with its data, sprite and click listener as a local reaction has them.
                newReaction.GetComponentInChildren<TextMeshProUGUI>().text = reactionReceived.reactionList[i].usersId.Count.ToString();
                CommentReactionUIObject reactionUI = newReaction.GetComponent<CommentReactionUIObject>();
                reactionUI.reactionProperties = reactionReceived.reactionList[i];
                reactionUI.reactionImage.sprite = brainstormCommentsManager.commentReactionSprites[reactionReceived.reactionList[i].reactionIndex];
                newReaction.GetComponent<Button>().onClick.AddListener(() =>
                {
                    brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(reactionUI.reactionImage.gameObject);
                });
                break;
            }
        }
    }

    /// <summary> Remove a reaction from a comment </summary>
    /// <param name="reactionReceived">Reaction to remove</param>
    private void RemoveReaction(ReactionWrapper reactionReceived)
    {
        // Removes only the first local type absent from the received list. With local [0,1,2] and
        // received [0,2], entry 1 and child 1 go, which relies on child i matching list entry i.
        // Destroy takes effect at the end of the frame, so the child count still includes the
        // button until then.
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
        {
            bool reactionFound = false;
            for (int j = 0; j < reactionReceived.reactionList.Count; j++)
            {
                if (commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex == reactionReceived.reactionList[j].reactionIndex)
                {
                    reactionFound = true;
                    break;
                }
            }

            if (!reactionFound)
            {
                commentObject.properties.reactionListWrapper.reactionList.Remove(
                    commentObject.properties.reactionListWrapper.reactionList[i]);
                Destroy(transform.GetChild(i).gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Update the quantity of reaction on a comment
    /// </summary>
    /// <param name="reactionReceived">Reaction to update</param>
    private void UpdateReaction(ReactionWrapper reactionReceived)
    {
        // Compares counts by position, so it assumes both lists hold the same types in the same
        // order. With local counts [2,1] and received [2,3], child 1 is relabelled "3".
        for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
        {
            // Only the first count that differs is refreshed, on screen and in the stored usersId
            // list, so a later local toggle starts from the users the others see.
            if (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count != reactionReceived.reactionList[i].usersId.Count)
            {
                transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = reactionReceived.reactionList[i].usersId.Count.ToString();
                commentObject.properties.reactionListWrapper.reactionList[i].usersId = reactionReceived.reactionList[i].usersId;
                break;
            }
        }
    }

    /// <summary>
    /// Create or remove a reaction
    /// </summary>
    /// <param name="reactionSprite">Sprite of the reaction</param>
    /// <param name="userId">Id of the user </param>
    /// <param name="receiveReaction">True when the user received the reaction, false when the user send the reaction</param>
    public void NewReaction(Sprite reactionSprite, List<string> userId, bool receiveReaction)
    {
        // A local click toggles the user on the clicked reaction type, then broadcasts the
        // resulting set.
        if (!receiveReaction)
        {
            if (commentObject.properties.reactionListWrapper.reactionList.Count > 0)
            {
                for (int i = 0; i < commentObject.properties.reactionListWrapper.reactionList.Count; i++)
                {
                    // Sprites map to reactionIndex by their position in commentReactionSprites; a
                    // sprite not in that list gives -1.
                    if (commentObject.properties.reactionListWrapper.reactionList[i].reactionIndex == 
                        brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite))
                    {
                        foreach (var id in commentObject.properties.reactionListWrapper.reactionList[i].usersId)
                        {
                            if (id == userId[0])
                            {
                                // The user already reacted, so the click withdraws them. With
                                // other users left, the label drops by one; as the last user, the
                                // whole entry and its button are removed. The return right after
                                // the Remove also ends the foreach, which would otherwise fail on
                                // the changed list.
                                if (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count > 1)
                                {
                                    transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text =
                                        (commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count - 1).ToString();
                                    commentObject.properties.reactionListWrapper.reactionList[i].usersId.Remove(id);
                                    SendReaction();
                                }
                                else
                                {
                                    commentObject.properties.reactionListWrapper.reactionList.Remove(
                                        commentObject.properties.reactionListWrapper.reactionList[i]);
                                    Destroy(transform.GetChild(i).gameObject);
                                    SendReaction();
                                }
                                return;
                            }
                        }
                        
                        // The user had not reacted with this type yet. With usersId ["a","b"] and
                        // user "c", the label becomes "3".
                        commentObject.properties.reactionListWrapper.reactionList[i].usersId.Add(userId[0]);
                        transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = 
                            commentObject.properties.reactionListWrapper.reactionList[i].usersId.Count.ToString();
                        SendReaction();
                        return;
                    }
                }
            }

            // Reached when the list is empty or holds no entry of this type, so a new reaction
            // with this single user is appended along with a new button.
            GameObject instance = Instantiate(reactionPrefab, transform);
            instance.GetComponentInChildren<TextMeshProUGUI>().text = " 1";

            ReactionProperties reaction = new ReactionProperties();
            reaction.usersId.Add(userId[0]);
            reaction.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite);
            commentObject.properties.reactionListWrapper.reactionList.Add(reaction);

            // The listener reads the image when clicked, so it uses the sprite assigned below.
            instance.GetComponent<Button>().onClick.AddListener(() =>
            {
                brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(
                    instance.GetComponent<CommentReactionUIObject>().reactionImage.gameObject);
            });

            instance.GetComponent<CommentReactionUIObject>().reactionProperties = reaction;
            instance.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
            SendReaction();
        }
        else
        {
            // Builds a button from loaded data without touching reactionList or sending anything.
            // The label shows the number of user ids given.
            GameObject instance = Instantiate(reactionPrefab, transform);
            instance.GetComponentInChildren<TextMeshProUGUI>().text = userId.Count.ToString();
            instance.GetComponent<Button>().onClick.AddListener(() =>
            {
                brainstormCommentsManager.commentAction.CommentMenuReactionInteraction(
                    instance.GetComponent<CommentReactionUIObject>().reactionImage.gameObject);
            });
            ReactionProperties reaction = new ReactionProperties();
            // Keeps the caller's list object rather than a copy, so both refer to the same ids.
            reaction.usersId = userId;
            if (!brainstormCommentsManager)
                brainstormCommentsManager = FindFirstObjectByType<BrainstormCommentsManager>();
            reaction.reactionIndex = brainstormCommentsManager.commentReactionSprites.IndexOf(reactionSprite);
            instance.GetComponent<CommentReactionUIObject>().reactionProperties = reaction;
            instance.GetComponent<CommentReactionUIObject>().reactionImage.sprite = reactionSprite;
        }
    }

    /// <summary>
    /// Sends the full current reaction set, not a change, with one row per reaction and user pair.
    /// The id_react value is reactionIndex + 1, matching the - 1 applied when comments are parsed.
    /// For example, index 0 with users ["4","7"] gives two rows, {id_react:1,id_mb:"4"} and
    /// {id_react:1,id_mb:"7"}. An empty list sends an empty array.
    /// </summary>
    public void SendReaction()
    {
        JObject jsonObject = new JObject();
        jsonObject["idComment"] = commentObject.properties.idComment;
        jsonObject["brainstormCode"] = brainstormCommentsManager.actualBrainstormCode;

        JArray reactions = new JArray();
        foreach (var reaction in commentObject.properties.reactionListWrapper.reactionList)
        {
            foreach (var user in reaction.usersId)
            {
                var reactionObject = new JObject();
                reactionObject["id_react"] = reaction.reactionIndex + 1;
                reactionObject["id_mb"] = user;
                reactions.Add(reactionObject);
            }
        }
        
        jsonObject["reaction"] = reactions;

        // The payload travels as a JSON string inside DataEmit, which JsonUtility then serializes.
        var dataToSend = new DataEmit
        {
            action = "new comment reaction",
            properties = jsonObject.ToString()
        };

        // The client may still be unset when a reaction is sent before Start has run.
        if (client == null)
        {
            client = FindFirstObjectByType<WS_Client>();
        }
        client.SendData(JsonUtility.ToJson(dataToSend));
        argument.Clear();
    }
}
