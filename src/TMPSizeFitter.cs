using TMPro;
using UnityEngine;

namespace tools
{
    /// <summary>
    /// Sizes a comment to its text; an answer leaves room for the quoted comment above it.
    /// </summary>
    public class TMPSizeFitter : MonoBehaviour
    {
        public TMP_Text text;
        public bool isAnswer;
        public float padding = 20f;
        public float answerHeight = 40f;

        private void Update()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            float height = text.preferredHeight + padding + (isAnswer ? answerHeight : 0f);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        }
    }
}
