/*
 * Shows a timed, localized banner driven by the state machine. A caller fills the static Context
 * with a text key and format parameters, then triggers the popup; Open reads that Context and
 * fills the LocalizedText. Update counts time while the banner is open and sends the scene FSM to
 * offState once ShowingTime has passed. Context is not cleared afterwards, so an opening without a
 * new Context reuses the last one.
 */
using JetBrains.Annotations;
using Brimedor.StateMachine;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor {
    public class BannerPopup : StateDialogSingleton<BannerPopup> {
        [SerializeField]
        private LocalizedText text;
        [SerializeField]
        private float showingTime;
        [SerializeField]
        private StateMachine.StateDesc offState;
        public LocalizedText Text {
            get { return text;}
            set { text = value;}
        }
        public float ShowingTime {
            get { return showingTime;}
            set { showingTime = value;}
        }
        public StateDesc OffState {
            get { return offState;}
            set { offState = value;}
        }
        /// <summary>
        /// Seconds elapsed since the last Open; -1 until the first opening, reset to 0 by
        /// Initialize.
        /// </summary>
        private float timeOpened = -1.0f;
        /// <summary>
        /// This looks like nonsense, but bear with me. FSMService callbacks don't receive parameters,
        /// so if I want to use the popup with arbitrary parameters I need to access Context between calling Toggle()
        /// and OnOpen() events. 
        /// </summary>
        public class BannerContext {
            public BannerContext(string key, params object[] parameters) {
                Key = key;
                Parameters = parameters;
            }
            [SerializeField]
            private string key;
            [SerializeField]
            private object[] parameters;
            public string Key {
                get { return key;}
                set { key = value;}
            }
            public object[] Parameters {
                get { return parameters;}
                set { parameters = value;}
            }
        }

        public static bool IsOpened {
            get {
                // HasInstance is checked first so Instance is not touched when no popup exists.
                return HasInstance() && Instance.IsOpen;
            }
        }

        public static BannerContext Context {
            get;
            set;
        }

        protected override void Open() {
            base.Open();
            // Context must be set before the popup opens, since Initialize reads its Key without a
            // null check.
            Initialize(Context);
        }

        private void Initialize(BannerContext context) {
            Text.UpdateLayout(context.Key, context.Parameters);
            timeOpened = 0;
        }

        [UsedImplicitly]
        public void Update() {
            // The timer stops advancing once past ShowingTime, so offState is entered once per
            // opening: with ShowingTime 2 and frames of 0.3 s, the seventh frame reaches 2.1 and
            // fires.
            if (IsOpened && timeOpened < ShowingTime) {
                timeOpened += Time.deltaTime;
                if (timeOpened > showingTime) {
                    FSMService.Go(Scene.State.FSM, offState);
                }
            }
        }
    }
}
