/*
 * Base for singleton panels bound to one scene state. Initialize subscribes to every state-machine
 * change, and when this panel's own machine changes, the panel shows or hides itself through
 * Toggle. Entering its state plays the tutorial for its location and records the location as
 * viewed. The optional close and back buttons finish the location's tutorials when clicked. Start
 * only waits for the rules to load.
 */
using System.Collections;
using JetBrains.Annotations;
using Brimedor.StateMachine;
using Brimedor.Tutorial;
using TrollsModel;
using TrollsModel.TutorialRules;
using UnityEngine;

namespace Brimedor
{
    public abstract class AbstractStateSingleton<TStateBehaviour> : Singleton<TStateBehaviour> where TStateBehaviour : class
    {
        [RequiredField]
        [SerializeField]
        private SceneState scene;

        [SerializeField]
        private LocationType location = LocationType.None;

        [SerializeField]
        private CloseButton closeButton;

        [SerializeField]
        private BackButton backButton;

        public SceneState Scene
        {
            get { return scene; }
        }
        
        public LocationType Location
        {
            get { return location; }
            set { location = value; }
        }

        public CloseButton CloseButton {
            get { return closeButton; }
            set { closeButton = value; }
        }

        public BackButton BackButton {
            get { return backButton; }
            set { backButton = value; }
        }

        protected abstract void Toggle(bool toggle);

        /// <summary>
        /// Yields once per frame until the rules are loaded, so an override that yields on this
        /// base first resumes only after loading.
        /// </summary>
        [UsedImplicitly]
        public virtual IEnumerator Start()
        {
            while (!Rules.IsLoaded)
            {
                yield return null;
            }
        }

        protected override void Initialize()
        {
            // Changes from every machine arrive here, and OnStateChanged keeps only those for this
            // panel's machine.
            FSMService.AddStateChangedListener(OnStateChanged);

            if (CloseButton != null)
            {
                // Close finishes both the close tutorial and the guide for this location, while
                // back only finishes the guide.
                CloseButton.AddListener(FinishCloseTutorial);
                CloseButton.AddListener(FinishTutorialGuide);
            }

            if (BackButton != null)
            {
                BackButton.AddListener(FinishTutorialGuide);
            }
        }

        private void FinishCloseTutorial()
        {
            Tutorials.FinishCloseTutorial(Location);
        }

        private void FinishTutorialGuide()
        {
            Tutorials.FinishTutorialGuide(Location);
        }

        protected virtual void OnStateChanged(FSMDesc fsmDescriptor, StateDesc stateDesc)
        {
            //ignore messages for other panels
            if (Scene.State.FSM != fsmDescriptor)
            {
                return;
            }

            // Toggle runs on every change of this machine, so leaving the state hides the panel
            // and then returns before any tutorial or progress work.
            var isEnable = Scene.State.Is(fsmDescriptor, stateDesc);
            Toggle(isEnable);
            if (!isEnable)
            {
                return;
            }

            PlayTutorial();

            // This automatically adds the location to the game progress
            Singleton<GameProgress>.Instance.AddLocationViewed(location);
        }

        protected void PlayTutorial()
        {
            // A panel whose location is None has no tutorial to play.
            if (Location == LocationType.None)
            {
                return;
            }

            Singleton<Tutorials>.Instance.PlayTutorial(Location);
        }

        protected void FinishCurrentTutorial()
        {
            Tutorials.FinishCurrentTutorial();
        }

        public virtual void DoAction(TutorialRule tutorial, TutorialActionRule action)
        {
        }

        protected void ShowTutorialAtCloseButton(Camera pointCamera, TutorialActionRule action, string text)
        {
            // Each missing reference logs an error and shows nothing, and the text is passed only
            // when the action's Text flag is set, otherwise null.
            if (CloseButton == null)
            {
                Log.ErrorNullRef("DialogPanel", "CloseButton", this);
                return;
            }

            if (CloseButton.TutorialElement == null)
            {
                Log.ErrorNullRef("DialogPanel", "CloseButton.TutorialElement", this);
                return;
            }

            TutorialController.ShowTutorial(CloseButton.TutorialElement, pointCamera, action.Force, action.Arrow,
                action.Focus, action.Tap, action.Text ? text : null);
        }
    }
}
