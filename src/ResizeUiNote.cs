/*
 * Fits a UI note's height to its text. The RectTransform is fetched once and then cached, and the
 * note is sized once at Start and again whenever ResizeNote is called.
 */
using UnityEngine;
using TMPro;

public class ResizeUiNote : MonoBehaviour
{
    public TextMeshProUGUI noteTMP;
    public TextMeshProUGUI creatorNameTMP;

    RectTransform m_RectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }
            return m_RectTransform;
        }
    }

    private void Start()
    {
        ResizeNote();
    }

    /// <summary>
    /// Height grows to text plus creator-name preferred height only when the text overflows its
    /// rect, so the note never shrinks. Example: a 100 rect, 140 preferred text and a 20 name give
    /// 160.
    /// </summary>
    public void ResizeNote()
    {
        // Rend le rect plus grand dans le cas où la note contien plus de texte 
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, noteTMP.preferredHeight > noteTMP.rectTransform.rect.height ? noteTMP.preferredHeight + creatorNameTMP.preferredHeight : rectTransform.sizeDelta.y);
    }
}
