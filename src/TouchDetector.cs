using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Manages the interaction between the vote panel and user responses, handling the display of user tokens and comments.
/// </summary>
public class TouchDetector : MonoBehaviour, IPointerClickHandler
{
    public VotePanel votePanel;

    public UserBubbleManager userBubbleManager;

    /// <summary>
    /// Handles pointer click events on the <see cref="TouchDetector"/> UI element.
    /// When a click occurs, the method performs actions such as showing or hiding user tokens, toggling comments,
    /// editing buttons based on the current phase, and deactivating the <see cref="TouchDetector"/> game object.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // An id of -1 clears the displayed user tokens.
        this.votePanel.ShowTokenUser(-1);

        UserBubble highlighted = this.userBubbleManager.FindLastHighlight();
        highlighted?.SetHighlight(false);

        this.votePanel.buttonManager.SetInteractShowCommentBtn(false);
        this.votePanel.commentManager.ToggleUserComment(false);
        this.votePanel.buttonManager.SetInteractAskCommentBtn(false);

        // The detector deactivates itself after one click, clearing highlight, comment and buttons
        // together.
        this.gameObject.SetActive(false);
    }
}
