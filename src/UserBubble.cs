/*
 * Clickable bubble for one vote participant: a click shows that participant's token and enables
 * comment buttons, and a second click hides them again. Highlight state is kept only in
 * highlightImg.enabled, which UserBubbleManager also reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Represents a user's visual representation (bubble) in the voting UI.
/// Handles user-specific voting interactions, such as highlighting responses and showing comments.
/// </summary>
public class UserBubble : MonoBehaviour, IPointerClickHandler
{
    public GameObject iconComment;

    public Image highlightImg;

    public Image imgUser;

    public int id;

    [Header("Manager")]

    private VotePanel votePanel;

    private UserBubbleManager userBubbleManager;

    // Start is called before the first frame update
    void Start()
    {
        // The parent must be the UserBubbleManager, with the VotePanel two levels above it;
        // otherwise these lookups return null.
        this.votePanel = this.transform.parent.parent.parent.GetComponent<VotePanel>();
        this.userBubbleManager = this.transform.parent.GetComponent<UserBubbleManager>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With the highlight already on, this bubble is the one shown, so the click clears the
        // token, highlight and comment controls instead.
        if (this.highlightImg.enabled)
        {
            this.votePanel.ShowTokenUser(-1);

            UserBubble highlighted = userBubbleManager.FindLastHighlight();
            highlighted?.SetHighlight(false);
            this.votePanel.commentManager.ToggleUserComment(false);
            this.votePanel.buttonManager.SetInteractAskCommentBtn(false);
            this.votePanel.buttonManager.SetInteractShowCommentBtn(false);
        }
        else
        {
            ShowUserResponse();
        }

    }

    public void ShowUserResponse()
    {
        this.votePanel.buttonManager.SetInteractAskCommentBtn(true);
        this.votePanel.ShowTokenUser(this.id);

        // Clears any other highlighted bubble first so that only one stays highlighted.
        UserBubble highlighted = userBubbleManager.FindLastHighlight();
        highlighted?.SetHighlight(false);
        SetHighlight(true);

        // The show-comment button is usable only while this participant's comment icon is active.
        this.votePanel.buttonManager.SetInteractShowCommentBtn(this.iconComment.activeSelf);
    }

    public void SetId(int id)
    {
        this.id = id;
    }

    public void SetHighlight(bool active)
    {
        this.highlightImg.enabled = active;
    }

    public void SetImage(Sprite sprite)
    {
        this.imgUser.sprite = sprite;
    }

    public void SetActiveIcon(bool active)
    {
        this.iconComment.SetActive(active);
    }
}
