// Stand-in for UnityEngine.Localization.Components.LocalizeStringEvent (Unity Localization): shows a localized string on its object's text.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization.Components
{
    /// <summary>While enabled, formats StringReference and sends it through OnUpdateString (on enable, on change of the reference,
    /// the locale or a variable the string shows). With no listener set, it writes the text of the TMP_Text or Text beside it.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [Serializable] public class UnityEventString : UnityEvent<string> { }
        static readonly List<LocalizeStringEvent> active = new List<LocalizeStringEvent>();
        LocalizedString reference;

        public UnityEventString OnUpdateString { get; set; } = new UnityEventString();
        public LocalizedString StringReference
        {
            get => reference;
            set { reference = value; if (isActiveAndEnabled) RefreshString(); }
        }
        public void SetTable(string tableReference) => StringReference = new LocalizedString(tableReference, reference?.TableEntryReference);
        public void SetEntry(string entryName) => StringReference = new LocalizedString(reference?.TableReference, entryName);

        void OnEnable() { active.Add(this); RefreshString(); }
        void OnDisable() => active.Remove(this);

        public void RefreshString()
        {
            if (reference == null || string.IsNullOrEmpty(reference.TableReference) || string.IsNullOrEmpty(reference.TableEntryReference)) return;
            var text = reference.GetLocalizedString();
            if (OnUpdateString.GetPersistentEventCount() == 0)
            {
                var tmp = GetComponent<TMPro.TMP_Text>();
                if (tmp) tmp.text = text;
                else { var ui = GetComponent<UI.Text>(); if (ui) ui.text = text; }
            }
            OnUpdateString.Invoke(text);
        }

        /// <summary>Refreshes the active events whose raw (unformatted) string matches.</summary>
        internal static void RefreshActive(Func<string, bool> uses)
        {
            foreach (var e in active.ToList())
                if (e && e.reference != null && uses(LocalizationSettings.StringDatabase.Raw(e.reference.TableReference, e.reference.TableEntryReference)))
                    e.RefreshString();
        }
    }
}
