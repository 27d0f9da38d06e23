/*
 * Fades and animates a dialog window and reports when its open or close animation has finished.
 * Open and Close set the Animator's Open bool. When given a callback, they poll the layer-0 state
 * until it reaches the target state, wait out that state's length and then call back. Each frame
 * it changes, the serialized alpha is copied to every CanvasGroup and registered IAlpha renderer.
 * Optional back and close buttons receive the FSM state, tutorial prompts and render layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor.Tutorial;
using Brimedor.StateMachine;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor
{
    [ExecuteInEditMode]
    public class DialogPanel : BehaviourExt
    {
        /// <summary>
        /// Runs only while playing, so enabling in edit mode leaves the authored alpha alone.
        /// Setting oldAlpha together with alpha keeps Update from pushing again until alpha moves
        /// away from zero.
        /// </summary>
        private void ResetAlpha()
        {
            if (Application.isPlaying)
            {
                this.oldAlpha = 0.0f;
                this.alpha = 0.0f;
                RenderUtils.SetAlpha(this.canvasGroups, this.alpha);
                RenderUtils.SetAlpha(this.renders, this.alpha);
            }
        }

        private const string k_OpenTransitionName = "Open";
        private const string k_ClosedStateName = "Close";

        [SerializeField] private RawImage background;

        [SerializeField] private Animator animator;
        private float oldAlpha;
        /// <summary>
        /// Update compares this with oldAlpha each frame and applies it when they differ, so
        /// changing this field is enough to fade the whole panel.
        /// </summary>
        [SerializeField]
        private float alpha;

        [SerializeField]
        private BackButton backButton;

        [SerializeField]
        private CloseButton closeButton;

        [SerializeField]
        private Camera uiCamera;

        private int m_OpenParameterId;

        private readonly List<IAlpha> renders = new List<IAlpha>();

        [SerializeField]
        private List<CanvasGroup> canvasGroups = new List<CanvasGroup>();

        public RawImage Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        public BackButton BackButton
        {
            get
            {
                return this.backButton;
            }
            set
            {
                this.backButton = value;
            }
        }

        public CloseButton CloseButton
        {
            get
            {
                return this.closeButton;
            }
            set
            {
                this.closeButton = value;
            }
        }

        public int OpenParameterId
        {
            get
            {
                // The hash of the parameter name is computed on first read and cached in the
                // field.
                if (this.m_OpenParameterId == 0)
                {
                    this.m_OpenParameterId = Animator.StringToHash(k_OpenTransitionName);
                }
                return this.m_OpenParameterId;
            }
        }

        public override void Awake()
        {
            base.Awake();

            this.ResetAlpha();
        }

        [UsedImplicitly]
        public void OnEnable()
        {
            this.ResetAlpha();
        }

        [UsedImplicitly]
        public void Update()
        {
            // Comparing against the last applied value means the alpha is written only on frames
            // where it changed.
            if (Math.Abs(this.alpha - this.oldAlpha) > Mathf.Epsilon)
            {
                this.oldAlpha = this.alpha;
                RenderUtils.SetAlpha(this.canvasGroups, this.alpha);
                RenderUtils.SetAlpha(this.renders, this.alpha);
            }
        }

        /// <summary>
        /// A renderer added here does not receive the current alpha until alpha next changes,
        /// because Update writes only on a change.
        /// </summary>
        public void AddRenderer(IAlpha rend)
        {
            if (rend != null && this.renders.Contains(rend) == false)
            {
                this.renders.Add(rend);
            }
        }

        public bool RemoveRenderer(IAlpha rend)
        {
            return this.renders.Remove(rend);
        }

        /// <summary>
        /// The callback waits for the Animator to enter a state named Open, the same text as the
        /// bool parameter.
        /// </summary>
        public void Open(UnityAction finished = null)
        {
            Singleton<Sound>.Instance.PlayOpenWindow();
            this.animator.SetBool(OpenParameterId, true);
            if (finished != null)
            {
                this.StartCoroutine(this.WaitUntilDone(false, finished));
            }
        }

        public void Close(UnityAction finished = null)
        {
            // The close sound plays only when a Sound instance exists, while Open plays its sound
            // without that check.
            if (Singleton<Sound>.HasInstance())
            {
                Singleton<Sound>.Instance.PlayCloseWindow();
            }
            this.animator.SetBool(OpenParameterId, false);
            if (finished != null)
            {
                this.StartCoroutine(this.WaitUntilDone(true, finished));
            }
        }

        /// <summary>
        /// Polls the layer-0 state at each end of frame until its name matches, then waits that
        /// state's full length before calling back. Example: if the Close state lasts 0.4 s, the
        /// callback runs about 0.4 s after the state is first seen.
        /// </summary>
        private IEnumerator WaitUntilDone(bool close, UnityAction finished)
        {
            bool stateReached = false;

            string state = close ? k_ClosedStateName : k_OpenTransitionName;
            while (!stateReached)
            {
                AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
                stateReached = stateInfo.IsName(state);

                yield return new WaitForEndOfFrame();
            }

            AnimatorStateInfo current = this.animator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForSeconds(current.length);

            finished();
        }

        /// <summary>
        /// The close button receives the state's FSM rather than the state, so state must be
        /// non-null whenever a close button is set.
        /// </summary>
        public void UpdateFSMState(FSMState state)
        {
            if (this.BackButton != null)
            {
                this.BackButton.FSMState = state;
            }

            if (this.CloseButton != null)
            {
                this.CloseButton.FSM = state.FSM;
            }
        }

        /// <summary>
        /// Both prompt methods log and return without showing anything when the button or its
        /// tutorial element is missing. The prompt is placed using the panel's uiCamera.
        /// </summary>
        public void ShowTutorialAtCloseButton(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey)
        {
            if (this.CloseButton == null)
            {
                Log.ErrorNullRef("DialogPanel", "CloseButton", this);
                return;
            }

            if (this.CloseButton.TutorialElement == null)
            {
                Log.ErrorNullRef("DialogPanel", "CloseButton.TutorialElement", this);
                return;
            }

            TutorialController.ShowTutorial(this.CloseButton.TutorialElement, this.uiCamera, force, arrow, focus, tap, textKey);
        }

        public void ShowTutorialAtBackButton(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey)
        {
            if (this.BackButton == null)
            {
                Log.ErrorNullRef("DialogPanel", "BackButton", this);
                return;
            }

            if (this.BackButton.TutorialElement == null)
            {
                Log.ErrorNullRef("DialogPanel", "BackButton.TutorialElement", this);
                return;
            }

            TutorialController.ShowTutorial(this.BackButton.TutorialElement, this.uiCamera, force, arrow, focus, tap, textKey);
        }

        public void ClearRenderers()
        {
            this.renders.Clear();
        }

        /// <summary>
        /// Appends the list as given, with no null or duplicate check, unlike AddRenderer.
        /// </summary>
        public void AddRenderers(List<IAlpha> renderers)
        {
            this.renders.AddRange(renderers);
        }

        public void UpdateLayer(int layer)
        {
            if (this.CloseButton != null)
            {
                this.CloseButton.UpdateLayer(layer);
            }

            if (this.BackButton != null)
            {
                this.BackButton.UpdateLayer(layer);
            }
        }
    }
}
