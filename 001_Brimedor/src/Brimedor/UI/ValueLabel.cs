/*
 * Generic label component that renders a typed value into a UI Text through a format string.
 * Setting Value stores it only when it differs, then re-renders and invokes ValueChanged.
 * UpdateLayout writes FormatedValue, which can load the format from localization, formats the
 * value, and blanks results listed as illegal. Subclasses change equality, formatting or default
 * setup through the virtual members.
 */
using System;
using System.Collections.Generic;
using Polyglot;
using Brimedor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.UI
{
    public class ValueLabel<T> : BehaviourExt
    {
        [SerializeField]
        private UnityEngine.UI.Text text;

        [SerializeField]
        private string format;

        [SerializeField]
        private string localizationKey;

        [SerializeField]
        private T value;

        [SerializeField]
        private List<string> illegalValues;

        [SerializeField]
        private UnityEvent valueChanged = new UnityEvent();

        public UnityEvent ValueChanged { get { return valueChanged; } }

        public Text Text { get { return text; } set { text = value; } }
        public string Format { get { return format; } set { format = value; } }
        public List<string> IllegalValues { get { return illegalValues; } set { illegalValues = value; } }

        public string LocalizationKey
        {
            get { return localizationKey; }
            set { localizationKey = value; }
        }

        public Color Color { get { return text.color; } set { text.color = value; } }

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                // Equal values return early, so neither the text nor ValueChanged is touched.
                if (IsEqual(this.value, value))
                    return;

                this.value = value;
                UpdateLayout();
                ValueChanged.Invoke();
            }
        }

        protected virtual bool IsEqual(T thisValue, T thatValue)
        {
            return thatValue.Equals(thisValue);
        }
        
        public virtual void Reset()
        {
            // Copies settings from an ObjectFormatLabel on the same object, then binds Text to a
            // Text on this object or, failing that, on a child, and sets Format to "{0}".
            var oldLabel = GetComponent<ObjectFormatLabel>();
            if (oldLabel != null)
            {
               Text = oldLabel.Text;
               Format = oldLabel.Format;
                illegalValues = oldLabel.IllegalValues;
                localizationKey = oldLabel.localizationKey;
            }
            Text = GetComponent<Text>();
            if (Text == null)
                Text = GetComponentInChildren<Text>();

            Format = "{0}";
        }
        
        public void UpdateLayout()
        {
            var value = FormatedValue;
            if (Text != null)
            {
                Text.text = value;
            }
        }
        
        public void OnLocalize()
        {
            UpdateLayout();
        }

        protected virtual string FormatedValue
        {
            get
            {
                // With a localization key set, Format is overwritten by the localized string on
                // every render, replacing any Format assigned in code.
                if (!string.IsNullOrEmpty(localizationKey))
                    Format = Localization.Get(localizationKey);

                var value = string.Empty;
                try
                {
                    value = CreateFormat();
                }
                catch (FormatException e)
                {
                    // A format that does not fit the value is logged, and the label shows an empty
                    // string.
                    Log.Error("GUI",ErrorCode.WrongValue,e.Message + " (format: " + Format + " value: " + Value + ")", this);
                }

                // This compares the formatted text, not the raw value: with IllegalValues ["0"]
                // and Format "{0}", a Value of 0 shows as empty.
                if (IllegalValues != null && IllegalValues.Count > 0 && IllegalValues.Contains(value))
                    value = string.Empty;

                return value;
            }
        }

        protected virtual string CreateFormat()
        {
            return string.Format(Format, Value);
        }

    }
}
