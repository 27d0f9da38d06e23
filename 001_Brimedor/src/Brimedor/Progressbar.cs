/*
 * Owns the five progress bar states and the shared content and background they sit in. Awake
 * collects the serialized states into a list. Start starts each state, hides it and listens to its
 * ActiveChanged, so any show or hide also toggles the background. Level start and level end move
 * progressbarFSM to onState or offState, and the FSM listener shows or hides the content to match.
 * Each frame, only the states whose content is active in the hierarchy get PausableUpdate.
 */
using JetBrains.Annotations;

using Brimedor.StateMachine;

using TrollsModel.Rules;

using UnityEngine;

namespace Brimedor
{
    public class Progressbar : PausableSingleton<Progressbar>
    {
        [SerializeField] private FSMDesc progressbarFSM;

        [SerializeField] private StateDesc offState;

        [SerializeField] private StateDesc onState;

        [SerializeField] private GameObject content;

        [SerializeField] private GameObject highlight;

        [SerializeField] private GameObject background;
        
        [SerializeField] private WaveProgressbarState wave;

        [SerializeField] private BossProgressbarState boss;

        [SerializeField] private HealProgressbarState heal;

        [SerializeField] private FoodProgressbarState food;

        [SerializeField] private TimeProgressbarState time;

        private bool visibilityChanged = false;

        /// <summary>
        /// Built in Awake; Start and PausableUpdate rely on it existing before they run.
        /// </summary>
        private System.Collections.Generic.List<ProgressbarState> states;

        public GameObject Background
        {
            get { return background; }
            set { background = value; }
        }

        public override void Awake()
        {
            base.Awake();
            // Every serialized state is registered here, so each gets Start, SetActive and
            // updates from this class.
            states = new System.Collections.Generic.List<ProgressbarState>
            {
                wave, boss, heal, food, time
            };
        }

        [UsedImplicitly]
        public void Start()
        {
            FSMService.AddStateChangedListener(OnStateChanged, progressbarFSM);
            // Removing before adding keeps a single subscription if Start runs more than once.
            Stage.LevelEndedEvent -= InstanceOnLevelEndedEvent;
            Stage.LevelEndedEvent += InstanceOnLevelEndedEvent;
            Stage.LevelStartedEvent -= OnLevelStarted;
            Stage.LevelStartedEvent += OnLevelStarted;
            
            for (int i = 0; i < states.Count; i++)
            {
                ProgressbarState state = states[i];
                state.ActiveChanged -= ProgressbarStateOnActiveChanged;
                state.ActiveChanged += ProgressbarStateOnActiveChanged;

                state.Start();
                // The ActiveChanged handler is attached just above, so this hide also turns the
                // background off, and every bar begins hidden until its flag shows it.
                state.SetActive(false);
            }
        }

        private void OnStateChanged(FSMDesc fsm, StateDesc state)
        {
            // The listener also receives changes from other machines, which are ignored here;
            // states other than onState and offState leave the content as it is.
            if (progressbarFSM != fsm)
            {
                return;
            }

            if (state == onState)
            {
                content.SetActive(true);
            }
            else if (state == offState)
            {
                content.SetActive(false);
            }
        }

        private void InstanceOnLevelEndedEvent(LevelRule levelDesc, LevelEndType levelEndType)
        {
            FSMService.Go(progressbarFSM, offState);
        }

        private void ProgressbarStateOnActiveChanged(bool isActive)
        {
            // The background follows whichever state changed last: on when that state was shown,
            // off when it was hidden.
            ToggleBackground(isActive);
            visibilityChanged = true;
        }

        private void OnLevelStarted(LevelRule obj)
        {
            FSMService.Go(progressbarFSM, onState);
        }
        
        private void ToggleBackground(bool toggle)
        {
            if (Background != null)
            {
                Background.SetActive(toggle);
            }

            visibilityChanged = true;
        }

        protected override void PausableUpdate()
        {
            for (int i = 0; i < states.Count; i++)
            {
                ProgressbarState state = states[i];
                // IsContentActive checks activeInHierarchy, so a bar whose contents or content
                // parent are hidden gets no update.
                if (state.IsContentActive)
                {
                    state.PausableUpdate();
                }
            }

            if (visibilityChanged)
            {
                visibilityChanged = false;
            }
        }

        /// <summary>
        /// Maps a bar type to its state name, e.g. ProgressBarType.BossHealth gives "BossHealth";
        /// any value outside the six listed cases gives "Off".
        /// </summary>
        public static string TypeToState(ProgressBarType type)
        {
            switch (type)
            {
                case ProgressBarType.Round: return "Round";
                case ProgressBarType.Progress: return "Progress";
                case ProgressBarType.BossHealth: return "BossHealth";
                case ProgressBarType.GatherMoonstone: return "GatherMoonstone";
                case ProgressBarType.Heal: return "Heal";
                case ProgressBarType.Timer: return "Timer";
            }

            return "Off";
        }
    }
}
