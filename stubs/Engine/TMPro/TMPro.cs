// Stand-in for the TextMeshPro package: text labels, the input field and the dropdown as plain
// components; setting a value fires its change event as the package does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public float fontSize = 36;
        public Vector4 margin;
        Material fontMat;
        /// <summary>
        /// In this stub, a shader lookup creates a new material on first read; in TextMeshPro,
        /// fontMaterial gives an instance of the font's shared material.
        /// </summary>
        public Material fontMaterial { get => fontMat ??= new Material(Shader.Find("TextMeshPro/Distance Field")); set => fontMat = value; }
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        /// <summary>About one line of 1.2 em a line of text (lines counted by breaks).</summary>
        public float preferredHeight => fontSize * 1.2f * (m_text.Split('\n').Length);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        int caret;

        public bool isFocused { get; private set; }
        public int caretPosition { get => caret; set => caret = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }

        /// <summary>The text component shows the text with a trailing zero-width space, as the package does.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (caret > value.Length) caret = value.Length;
                if (textComponent) textComponent.text = value + "\u200B";
                onValueChanged.Invoke(value);
            }
        }
        public void ActivateInputField()
        {
            // In this stub, focus, caret placement and onSelect all happen during this call;
            // TextMeshPro only flags the field here and activates it on a later update.
            if (isFocused) return;
            isFocused = true;
            caret = m_Text.Length;
            onSelect.Invoke(m_Text);
        }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText) captionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }
    }
}
