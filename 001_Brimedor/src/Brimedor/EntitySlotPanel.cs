/*
 * Builds one pooled SlotButton per army slot that has an upgrade rule, and relays the buttons'
 * click, press and release callbacks as rule events. Each enable returns the old buttons to the
 * pool and wires fresh ones to this panel's handlers. Press and release form a pair, tracked by
 * the selected button and a waiting flag, so EntityReleased fires only for the button that was
 * pressed.
 */
namespace Brimedor {

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor.Army;
using TrollsModel.Rules;
using UnityEngine;


public class EntitySlotPanel : BehaviourExt {

	public Action<UpgradeRule> EntityClicked;
	public Action<UpgradeRule> EntityPressed;
	public Action<UpgradeRule> EntityReleased;

	[SerializeField]
	private StateMachine.FSMDesc gridFSM;
	[SerializeField]
	private GameObject buttonPrefab;
	[SerializeField]
	private Transform buttonContent;
	[SerializeField]
	private UpgradeType entityType;
	private bool isWaitingForRelease;

    private List<SlotButton> slotButtons = new List<SlotButton>();
    private SlotButton selectedButton;

	/// <summary>
	/// Null until a button is selected, and again after OnDisable or a completed release.
	/// </summary>
	public UpgradeRule SelectedEntityRule {
		get {
			return selectedButton != null ? selectedButton.Rule : null;
		}
	}

	public SlotButton SelectedButton {
		get {
			return selectedButton;
		}
		set {
			selectedButton = value;
		}
	}

	[UsedImplicitly]
	public void OnEnable() {
		DestroyButtonSlots();
		CreateButtonSlots();
	}

    /// <summary>
    /// Walks backwards so RemoveAt never shifts an entry still to be visited; null entries, or
    /// buttons without a GameObject, are logged and stay in the list.
    /// </summary>
    private void DestroyButtonSlots() {
        for (int i = slotButtons.Count - 1; i >= 0; --i) {
            SlotButton slotButton = slotButtons[i];
            if (slotButton == null) {
                Log.ErrorNullRef("SlotButtonPanel", "slotButtons[" + i + "]", this);
                continue;
            }
			GameObject gameObject = slotButton.GameObject;
			if ( gameObject == null ) {
				Log.ErrorNullRef("SlotButtonPanel", "slotButtons[" + i + "].GameObject", this);
				continue;
            }
			PoolService.Put(buttonPrefab, gameObject);
            slotButtons.RemoveAt(i);
		}
	}

    private void CreateButtonSlots() {
		int maxArmySize = ArmyService.GetMaxArmySize(entityType);
        // Counts down from the highest slot, so buttons are added in descending index order, and
        // slots without a rule get no button: a size of 3 with no rule at index 1 yields buttons 2
        // and 0.
        for (int i = maxArmySize - 1; i >= 0; --i) {
			UpgradeRule upgradeRule = ArmyService.FindRule(entityType, i);
			if (upgradeRule == null) {
				continue;
			}

			SlotButton button = PoolService.Get<SlotButton>(buttonPrefab, buttonContent);
			button.Panel = this;
			button.Index = i;
			button.ClickEvent = OnSlotButtonClick;
			button.PressEvent = OnSlotButtonPressed;
			button.ReleaseEvent = OnSlotButtonReleased;
			button.ArmySelection = false;
			button.Rule = upgradeRule;
			button.Initialize();

        	slotButtons.Add(button);
        }
	}

	[UsedImplicitly]
	public void OnDisable() {
		SelectedButton = null;
	}

    private void OnSlotButtonClick(SlotButton button) {
        if (!enabled || !gameObject.activeInHierarchy) {
            return;
        }
        OnSlotButtonCardClick(button);
    }

    private void OnSlotButtonCardClick(SlotButton button) {
        // An unaffordable spell opens the gem shop with its cost, other unaffordable cards do
        // nothing, and in both cases the button is not selected.
        if (button.IsRecharging) {
            return;
        }

        if (!button.CanAffordCard) {
			if ( button.UpgradeType == UpgradeType.Spell ) {
				SceneService.LoadGemShop( this, PlayerEntityService.GetCost(button.Rule) );
			}
            return;
        }

        SelectedButton = button;
        if (EntityClicked != null) {
            if (button.EntityName != null) {
                EntityClicked(button.Rule);
            } else {
                Log.ErrorNullRef("SlotButtonPanel", "SelectedButton.Card", this);
            }
        }
    }

    private void OnSlotButtonPressed(SlotButton button) {
        if (!enabled || !gameObject.activeInHierarchy || button.EntityName == null) {
            return;
        }

		if ( button.ArmySelection ) {
			return;
		}

		isWaitingForRelease = true;
		SelectedButton = button;
		if (EntityPressed != null) {
			EntityPressed( button.Rule);
		}
    }

    private void OnSlotButtonReleased(SlotButton button) {
        if (!enabled || !gameObject.activeInHierarchy || button.EntityName == null) {
            return;
        }

		// A release counts only after a press on the same button; OnDisable clears the selection,
		// so a release that arrives after re-enabling is dropped.
		if ( button.ArmySelection || SelectedButton != button || !isWaitingForRelease) {
			return;
		}

		isWaitingForRelease = false;
		SelectedButton = null;
        if (EntityReleased != null) {
            EntityReleased( button.Rule );
        }
    }

	public SlotButton FindSlotButton( string entityName ) {
		return slotButtons.FindFirstOrDefault( button => FindButton( button, entityName ) );
	}

    private bool FindButton(SlotButton button, string entityName) {
        return button.Rule.UpgradedEntityName == entityName;
    }
}
}
