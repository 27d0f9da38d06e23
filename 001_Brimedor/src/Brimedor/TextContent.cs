using System;
using Polyglot;
using UnityEngine;

namespace Brimedor {
    /// <summary>
    /// Content panel holding a localized text; key and parameters go straight to the text.
    /// </summary>
    [Serializable]
    public class TextContent : ContentPanel {
        [SerializeField]
        private LocalizedText text;
        [SerializeField]
        private Transform tapPoint;

        public string Key {
            get { return text.Key; }
            set { text.Key = value; }
        }

        /// <summary>
        /// Where a tutorial hand taps; the content itself when no point is set.
        /// </summary>
        public Transform TapPoint {
            get { return tapPoint != null ? tapPoint : Transform; }
        }

        public void SetParameter(object parameter) {
            text.SetParameter(parameter);
        }

        public void SetParameters(params object[] parameters) {
            text.SetParameters(parameters);
        }
    }
}
