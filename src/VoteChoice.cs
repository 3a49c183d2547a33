/*
 * One option tile of a choice vote. Clicks are passed to the VoteOneChoice on the parent object,
 * which decides selection. The tile keeps its vote count, animates its label counting up to that
 * count, and eases the pixelsPerUnitMultiplier of its Image toward a target.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VoteChoice : MonoBehaviour, IPointerClickHandler
{
    public bool clicked = false;
    private int nbVote = 0;
    public TextMeshProUGUI nbVoteTxt;
    private Coroutine borderCoroutine;
    public RectTransform rtParent;
    public RectTransform rt;
    public FlexibleAnimationController animationController;

    #region Start
    private void Start() {
        // Utilisé pour redimensionner l'arrière-plan de VoteChoice dans la vue en grille
        rt.sizeDelta = new Vector2(rtParent.rect.width / 2, rtParent.rect.height / 2);
    }
    #endregion

    public void OnPointerClick(PointerEventData eventData) {
        transform.parent.GetComponent<VoteOneChoice>().HandleClick(eventData, gameObject);
    }

    public void UpdTxt() {
        StartCoroutine(ChangeText());
    }

    #region CoroutineVote

    private IEnumerator ChangeText() {
        nbVoteTxt.transform.localScale = Vector3.one;
        // Counts from 0 up to nbVote, one step every 0.05 s, growing the text 10% per step up to
        // double size; for nbVote 3 it shows 0, 1, 2, 3 at scales 1.0 to 1.3 and keeps the last
        // scale.
        for (int i = 0; i < nbVote + 1; i++) {
            nbVoteTxt.transform.localScale = Vector3.one * Mathf.Min(2f, 1f + 0.1f * i);
            nbVoteTxt.text = i.ToString();
            yield return new WaitForSeconds(0.05f);
        }
    }

    #endregion

    #region GetSet

    public int GetNbVote() {
        return nbVote;
    }

    public void SetNbVote(int nbVote) {
        this.nbVote = nbVote;
    }
    #endregion

    public void ManageBorder(int finalSize) {
        if (borderCoroutine != null) {
            // Any running border animation is stopped first, so two lerps never pull on the same
            // value.
            StopCoroutine(borderCoroutine);
        }
        borderCoroutine = StartCoroutine(ChangeBorderSize(finalSize));
    }

    private IEnumerator ChangeBorderSize(int finalSize) {
        Image img = GetComponent<Image>();
        // Each frame covers 5% of the remaining gap when the target is above the current value and
        // 10% when it is below, then snaps once within 0.01; going from 1 to 3, the first frame
        // gives 1.1.
        float timeLerp = finalSize > img.pixelsPerUnitMultiplier ? 0.05f : 0.1f;

        while (Mathf.Abs(img.pixelsPerUnitMultiplier - finalSize) > 0.01f) {
            img.pixelsPerUnitMultiplier = Mathf.Lerp(img.pixelsPerUnitMultiplier, finalSize, timeLerp);
            yield return null;
        }
        img.pixelsPerUnitMultiplier = finalSize;
    }
}
