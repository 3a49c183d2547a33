/*
 * Lets a user place a vote on a 2D board and shows everyone's placements afterwards. During
 * VOTING, a click inside the board's rectangle stores the point in the local PositionVote as a
 * fraction of the board size. It then either spawns the user's token or animates the existing one
 * to the new spot. For results, SpawnVote fades out old tokens, places one token per PositionVote
 * by scaling its fractions back to the board size, and adds a marker at the average. ShowTokenUser
 * swaps sprites to highlight one user's token under a name bubble.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VotePosition : MonoBehaviour, IPointerClickHandler
{
    #region Attributs
    public Image image;
    public RectTransform rectTransform;

    public VotePhase voteManager;
    public VotePanel votePanel;

    public GameObject prefabVoteToken;
    public GameObject prefabVoteResult;
    public GameObject prefabUsernameBubble;

    public List<VoteToken> tokens = new();
    /// <summary>
    /// Index 0 is the normal token sprite and index 1 the highlighted one.
    /// </summary>
    public Sprite[] sprites = new Sprite[2];

    #region Local

    /// <summary>
    /// Holds the user's own token while voting, and the last token spawned when results are shown.
    /// </summary>
    private GameObject voteToken;
    private GameObject voteAverage;
    private GameObject highLightToken;
    private GameObject usernameBubble;
    private UserBubbleManager userBubbleManager;

    #endregion

    #region Private/Protected
    private int distanceMerge = 7;

    #endregion
    #endregion

    #region Start
    private void Start() {

    }
    #endregion

    #region Manager
    public void SetPanel(VotePanel panel) {
        votePanel = panel;
    }
    public void SetVoteManager(VotePhase manager) {
        voteManager = manager;
    }

    public void SetUserBubbleManager(UserBubbleManager manager) {
        userBubbleManager = manager;
    }
    #endregion

    #region Vote
    public void OnPointerClick(PointerEventData eventData) {
        // VOTING is checked here and again in HandleClick, which VoteToken also calls.
        if (voteManager.voteTime == VoteTime.VOTING)
            HandleClick(eventData);
    }
    public void HandleClick(PointerEventData eventData) {
        if (voteManager.voteTime == VoteTime.VOTING) {
            // Once the panel reports that a vote was sent, clicks no longer move it.
            if (votePanel.hasVoted) {
                return;
            }
            // The screen point is mapped into the board's local space using the press camera; a
            // false return, or a point outside the rect, is logged and ignored.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out Vector2 localCursor)) {
                UserLogManager.Instance.AddLog($"Not in rect", $"HandleClick");
                return;
            }


            Rect board = rectTransform.rect;

            if (!board.Contains(localCursor)) {
                UserLogManager.Instance.AddLog($"Not contain", $"HandleClick");
                return;
            }


            // Local coordinates are measured from the pivot, so with a centred pivot, an 800x600
            // board clicked at (200, -150) stores (0.25, -0.25).
            if (votePanel.myVote is PositionVote positionVote) positionVote.voteData = GetRelativePosition(localCursor, board.width, board.height);

            // The first click creates the token, and later clicks reuse it with a shrink, move and
            // regrow.
            if (!voteToken) {
                SpawnVoteToken(localCursor);
            } else {
                voteToken.GetComponent<VoteToken>().LaunchBothAnimation(localCursor, votePanel.myVote);
            }
        }
    }

    #endregion

    #region Result

    /// <summary>
    /// Affiche les votes sur l'input field (token + average)
    /// </summary>
    /// <param name="votes">Résultat du vote</param>
    public void SpawnVote(List<Vote> votes) {
        // Old tokens fade out rather than vanish, and all references are cleared so the loop below
        // starts a fresh list.
        ResetToken();
        foreach (Vote vote in votes) {
            SpawnVoteToken(vote);
        }
        // The average marker is instantiated last, so it is drawn above the tokens.
        SpawnVoteResult(GetAveragePosition(votes));
    }
    /// <summary>
    /// Affiche un VoteToken à l'écran
    /// </summary>
    /// <param name="position">Position du token (dans l'image)</param>
    public void SpawnVoteToken(Vector2 position) {
        voteToken = Instantiate(prefabVoteToken, transform);
        voteToken.GetComponent<RectTransform>().anchoredPosition = position;
        // The token holds the myVote object itself, and placing it enables the validate and
        // comment buttons.
        voteToken.GetComponent<VoteToken>().voteData.Add(votePanel.myVote);
        tokens.Add(voteToken.GetComponent<VoteToken>());
        votePanel.buttonManager.SetInteractValidateVoteBtn(true);
        votePanel.buttonManager.SetInteractAddCommentBtn(true);
    }

    public void SpawnVoteToken(Vote vote) {
        if (vote is not PositionVote positionVote) {
            return;
        }
        voteToken = Instantiate(prefabVoteToken, transform);
        voteToken.GetComponent<RectTransform>().anchoredPosition = GetAbsolutePosition(positionVote.voteData, rectTransform.rect.width, rectTransform.rect.height);
        voteToken.GetComponent<VoteToken>().voteData.Add(vote);
        tokens.Add(voteToken.GetComponent<VoteToken>());
    }

    /// <summary>
    /// Permet de voir si le token est à proximité d'un autre token
    /// </summary>
    /// <param name="position">Position du curseur</param>
    /// <param name="target">Position du token</param>
    /// <param name="range">Distance entre position et target</param>
    /// <returns>True si le curseur est proche du token</returns>.
    private bool IsWithinRange(Vector2 position, Vector2 target, float range) {
        // This is a box test on each axis, not a circle: with range 7, offsets (5, 6) pass and (8,
        // 0) fail.
        return Mathf.Abs(position.x - target.x) <= range && Mathf.Abs(position.y - target.y) <= range;
    }
    /// <summary>
    /// Obtenir la moyenne des positions des votes
    /// </summary>
    /// <param name="votes">Tous les votes lors d'un vote</param>
    /// <returns>Position de la moyenne des votes</returns>
    public Vector2 GetAveragePosition(List<Vote> votes) {
        Vector2 average = new(0, 0);
        foreach (Vote vote in votes) {
            if (vote is PositionVote positionVote) {
                // Each vote is scaled back to board units before summing, since
                // GetAbsolutePosition reverses GetRelativePosition.
                average += GetAbsolutePosition(positionVote.voteData, rectTransform.rect.width, rectTransform.rect.height);
            }
        }
        // The sum is divided by the number of all votes in the list; for votes at (100, 0) and
        // (300, 200), the average is (200, 100).
        average /= votes.Count;
        return average;
    }

    public void SpawnVoteResult(Vector2 position) {
        voteAverage = Instantiate(prefabVoteResult, transform);
        voteAverage.GetComponent<RectTransform>().anchoredPosition = position;
    }
    #endregion 

    #region Username
    public void ShowTokenUser(int id, string name) {
        // The previous highlight goes back to the normal sprite and the average moves to the front
        // before anything else, so an id of -1 only clears.
        if (highLightToken) {
            highLightToken.GetComponent<Image>().sprite = sprites[0];
        }
        if (voteAverage) {
            voteAverage.transform.SetAsLastSibling();
        }
        if (usernameBubble) {
            Destroy(usernameBubble);
        }

        if (id == -1) return;

        usernameBubble = Instantiate(prefabUsernameBubble, transform);
        RectTransform rtBubble = usernameBubble.GetComponent<RectTransform>();
        RectTransform rt = GetComponent<RectTransform>();
        rtBubble.anchoredPosition = new Vector2(0, rt.rect.height / 2);
        usernameBubble.GetComponentInChildren<TextMeshProUGUI>().text = name;

        // If no setter supplied the bubble manager, it is found by type on first use.
        if (!userBubbleManager) {
            userBubbleManager = FindObjectOfType<UserBubbleManager>();
        }
        userBubbleManager.SetUsernameBubble(usernameBubble);
        votePanel.touchDetector.SetActive(true);
        bool found = false;
        // Only the first token holding a vote by that user is highlighted and moved on top; if
        // none matches, the bubble still appears.
        foreach (VoteToken token in tokens) {
            foreach (var voteData in token.voteData) {
                if (voteData is PositionVote positionVote) {
                    if (positionVote.idUser == id) {
                        token.transform.SetAsLastSibling();
                        token.GetComponent<Image>().sprite = sprites[1];
                        highLightToken = token.gameObject;
                        found = true;
                        break;
                    }
                }
            }
            if (found) break;
        }
    }

    /// <summary>
    /// Reset les tokens
    /// </summary>
    public void ResetToken() {
        // Children that are VoteToken fade out and are destroyed, and the average goes with them;
        // the bubble is left as it is.
        foreach (Transform child in transform) {
            child.GetComponent<VoteToken>()?.LaunchAnimationDestroy();
        }
        if (voteAverage) {
            Destroy(voteAverage);
        }
        // Clearing voteToken makes the next placement spawn a new token instead of moving one that
        // is fading out.
        voteToken = null;
        voteAverage = null;
        highLightToken = null;
        tokens.Clear();
    }

    #endregion

    /// <summary>
    /// Obtient la position relative d'un point à un rectangle
    /// </summary>
    /// <param name="position">Position du point</param>
    /// <returns>Position relative du point</returns>
    public Vector2 GetRelativePosition(Vector2 position, float width, float height) {
        // Calculer le ratio de la position du point par rapport à la taille de l'image
        return new Vector2(position.x / width, position.y / height);
    }

    /// <summary>
    /// Inverse of GetRelativePosition: (0.25, -0.25) on an 800x600 board gives (200, -150).
    /// </summary>
    public Vector2 GetAbsolutePosition(Vector2 position, float width, float height) {
        return new Vector2(position.x * width, position.y * height);
    }
}
