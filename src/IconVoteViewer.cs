using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IconVoteViewer : MonoBehaviour, IPointerClickHandler
{
    private bool isSelected = false;
    public int id { get; set; }
    public Image voteIcon;  
    public List<Sprite> listIcon;
    public VoteViewerManager voteViewerManager { get; set; }

    /// <summary>
    /// Sets the icon sprite for the vote viewer based on the specified vote model type.
    /// </summary>
    public void SetImageIcon(VoteModelType type)
    {
        // listIcon must hold at least three sprites, indexed by model: 0 for SWOT and any unlisted
        // model, 1 for KANO, 2 for YN.
        switch (type)
        {
            case VoteModelType.SWOT:
                this.voteIcon.sprite = this.listIcon[0];
                break;
            case VoteModelType.KANO:
                this.voteIcon.sprite = this.listIcon[1];
                break;
            case VoteModelType.YN:
                this.voteIcon.sprite = this.listIcon[2];
                break;
            default:
                this.voteIcon.sprite = this.listIcon[0];
                break;
        }
    }

    /// <summary>
    /// Handles the pointer click event for the vote viewer icon.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Selection is tracked locally, so a second click on the same icon undoes the first and
        // hides that viewer again.
        this.isSelected = !this.isSelected;
        if (this.isSelected)
        {
            this.voteViewerManager.ShowVoteViewer(this.id);
            // A selected icon is tinted green so it stays distinguishable from the white
            // unselected state.
            this.voteIcon.color = new Color32(0, 176, 80, 255);

        }
        else
        {
            this.voteViewerManager.UnshowVoteViewer(this.id);
            this.voteIcon.color = Color.white;
        }

    }
}
