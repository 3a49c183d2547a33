/*
 * A marker placed on the VotePosition board that carries the votes it stands for and animates its
 * own scale. In Start it finds the scene's VotePhase and VotePosition by type and grows in. Clicks
 * on it during VOTING go to VotePosition, so the board still receives them, and
 * LaunchBothAnimation shrinks the token, moves it and regrows it with a new vote.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class VoteToken : MonoBehaviour, IPointerClickHandler
{
    #region Vote
    /// <summary>
    /// Liste des votes sur ce token (permet de différencier un token individuel d'un agrégé)
    /// </summary>
    public List<Vote> voteData = new();

    private VotePhase voteManager;
    private VotePosition votePosition;
    #endregion

    #region UI

    public TextMeshProUGUI text;
    public AnimationCurve curveAppear;
    public AnimationCurve curveDisappear;
    #endregion
    private Coroutine animationCoroutine = null;

    #region Start
    private void Start() {
        voteManager = FindObjectOfType<VotePhase>();
        votePosition = FindObjectOfType<VotePosition>();
        StartCoroutine(Appear());
    }
    #endregion

    #region InteractionButton

    public void OnPointerClick(PointerEventData eventData) {
        if (voteManager.voteTime == VoteTime.VOTING)
            votePosition.HandleClick(eventData);
    }
    #endregion

    /// <summary>
    /// Permet de changer le texte du token
    /// </summary>
    /// <param name="value">Le texte à afficher sur le token</param>
    public void SetText(string value) {
        text.text = value;
    }

    #region Animation
    public void LaunchAnimationAppear() {
        StartCoroutine(Appear());
    }
    public void LaunchAnimationDisappear() {
        StartCoroutine(Disappear());
    }
    public void LaunchAnimationDestroy() {
        StartCoroutine(Destroying());
    }

    public void LaunchBothAnimation(Vector2 localCursor, Vote myVote) {
        if (animationCoroutine != null)
            StopAllCoroutines();
        animationCoroutine = StartCoroutine(AnimationsSequentially(localCursor, myVote));
    }
    #endregion

    #region Coroutine
    private IEnumerator Appear() {
        float duration = 0.5f;
        float startTime = Time.time;
        while (Time.time < startTime + duration) {
            float t = (Time.time - startTime) / duration;
            // The curve is sampled over 0 to 2 across the 0.5 s, and the scale is set to exactly 1
            // at the end.
            transform.localScale = Vector3.one * curveAppear.Evaluate(t * 2);
            yield return null;
        }
        transform.localScale = Vector3.one;
    }

    private IEnumerator Disappear() {
        float duration = 0.1f;
        float startTime = Time.time;
        while (Time.time < startTime + duration) {
            float t = (Time.time - startTime) / duration;
            // The curve is sampled over 0 to 10 within 0.1 s, then the scale is set to 0 so the
            // token ends hidden.
            transform.localScale = Vector3.one * curveDisappear.Evaluate(t * 10);
            yield return null;
        }
        transform.localScale = Vector3.zero;
    }
    private IEnumerator AnimationsSequentially(Vector2 localCursor, Vote myVote) {
        yield return StartCoroutine(Disappear());

        GetComponent<RectTransform>().anchoredPosition = localCursor;
        // Only the first vote is replaced, so the token must already hold one, as SpawnVoteToken
        // ensures.
        voteData[0] = myVote;
        yield return StartCoroutine(Appear());
    }
    private IEnumerator Destroying() {
        yield return StartCoroutine(Disappear());
        // The object is destroyed only after it has shrunk to zero.
        Destroy(gameObject);
    }
    #endregion
}
