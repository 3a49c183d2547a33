/*
 * Drives the context menu for a brainstorm comment. CheckCommentAccessibility records the chosen
 * comment on BrainstormCommentsManager and sets which options show. ShowCommentMenu then moves the
 * menu to that comment and opens it. Both are skipped while the manager's modifyAComment or
 * answerToComment flag is set, so an edit or answer in progress keeps its target. Reactions are
 * sent to the API and drawn locally once the response returns.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetCommentMenu : MonoBehaviour
{
    public GameObject reactPanel;
    public BrainstormCommentReaction commentReaction;
    public BrainstormCommentsManager commentManager;

    private SerializableDictionary<string, string> argument = new SerializableDictionary<string, string>();

    [Header("Comment Menu")] public GameObject modifyBtn;
    public GameObject answerBtn;

    [Header("More Option Panel")] public GameObject modifyOption;
    public GameObject answerOption;
    public GameObject copyOption;
    public GameObject deleteOption;


    void Start()
    {
        EventTrigger eventTrigger = copyOption.GetComponent<EventTrigger>();
        commentManager = FindFirstObjectByType<BrainstormCommentsManager>();
        EventTrigger.Entry clickEntry = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerClick
        };
        eventTrigger.triggers.Add(clickEntry);
        // The menu starts hidden and only appears through ShowCommentMenu.
        gameObject.SetActive(false);
    }

    public void ShowCommentMenu(Transform parent)
    {
        if (commentManager.modifyAComment || commentManager.answerToComment)
        {
            return;
        }

        gameObject.transform.position = parent.position;
        gameObject.SetActive(true);
    }


    public void HideCommentMenu()
    {
    }

    public void ChangeReactionPanelState()
    {
        reactPanel.SetActive(!reactPanel.activeSelf);
    }

    public void CommentMenuReactionInteraction(GameObject obj)
    {
        argument.Clear();
        // Reaction ids are the sprite's position in commentReactionSprites plus one. Example: the
        // third sprite, at index 2, is sent as "3", while a sprite not in the list gives IndexOf
        // -1 and sends "0".
        argument.Add("idReact", (commentManager.commentReactionSprites.IndexOf(obj.GetComponent<Image>().sprite) + 1).ToString());
        argument.Add("idComment", commentManager.actualCommentProperties.idComment);
        ApiManager.Instance.SendRequest("/v1/entity/brainstorms/comments/reaction/update.php", ReactionUpdatedOnBDD, argument);
    }

    public void ReactionUpdatedOnBDD(string reactionProperties)
    {
        // The response's data field is re-parsed as its own JSON object, then idReact is shifted
        // back to a list index, so 3 becomes 2.
        int idReact = (int)JObject.Parse(JObject.Parse(reactionProperties)["data"].ToString())["idReact"] - 1;
        List<string> userId = new List<string>();
        commentReaction = commentManager.actualComment.GetComponent<BrainstormCommentObject>().commentReaction;
        // The reaction is shown as coming from the local member only.
        userId.Add(commentReaction.client.gameManager.idMember);
        commentReaction.NewReaction(commentManager.commentReactionSprites[idReact], userId, false);
    }

    public void CommentMenuModificationInteraction()
    {
        commentManager.commentsInputField.text = commentManager.actualComment.GetComponent<BrainstormCommentObject>().properties.comment;
        commentManager.commentsInputField.ActivateInputField();
        // Setting this flag blocks ShowCommentMenu and CheckCommentAccessibility until it is
        // cleared.
        commentManager.modifyAComment = true;
        gameObject.SetActive(false);
    }

    public void CommentMenuAnswerInteraction()
    {
        string[] words = commentManager.actualCommentProperties.comment.Split(" ");
        // Builds a quote from the first two words. Example: "great idea here" gives "great idea
        // ...", while a one-word comment gets null from ElementAtOrDefault, which concatenates as
        // empty and leaves a double space before the dots.
        string commentExtend = " \"" + words[0] + " " + words.ElementAtOrDefault(1) + " ...\"";
        // Replies name the author shown in the answer layout, and top-level comments name the
        // author in the classic layout.
        if (commentManager.actualCommentProperties.answerComment)
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().answerName.text + commentExtend;
        }
        else
        {
            commentManager.baseCommentForAnswer = commentManager.actualComment.GetComponent<BrainstormCommentObject>().classicName.text + commentExtend;
        }

        commentManager.commentsInputField.ActivateInputField();
        commentManager.answerToComment = true;
        commentManager.baseCommentId = commentManager.actualCommentProperties.idComment;
    }

    public void CheckCommentAccessibility(BrainstormCommentObject actualComment)
    {
        if (commentManager.modifyAComment || commentManager.answerToComment)
        {
            return;
        }

        commentManager.actualComment = actualComment.gameObject;
        commentManager.actualCommentProperties = actualComment.properties;
        // Ownership is decided by comparing member ids: the author can modify and delete, while
        // everyone else can only answer.
        if (commentManager.gameManager.idMember == actualComment.properties.idMember)
        {
            modifyBtn.SetActive(true);
            answerBtn.SetActive(false);
            modifyOption.SetActive(true);
            answerOption.SetActive(false);
            deleteOption.SetActive(true);
        }
        else
        {
            modifyBtn.SetActive(false);
            answerBtn.SetActive(true);
            modifyOption.SetActive(false);
            answerOption.SetActive(true);
            deleteOption.SetActive(false);
        }
    }
}
