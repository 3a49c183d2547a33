using System;
using UnityEngine;

/// <summary>
/// Resizes a UI element between a start state (false) and an end state (true). SetAnimationState
/// starts the move; the optional callback gets the state's text ("True" or "False") when it ends.
/// </summary>
public class FlexibleAnimationController : MonoBehaviour
{
    public float duration = 0.25f;

    public bool animateOnWidth;
    public float startWidth;
    public float endWidth;

    public bool animateOnHeight;
    public float startHeight;
    public float endHeight;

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

    // No element here slides or fades: the positions and alphas its callers give are not used.
    public void SetStartPosX(float value) { }
    public void SetEndPosX(float value) { }
    public void SetStartPosY(float value) { }
    public void SetEndPosY(float value) { }
    public void SetStartAlpha(float value) { }
    public void SetEndAlpha(float value) { }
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
        Vector2 size = rectTransform.sizeDelta;
        if (animateOnWidth) size.x = Mathf.Lerp(startWidth, endWidth, progress);
        if (animateOnHeight) size.y = Mathf.Lerp(startHeight, endHeight, progress);
        rectTransform.sizeDelta = size;
    }
}
