// Stand-in for TMPro (TextMeshPro): texts, input field and dropdown with their events; only what src/ calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }

        /// <summary>The text's layout facts; here its links (&lt;link="id"&gt; tags) in order.</summary>
        public TMP_TextInfo textInfo => new TMP_TextInfo
        {
            linkInfo = Regex.Matches(text ?? "", "<link=\"?([^\">]*)\"?>").Select(m => new TMP_LinkInfo { linkID = m.Groups[1].Value }).ToArray()
        };
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_TextInfo { public TMP_LinkInfo[] linkInfo; }
    public struct TMP_LinkInfo
    {
        internal string linkID;
        public string GetLinkID() => linkID;
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index (in textInfo.linkInfo) of the link under a screen point, or -1. The layout is plain: the text's
        /// rect, in screen units (so no camera), is shared evenly by its visible characters (the text less its tags) on one line.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var parts = Regex.Matches(text.text ?? "", "<[^>]*>|[^<]+|<").Select(m => m.Value).ToList();
            bool IsTag(string part) => part.Length > 1 && part[0] == '<';
            int visible = parts.Where(p => !IsTag(p)).Sum(p => p.Length);
            var rect = text.rectTransform.rect;
            var local = text.rectTransform.InverseTransformPoint(position);
            if (visible == 0 || local.x < rect.xMin || local.x >= rect.xMax || local.y < rect.yMin || local.y > rect.yMax) return -1;
            int under = (int)((local.x - rect.xMin) / rect.width * visible), shown = 0, link = -1;
            bool inLink = false;
            foreach (var part in parts)
            {
                if (Regex.IsMatch(part, "^<link=")) { link++; inLink = true; }
                else if (part == "</link>") inLink = false;
                else if (!IsTag(part) && (shown += part.Length) > under) return inLink ? link : -1;
            }
            return -1;
        }
    }

    /// <summary>Setting text raises onValueChanged when it changes; SetTextWithoutNotify doesn't.</summary>
    public class TMP_InputField : Selectable
    {
        /// <summary>
        /// This enum has only three content types, unlike TextMeshPro's, which also has
        /// IntegerNumber, Alphanumeric, EmailAddress and others. The content type here never
        /// filters or checks the text as TextMeshPro does.
        /// </summary>
        public enum ContentType { Standard, DecimalNumber, Password }
        /// <summary>
        /// This enum lacks AutoCorrect, unlike TextMeshPro's InputType.
        /// </summary>
        public enum InputType { Standard, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        string value = "";
        Graphic placeholderPart;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public string text { get => value; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);
        void Set(string input, bool notify) { input ??= ""; if (value == input) return; value = input; if (notify) onValueChanged.Invoke(input); }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public Graphic placeholder { get => placeholderPart ? placeholderPart : (placeholderPart = UIParts.Child<TextMeshProUGUI>(this, "Placeholder")); set => placeholderPart = value; }
        /// <summary>Redraws the label: nothing is drawn here.</summary>
        public void ForceLabelUpdate() { }
    }

    /// <summary>value indexes options (kept in range) and raises onValueChanged when it changes; the caption shows the chosen option.</summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int current;
        TMP_Text captionPart;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get => captionPart ? captionPart : (captionPart = UIParts.Child<TextMeshProUGUI>(this, "Label")); set => captionPart = value; }
        public int value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool notify)
        {
            if (input == current || options.Count == 0) return;
            current = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(current);
        }
        public void RefreshShownValue() => captionText.text = options.Count > 0 ? options[Mathf.Clamp(current, 0, options.Count - 1)].text : "";
        public void AddOptions(List<string> optionList) { options.AddRange(optionList.Select(t => new OptionData(t))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); current = 0; RefreshShownValue(); }
    }
}
