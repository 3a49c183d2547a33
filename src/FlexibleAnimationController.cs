using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides, resizes and fades a UI element between a start state (false) and an end state (true).
/// SetAnimationState starts the move; the optional callback gets the state's text ("True" or
/// "False") when it ends.
/// </summary>
public class FlexibleAnimationController : MonoBehaviour
{
    public float duration = 0.25f;

    public bool animateOnPosX;
    public float startPosX;
    public float endPosX;

    public bool animateOnPosY;
    public float startPosY;
    public float endPosY;

    public bool animateOnWidth;
    public float startWidth;
    public float endWidth;

    public bool animateOnHeight;
    public float startHeight;
    public float endHeight;

    public bool animateOnAlpha;
    public float startAlpha;
    public float endAlpha = 1f;

    private bool state;
    private bool playing;
    private bool reversing = true;
    private float progress;
    private Action<string> onEnd;

    public void SetAnimationState(bool value)
    {
        SetAnimationState(value, null);
    }

    /// <summary>
    /// Without reversing, going back to the start state jumps there at once.
    /// </summary>
    public void SetAnimationState(bool value, Action<string> callback)
    {
        state = value;
        onEnd = callback;
        if (!value && !reversing)
        {
            progress = 0f;
        }
        playing = true;
    }

    public bool GetAnimationState()
    {
        return state;
    }

    public bool IsPlaying()
    {
        return playing;
    }

    public void Reset()
    {
        state = false;
        playing = false;
        onEnd = null;
        progress = 0f;
        Apply();
    }

    public void SetStartPosX(float value) { startPosX = value; }
    public void SetEndPosX(float value) { endPosX = value; }
    public void SetStartPosY(float value) { startPosY = value; }
    public void SetEndPosY(float value) { endPosY = value; }
    public void SetStartAlpha(float value) { startAlpha = value; }
    public void SetEndAlpha(float value) { endAlpha = value; }
    public void SetReversing(bool value) { reversing = value; }

    public void SetProgress(float value)
    {
        progress = Mathf.Clamp01(value);
        Apply();
    }

    private void Update()
    {
        if (!playing)
        {
            return;
        }
        float target = state ? 1f : 0f;
        progress = duration > 0 ? Mathf.MoveTowards(progress, target, Time.deltaTime / duration) : target;
        Apply();
        if (Mathf.Approximately(progress, target))
        {
            playing = false;
            Action<string> callback = onEnd;
            onEnd = null;
            callback?.Invoke(state.ToString());
        }
    }

    private void Apply()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 position = rectTransform.anchoredPosition;
        if (animateOnPosX) position.x = Mathf.Lerp(startPosX, endPosX, progress);
        if (animateOnPosY) position.y = Mathf.Lerp(startPosY, endPosY, progress);
        rectTransform.anchoredPosition = position;

        Vector2 size = rectTransform.sizeDelta;
        if (animateOnWidth) size.x = Mathf.Lerp(startWidth, endWidth, progress);
        if (animateOnHeight) size.y = Mathf.Lerp(startHeight, endHeight, progress);
        rectTransform.sizeDelta = size;

        Graphic graphic = GetComponent<Graphic>();
        if (animateOnAlpha && graphic)
        {
            Color color = graphic.color;
            color.a = Mathf.Lerp(startAlpha, endAlpha, progress);
            graphic.color = color;
        }
    }
}
