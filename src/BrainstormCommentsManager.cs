using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Serializable so JsonUtility can read and write it for socket messages.
/// </summary>
[System.Serializable]
public class BrainstormCommentProperties
{
    public string idMember;
    public string idComment;
    public string lastname;
    public string firstname;
    public string brainstormCode;
    public string comment;
    public string dateComment;
    public bool answerComment;
    public string commmentToAnswer;
    public string idParentComment;
    public ReactionWrapper reactionListWrapper = new ReactionWrapper();
}

[System.Serializable]
public class BrainstormCommentsList
{
    public List<BrainstormCommentProperties> commentsList =
        new List<BrainstormCommentProperties>();
}

/// <summary>
/// Loads, creates, edits and deletes comments of the selected brainstorm; the order of children
/// under commentParent is assumed to match the order of that brainstorm's commentsList.
/// </summary>
public class BrainstormCommentsManager : MonoBehaviour
{
    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();
    public WS_Client ws;
    public GameManager gameManager;
    public string actualBrainstormCode;
    public int commentCounter;
    public GameObject brainstormGrid;
    public GameObject commentParent;
    public ScrollRectEx scrollRect;
    public GameObject commentPrefab;
    public SetCommentMenu commentAction;
    public GameObject actualBrainstorm;
    public GameObject actualComment;
    public BrainstormCommentProperties actualCommentProperties;
    public TMP_InputField commentsInputField;
    public bool modifyAComment;
    public bool answerToComment;
    public string baseCommentForAnswer;
    public string baseCommentId;

    [Header("Reaction")]
    public List<Sprite> commentReactionSprites;

    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
    }

    /// <summary>
    /// This method clears the comments from the parent game object and sets the data for the new
    /// selected brainstorm
    /// </summary>
    /// <param name="brainstormCode">The brainstormCode parameter is the code assigned to a particular
    /// brainstorm session. It is used to identify and retrieve the comments associated with that
    /// brainstorm</param>
    /// <param name="brainstormObject">The "brainstormObject" is a GameObject that represents a
    /// brainstorming session in the game. It is used to store and manage the properties and comments
    /// associated with that brainstorming session</param>
    public void ClickOnBrainstorm(string brainstormCode, GameObject brainstormObject)
    {
        actualBrainstormCode = brainstormCode;
        actualBrainstorm = brainstormObject;
        ClearComments();
    }

    /// <summary>
    /// This function receives brainstorm comments, converts them to a list of strings, and then
    /// creates comment properties objects from the JSON data.
    /// </summary>
    /// <param name="brainstormComments">The brainstormComments parameter is a JSON string that contains
    /// a list of brainstorm comments. Each comment is represented as a JSON object with properties such
    /// as idMember, idComment, lastname, firstname, comment, dateComment, and idParentComment. The
    /// function parses the JSON string and creates</param>
    public void CommentsReceived(string brainstormComments)
    {
        // Convert the json array to a List<string>
        List<string> commentsList = JArray.Parse(brainstormComments)
            .Select(brainstorm => brainstorm.ToString()).ToList();
        // Clears again because a reply can arrive after ClickOnBrainstorm has already cleared.
        ClearComments();
        
        foreach (var comment in commentsList)
        {
            // Parse each comment from a json to comment object
            JObject commentJson = JObject.Parse(comment);
            BrainstormCommentProperties properties = new BrainstormCommentProperties
            {
                idMember = commentJson["idMember"]?.ToString(),
                idComment = commentJson["idComment"]?.ToString(),
                lastname = commentJson["lastname"]?.ToString(),
                firstname = commentJson["firstname"]?.ToString(),
                comment = commentJson["comment"]?.ToString(),
                dateComment = commentJson["dateComment"]?.ToString(),
                idParentComment = commentJson["idParentComment"]?.ToString()
            };

            // Split the json reaction in a List
            if (commentJson["reaction"]?.ToString() != "[]")
            {
                // Rows arrive one per user and reaction; rows with the same id_react are merged
                // into one entry, and a repeated user is not added twice.
                JArray reactions = JArray.Parse(commentJson["reaction"].ToString());
                List<ReactionProperties> reactionList = new List<ReactionProperties>();
                for (int i = 0; i < reactions.Count; i++)
                {
                    JObject reactionRow = JObject.Parse(reactions[i].ToString());
                    if (reactionList.Count > 0)
                    {
                        // if reaction type already exist, add the user to the same reaction else add another reaction
                        bool reactionTypeExists = false;
                        foreach (var reaction in reactionList)
                        {
                            if (reaction.reactionIndex == (int)reactionRow["id_react"] - 1)
                            {
                                reactionTypeExists = true;
                                if (reaction.usersId.Contains(reactionRow["id_mb"]?.ToString()))
                                    break;
                                reaction.usersId.Add(reactionRow["id_mb"]?.ToString());
                                break;
                            }
                        }

                        if (!reactionTypeExists)
                        {
                            reactionList.Add(new ReactionProperties
                            {
                                reactionIndex = (int)reactionRow["id_react"] - 1,
                                usersId = new List<string> { reactionRow["id_mb"]?.ToString() }
                            });
                        }
                    }
                    else
                    {
                        reactionList.Add(new ReactionProperties
                        {
                            reactionIndex = (int)reactionRow["id_react"] - 1,
                            usersId = new List<string> { reactionRow["id_mb"]?.ToString() }
                        });
                    }
                }
                
                properties.reactionListWrapper = new ReactionWrapper { reactionList = reactionList };
            }

            actualCommentProperties = properties;
            // CreateComment reads actualCommentProperties, so it must be set first.
            CreateComment(true);
        }
    }

    /// <summary>
    /// This method destroys every comment object displayed under the comment parent.
    /// </summary>
    private void ClearComments()
    {
        for (int i = commentParent.transform.childCount - 1; i >= 0; i--) Destroy(commentParent.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// This method sends a comment to a server or updates an existing comment, and also adds the
    /// comment to a list.
    /// </summary>
    public void CommentInteraction()
    {
        if (commentsInputField.text.Length > 0)
        {
            if (modifyAComment)
            {
                ModifyComment(false);
                argument.Clear();
                argument.Add("comment", commentsInputField.text);
                argument.Add("idComment", actualComment.GetComponent<BrainstormCommentObject>().properties.idComment);
                // The screen text changes at once; the server answer then sets it again through
                // CommentUpdatedOnBDD.
                ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/update.php", CommentUpdatedOnBDD, argument);
                modifyAComment = false;
                ResetInputField();
            }
            else
            {
                argument.Clear();
                argument.Add("idBrainstorm", actualBrainstorm.GetComponent<BrainstormInfo>().properties.idBrainstorm.ToString());
                argument.Add("comment", commentsInputField.text);
                // Only replies carry idParentComment.
                if (answerToComment)
                    argument.Add("idParentComment", baseCommentId);
                ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/create.php", CommentCreatedOnBDD, argument);
                ResetInputField();
            }
        }
        else
        {
            // An empty send leaves edit and reply mode.
            modifyAComment = false;
            answerToComment = false;
        }
    }

    /// <summary>
    /// This function creates a new comment object in a specific parent object based on whether the
    /// comment is being received or created by the current user.
    /// </summary>
    /// <param name="receiveComment">A boolean value that indicates whether the comment is being
    /// received from another user or being created by the current user.</param>
    private void CreateComment(bool receiveComment)
    {
        actualComment = Instantiate(commentPrefab, commentParent.transform);
        SetEventTrigger();
        BrainstormCommentObject objectComment = actualComment.GetComponent<BrainstormCommentObject>();
        BrainstormInfo objectBrainstorm = actualBrainstorm.GetComponent<BrainstormInfo>();

        if (!receiveComment)
        {
            // Local comments get a counter id, which may differ from the id the server gives.
            commentCounter++;
            // Create Base comment

            actualCommentProperties = objectComment.properties;
            if (answerToComment)
            {
                objectComment.answerComment.SetActive(true);
                objectComment.classicComment.SetActive(false);
                objectComment.textToAnswer.text = baseCommentForAnswer;
                objectComment.answerCommentText.text = commentsInputField.text;
                actualCommentProperties.commmentToAnswer = baseCommentForAnswer;
                actualCommentProperties.answerComment = true;
                actualCommentProperties.idParentComment = baseCommentId;
                actualComment.GetComponent<tools.TMPSizeFitter>().isAnswer = true;
                answerToComment = false;
            }
            else
            {
                objectComment.classicCommentText.text = commentsInputField.text;
            }

            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            actualCommentProperties.idMember = gameManager.idMember;
            actualCommentProperties.idComment = commentCounter.ToString();
            actualCommentProperties.brainstormCode = actualBrainstormCode;
            actualCommentProperties.comment = commentsInputField.text;
            ResetInputField();
        }
        else
        {
            // An empty idParentComment means a top-level comment; a null one, when the field is
            // missing in the JSON, is handled as a reply.
            if (actualCommentProperties.idParentComment != "")
            {
                objectComment.answerComment.SetActive(true);
                objectComment.classicComment.SetActive(false);
                objectComment.textToAnswer.text =
                    SearchParentComment(actualCommentProperties.idParentComment);
                objectComment.answerCommentText.text = actualCommentProperties.comment;
                objectComment.answerName.text =
                    actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
                actualCommentProperties.answerComment = true;
                actualComment.GetComponent<tools.TMPSizeFitter>().isAnswer = true;
                answerToComment = false;
            }
            else
            {
                objectComment.classicCommentText.text = actualCommentProperties.comment;
                objectComment.classicName.text =
                    actualCommentProperties.firstname + " " + actualCommentProperties.lastname;
            }

            actualComment.GetComponent<HoverPassTrough>().SetScrollRect(scrollRect);
            // Buttons are made in list order so child i matches reaction i.
            if (actualCommentProperties.reactionListWrapper.reactionList.Count > 0)
            {
                for (int j = 0; j < actualCommentProperties.reactionListWrapper.reactionList.Count; j++)
                {
                    // Init Reaction Button
                    objectComment.GetComponentInChildren<BrainstormCommentReaction>().NewReaction(
                        commentReactionSprites[actualCommentProperties.reactionListWrapper.reactionList[j].reactionIndex],
                        actualCommentProperties.reactionListWrapper.reactionList[j].usersId, true);
                }
            }

            objectComment.properties = actualCommentProperties;
        }

        // Skips ids already in the list, so receiving the same comment again does not add it
        // twice.
        if (objectBrainstorm.commentsList.Count != 0)
        {
            if (objectBrainstorm.commentsList.All(comment => comment.idComment != actualCommentProperties.idComment))
            {
                objectBrainstorm.commentsList.Add(actualCommentProperties);
            }
        }
        else
        {
            objectBrainstorm.commentsList.Add(actualCommentProperties);
        }
    }

    /// <summary>
    /// This function broadcasts a comment created in the database through the web socket and then
    /// displays it.
    /// </summary>
    /// <param name="commentProperties">The commentProperties parameter is a string that contains the
    /// properties of a comment on a brainstorm. It may include information such as the comment text,
    /// the user who created the comment, and the date and time the comment was created.</param>
    private void CommentCreatedOnBDD(string commentProperties)
    {
        Debug.Log("properties : " + commentProperties);
        DataEmit castedProperties = new DataEmit
        {
            action = "new brainstorm comment",
            properties = commentProperties
        };
        ws.SendData(JsonUtility.ToJson(castedProperties));
        BrainstormCommentProperties createdComment =
            JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        // The sender shows its own comment through the same path as comments received from others.
        CheckNewCommentReceived(createdComment);
    }

    private void CommentUpdatedOnBDD(string commentProperties)
    {
        DataEmit castedProperties = new DataEmit
        {
            action = "update brainstorm comment",
            properties = commentProperties
        };
        ws.SendData(JsonUtility.ToJson(castedProperties));
        actualCommentProperties =
            JsonUtility.FromJson<BrainstormCommentProperties>(commentProperties);
        ModifyComment(true);
    }

    private void CommentDestroyOnBdd(string commentsDestroyed)
    {
        JObject properties = new JObject();
        properties["brainstormCode"] = actualBrainstormCode;
        properties["comments"] = commentsDestroyed;

        DataEmit castedProperties = new DataEmit
        {
            action = "delete brainstorm comment",
            properties = properties.ToString()
        };

        ws.SendData(JsonUtility.ToJson(castedProperties));
        // The same payload is handled locally as if it had been received.
        CheckCommentToDelete(properties.ToString());
    }

    /// <summary>
    /// This function searches for a parent comment based on its ID and returns a string containing
    /// information about the comment.
    /// </summary>
    /// <param name="parentId">The parentId parameter is a string that represents the unique identifier
    /// of the parent comment that we want to search for among the comments of the current
    /// BrainstormInfo object.</param>
    /// <returns>
    /// The method is returning a string that contains the first and last name of the comment's author,
    /// as well as the first two words of the comment's text (or less if the comment is shorter). If no
    /// comment with the specified `parentId` is found, the method returns `null`.
    /// </returns>
    private string SearchParentComment(string parentId)
    {
        BrainstormCommentObject[] commentsObjects = FindObjectsByType<BrainstormCommentObject>(FindObjectsSortMode.None);

        foreach (var comment in commentsObjects)
        {
            if (comment.properties.idComment == parentId)
            {
                var words = comment.properties.comment.Split(" ");
                // Shows at most the first two words, e.g. "Great idea here" gives " "Great idea
                // ..."". A one-word text leaves an empty second slot.
                string result = " \"" + words[0] + " " + words.ElementAtOrDefault(1) + " ...\"";
                // First and last name are joined with no space.
                return comment.properties.firstname + comment.properties.lastname + result;
            }
        }

        return null;
    }

    /// <summary>
    /// Writes to whichever text is active, classic or reply, and copies it back into the
    /// properties.
    /// </summary>
    private void ModifyComment(bool receiveComment)
    {
        if (actualComment.GetComponent<BrainstormCommentObject>().classicComment.activeSelf)
        {
            actualComment.GetComponent<BrainstormCommentObject>().classicCommentText.text = receiveComment
                ? actualCommentProperties.comment
                : commentsInputField.text;
            actualCommentProperties.comment =
                actualComment.GetComponent<BrainstormCommentObject>().classicCommentText.text;
        }
        else
        {
            actualComment.GetComponent<BrainstormCommentObject>().answerCommentText.text = receiveComment
                ? actualCommentProperties.comment
                : commentsInputField.text;
            actualCommentProperties.comment =
                actualComment.GetComponent<BrainstormCommentObject>().answerCommentText.text;
        }
    }

    public void TryDeleteCommentOnBdd()
    {
        argument.Clear();
        argument["idBrainstorm"] = actualBrainstorm.GetComponent<BrainstormInfo>().properties.idBrainstorm.ToString();
        argument["idComment"] = actualCommentProperties.idComment;
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/delete.php", CommentDestroyOnBdd, argument);
    }

    /// <summary>
    /// This function deletes a comment from a list and destroys the corresponding game object.
    /// </summary>
    /// <param name="receiveComment">The parameter "receiveComment" is a boolean value that indicates
    /// whether the comment is being received or sent by the current user. If it is false, the function
    /// calls the "SendDeleteComment()" method to send a request to delete the comment. If it is true,
    /// the function simply removes the comment from the
    /// "actualBrainstorm.GetComponent<BrainstormInfo>().commentsList".</param>
    public void DeleteComment(bool receiveComment)
    {
        if (!receiveComment)
        {
            SendDeleteComment();
        }

        // Removes by reference, so it needs the same properties object that is stored in the list.
        actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.Remove(actualCommentProperties);
        Destroy(actualComment);
    }

    /// <summary>
    /// The function sets an event trigger for a comment object that shows a menu and checks for
    /// comment accessibility.
    /// </summary>
    private void SetEventTrigger()
    {
        // Copied so each listener keeps this comment, not whatever actualComment later becomes.
        GameObject localComment = actualComment;
        // The prefab must already have a PointerEnter entry, or entry is null.
        EventTrigger.Entry entry = localComment.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerEnter);
        entry.callback.AddListener(delegate(BaseEventData data)
        {
            commentAction.ShowCommentMenu(localComment.GetComponent<BrainstormCommentObject>().menuAnchor);
        });
        entry.callback.AddListener(delegate(BaseEventData data)
        {
            commentAction.CheckCommentAccessibility(localComment.GetComponent<BrainstormCommentObject>());
        });
    }

    /// <summary>
    /// This function checks if a new comment has been received and if it belongs to the current
    /// brainstorm code, then it sets the comment properties and creates a new comment.
    /// </summary>
    /// <param name="newComment">The parameter "newComment" is an object of type
    /// BrainstormCommentProperties, which contains properties related to a new comment posted on a
    /// brainstorming session. This method checks if the new comment belongs to the current brainstorm
    /// session and updates the UI accordingly if it does.</param>
    public void CheckNewCommentReceived(BrainstormCommentProperties newComment)
    {
        for (int j = 0; j < brainstormGrid.transform.childCount; j++)
        {
            // Every child of brainstormGrid must have a BrainstormInfo.
            if (brainstormGrid.transform.GetChild(j).gameObject.GetComponent<BrainstormInfo>().properties.code ==
                newComment.brainstormCode)
            {
                if (actualBrainstormCode == newComment.brainstormCode)
                {
                    actualCommentProperties = newComment;
                    CreateComment(true);
                }
                break;
            }
        }
    }

    public void CheckUpdateCommentReceived(BrainstormCommentProperties updateComment)
    {
        for (int j = 0; j < brainstormGrid.transform.childCount; j++)
        {
            GameObject brainstorm = brainstormGrid.transform.GetChild(j).gameObject;
            if (brainstorm.GetComponent<BrainstormInfo>().properties.code ==
                updateComment.brainstormCode)
            {
                if (actualBrainstormCode == updateComment.brainstormCode)
                {
                    // The edit lands on the comment it names, found at its place in the list.
                    int index = brainstorm.GetComponent<BrainstormInfo>().commentsList.FindIndex(c => c.idComment == updateComment.idComment);
                    if (index < 0) return;
                    actualComment = commentParent.transform.GetChild(index).gameObject;
                    actualCommentProperties = updateComment;
                    ModifyComment(true);
                }

                // The stored list is updated even when another brainstorm is on screen.
                for (int i = 0; i < brainstorm.GetComponent<BrainstormInfo>().commentsList.Count; i++)
                {
                    if (brainstorm.GetComponent<BrainstormInfo>().commentsList[i].idComment == updateComment.idComment)
                    {
                        brainstorm.GetComponent<BrainstormInfo>().commentsList[i] = updateComment;
                        return;
                    }
                }
            }
        }
    }

    public void CheckNewReactionReceived(BrainstormCommentProperties newCommentReaction, ReactionWrapper reactionWrapper)
    {
        for (int j = 0; j < brainstormGrid.transform.childCount; j++)
        {
            if (brainstormGrid.transform.GetChild(j).gameObject.GetComponent<BrainstormInfo>().properties.code ==
                newCommentReaction.brainstormCode)
            {
                if (actualBrainstormCode == newCommentReaction.brainstormCode)
                {
                    foreach (var comment in actualBrainstorm.GetComponent<BrainstormInfo>().commentsList)
                    {
                        if (comment.idComment == newCommentReaction.idComment)
                        {
                            // Finds the comment's UI by its place in commentsList, which relies on
                            // the same order as commentParent's children; the counts are compared
                            // with what the shown comment holds.
                            Transform shownComment = commentParent.transform
                                .GetChild(actualBrainstorm.GetComponent<BrainstormInfo>().commentsList.IndexOf(comment));
                            BrainstormCommentReaction commentReaction = shownComment.GetComponentInChildren<BrainstormCommentReaction>();
                            List<ReactionProperties> shownReactions = shownComment.GetComponent<BrainstormCommentObject>().properties.reactionListWrapper.reactionList;
                            if (shownReactions.Count > reactionWrapper.reactionList.Count)
                            {
                                commentReaction.NewServerReaction(-1, reactionWrapper);
                            }
                            else if (shownReactions.Count < reactionWrapper.reactionList.Count)
                            {
                                commentReaction.NewServerReaction(1, reactionWrapper);
                            }
                            else
                            {
                                commentReaction.NewServerReaction(0, reactionWrapper);
                            }
                        }
                    }
                    
                }
            }
        }
    }

    public void CheckCommentToDelete(string properties)
    {
        JObject messageReceived = JObject.Parse(properties);
        JArray commentsDestroyed = JArray.Parse(messageReceived["comments"]?.ToString());
        foreach (var comment in commentsDestroyed)
        {
            int id = (int)((JObject)comment)["idComment"];
            for (int k = 0; k < brainstormGrid.transform.childCount; k++)
            {
                BrainstormInfo brainstormReceived = brainstormGrid.transform.GetChild(k).gameObject
                    .GetComponent<BrainstormInfo>();
                if (brainstormReceived.properties.code == messageReceived["brainstormCode"]?.ToString())
                {
                    bool found = false;
                    for (int j = 0; j < brainstormReceived.commentsList.Count; j++)
                    {
                        if (brainstormReceived.commentsList[j].idComment == id.ToString())
                        {
                            // The shown comment with this id; none when another brainstorm's
                            // comments are shown.
                            actualComment = commentParent.GetComponentsInChildren<BrainstormCommentObject>()
                                .FirstOrDefault(c => c.properties.idComment == id.ToString())?.gameObject;
                            actualCommentProperties = brainstormReceived.commentsList[j];
                            brainstormReceived.commentsList.Remove(brainstormReceived.commentsList[j]);
                            found = true;
                            break;
                        }
                    }

                    // Only a comment that was found is deleted.
                    if (found && actualBrainstormCode == messageReceived["brainstormCode"]?.ToString())
                    {
                        DeleteComment(true);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// This method resets the input field for comments to an empty string.
    /// </summary>
    private void ResetInputField()
    {
        // Also clears what CreateComment reads, so it has to run after the text has been read.
        commentsInputField.text = string.Empty;
    }

    /// <summary>
    /// This function sends a comment to a server using a WebSocket connection.
    /// </summary>
    /// <param name="action">The "action" parameter is a string that represents the type of action to be
    /// performed with the comment.</param>
    private void SendComment(string action)
    {
        DataEmit comment = new DataEmit
        {
            action = action,
            properties = JsonUtility.ToJson(actualCommentProperties)
        };
        ws.SendData(JsonUtility.ToJson(comment));
    }

    private void SendDeleteComment()
    {
        JObject deletedComment = new JObject()
        {
            ["id"] = actualCommentProperties.idComment,
            ["brainstormCode"] = actualCommentProperties.brainstormCode
        };
        DataEmit comment = new DataEmit
        {
            action = "delete brainstorm comment",
            properties = deletedComment.ToString()
        };
        ws.SendData(JsonUtility.ToJson(comment));
    }
}
