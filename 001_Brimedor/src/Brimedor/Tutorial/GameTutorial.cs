/*
 * Tutorial helper for the game screen. Each Show or Drag method finds a control and passes its
 * TutorialElement, with tutorialCamera, to TutorialController, then returns the coroutine that
 * comes back. Slot buttons are looked up by entity name in the troll, spell or ultimate panel. The
 * sell, pause and mojo controls are used directly. The Set methods toggle those same controls, and
 * IsReady asks GameState's static recharge timers whether an entity can be used. A failed name
 * lookup logs a null-reference error, then returns null or does nothing.
 */
using Brimedor;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brimedor.Tutorial {
	public class GameTutorial : Singleton<GameTutorial> {
		/// <summary>
		/// FormerlySerializedAs lets Unity load a reference saved under the field name camera into
		/// this field.
		/// </summary>
		[FormerlySerializedAs("camera")]
		[SerializeField]
		private Camera tutorialCamera;

		/// <summary>
		/// The panel a method searches decides which row of slot buttons a tutorial step points at.
		/// </summary>
		[SerializeField]
		private EntitySlotPanel trollSlotPanel;
		[SerializeField]
		private EntitySlotPanel spellSlotPanel;
		[SerializeField]
		private EntitySlotPanel ultimateSlotPanel;

		[SerializeField]
		private SellButton sellButton;

		[SerializeField]
		private PauseButton pauseButton;

		[SerializeField]
		private MojoLabel mojo;

		/// <summary>
		/// Text-only tip; the controller's coroutine is passed through so the caller can yield on
		/// it.
		/// </summary>
		public Coroutine ShowTips(string textKey) {
			return TutorialController.ShowTips(textKey);
		}

		public Coroutine ShowTutorialAtSpell(
			string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey
		) {
			// A missing button logs and returns null, so no highlight is shown; the unit and
			// ultimate variants below follow the same pattern with their own panel.
			SlotButton slotButton = spellSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef("Tutorial", "SlotButton (" + entityName + ")");
				return null;
			}
			return TutorialController.ShowTutorial(slotButton.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey);
		}

		public Coroutine ShowTutorialAtUnit(
			string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey
		) {
			SlotButton slotButton = trollSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef("Tutorial", "SlotButton (" + entityName + ")");
				return null;
			}
			return TutorialController.ShowTutorial(slotButton.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey);
		}

		public Coroutine ShowTutorialAtUltimate(
			string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey
		) {
			SlotButton slotButton = ultimateSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef(
					"Tutorial",
					"SlotButton with the RuleName "
						+ entityName
						+
							". This means that it could not find a slot button with the RuleName "
						+ entityName
						+ " in it, so ShowTutorialAtUltimate does not work as it doesn't know which ultimate slot to drag from"
				);
				return null;
			}
			return TutorialController.ShowTutorial(slotButton.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey);
		}

		/// <summary>
		/// Sets the Free flag on the ultimate slot found by name; on a failed lookup it logs the
		/// same message text as ShowTutorialAtUltimate and changes nothing.
		/// </summary>
		public void SetUltimateFree(string entityName, bool free) {
			SlotButton slotButton = ultimateSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef(
					"Tutorial",
					"SlotButton with the RuleName "
						+ entityName
						+
							". This means that it could not find a slot button with the RuleName "
						+ entityName
						+ " in it, so ShowTutorialAtUltimate does not work as it doesn't know which ultimate slot to drag from"
				);
				return;
			}
			slotButton.Free = free;
		}

		public void SetMojoActive(bool active) {
			mojo.SetActive(active);
		}

		/// <summary>
		/// The sell button is a fixed serialized reference, so there is no lookup or null check
		/// here; the pause and mojo variants work the same way.
		/// </summary>
		public Coroutine ShowTutorialAtRecycleButton(
			bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey
		) {
			return TutorialController.ShowTutorial(
				sellButton.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey
			);
		}

		public Coroutine ShowTutorialAtPause(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
			return TutorialController.ShowTutorial(
				pauseButton.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey
			);
		}

		public Coroutine ShowTutorialAtMojo(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
			return TutorialController.ShowTutorial(mojo.TutorialElement, tutorialCamera, force, arrow, focus, tap, textKey);
		}

		/// <summary>
		/// Ready means the entity's timer has counted down to zero or below. FindRechargeTime
		/// returns null when no timer has that name, for instance before GameState.StartPlay fills
		/// the list, and that null is dereferenced here, so the name must have a timer.
		/// </summary>
		public bool IsReady(string entityName) {
			GameState.RechargeTimer rechargeTimer = GameState.FindRechargeTime(entityName);
			return rechargeTimer.RechargeTimeLeft <= 0f;
		}

		/// <summary>
		/// Unlike the Show methods, focus is a plain bool here and defaults to off while force
		/// defaults to on; tutorialCamera is passed for both camera arguments of ShowHandDrag.
		/// </summary>
		public Coroutine DragHandFromTrollSlotToGrid(string entityName, Vector2 grid, bool force = true, bool focus = false) {
			SlotButton slotButton = trollSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef(
					"Tutorial",
					"SlotButton with the RuleName "
						+ entityName
						+
							". This means that it could not find a slot button with the RuleName "
						+ entityName
						+ " in it, so DragHandFromTrollSlotToGrid does not work as it doesn't know which troll slot to drag from"
				);
				return null;
			}
			return TutorialController.ShowHandDrag(
				slotButton.TutorialElement, grid, tutorialCamera, tutorialCamera, force, focus
			);
		}

		public Coroutine DragHandFromSpellSlotToGrid(string entityName, Vector2 grid, bool force = true, bool focus = false) {
			SlotButton slotButton = spellSlotPanel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef(
					"Tutorial",
					"SlotButton with the RuleName "
						+ entityName
						+
							". This means that it could not find a slot button with the RuleName "
						+ entityName
						+ " in it, so DragHandFromSpellSlotToGrid does not work as it doesn't know which spell slot to drag from"
				);
				return null;
			}
			return TutorialController.ShowHandDrag(
				slotButton.TutorialElement, grid, tutorialCamera, tutorialCamera, force, focus
			);
		}

		public void SetUnitButtonActive(string entityName, bool active) {
			SetSlotButtonActive(trollSlotPanel, entityName, active);
		}

		public void SetUltimateButtonActive(string entityName, bool active) {
			SetSlotButtonActive(ultimateSlotPanel, entityName, active);
		}

		public void SetSpellButtonActive(string entityName, bool active) {
			SetSlotButtonActive(spellSlotPanel, entityName, active);
		}

		/// <summary>
		/// Shared by the unit, ultimate and spell wrappers above; the error message includes the
		/// requested active value.
		/// </summary>
		private static void SetSlotButtonActive(EntitySlotPanel panel, string entityName, bool active) {
			SlotButton slotButton = panel.FindSlotButton(entityName);
			if (slotButton == null) {
				Log.ErrorNullRef(
					"Tutorial",
					"SlotButton with the RuleName "
						+ entityName
						+
							". This means that it could not find a slot button with the RuleName "
						+ entityName
						+ " in it, so SetSlotButtonActive does not work as it doesn't know which slot to set active to "
						+ active
				);
				return;
			}
			slotButton.SetActive(active);
		}

		public void SetRecycleButtonActive(bool active) {
			sellButton.SetActive(active);
		}

		public void SetPauseButtonActive(bool active) {
			pauseButton.SetActive(active);
		}

		/// <summary>
		/// Moves the given prefab from a grid position to the mojo label's effect position, again
		/// passing tutorialCamera for both camera arguments.
		/// </summary>
		public Coroutine MovePrefabFromGridToMojo(GameObject prefab, Vector2 position) {
			return TutorialController.ShowPrefabMove(
				prefab, position, tutorialCamera, mojo.TutorialEffectPosition, tutorialCamera
			);
		}
	}
}
