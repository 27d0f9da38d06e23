using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
	/// <summary>
	/// Dialog listing the upgrades of one type as UpgradeEntry rows, from the village (every rule
	/// of the type) or from the army selection (the selectable ones, with a select button).
	/// </summary>
	public class EntityUpgradePanel : StateDialogSingleton<EntityUpgradePanel>
	{
		/// <summary>
		/// The stack context the panel opens with.
		/// </summary>
		public class EntityUpgradePanelContext
		{
			public readonly bool Army;
			public readonly RenderTexture Screen;
			public readonly LocationType Location;
			public readonly UpgradeType Type;
			public readonly bool ShowAll;
			public readonly UpgradeRule Rule;
			public readonly bool ScrollInsta;
			public readonly Action<UpgradeEntry> ScrollDone;

			public EntityUpgradePanelContext(bool army, RenderTexture screen, LocationType location, UpgradeType type, bool showAll, UpgradeRule rule, bool scrollInsta, Action<UpgradeEntry> scrollDone)
			{
				Army = army;
				Screen = screen;
				Location = location;
				Type = type;
				ShowAll = showAll;
				Rule = rule;
				ScrollInsta = scrollInsta;
				ScrollDone = scrollDone;
			}
		}

		[SerializeField]
		private float scrollTime = 0.5f;

		[SerializeField]
		private Transform entryContent;

		[SerializeField]
		private GameObject entryPrefab;

		[SerializeField]
		private ScrollRect scroll;

		[SerializeField]
		private AnimationCurve scrollTween;

		private readonly List<UpgradeEntry> entries = new List<UpgradeEntry>();

		/// <summary>
		/// The upgrade the panel was opened for, until it closes.
		/// </summary>
		public static UpgradeRule SelectedUpgrade { get; private set; }

		/// <summary>
		/// The location comes from the context before the base plays the location's tutorial.
		/// </summary>
		protected override void Open()
		{
			var context = FSMStack.GetContext(Scene.State) as EntityUpgradePanelContext;
			if (context == null)
			{
				Log.ErrorNullRef("EntityUpgradePanel", "Context", this);
				return;
			}
			Location = context.Location;
			SelectedUpgrade = context.Rule;
			Upgrades.UpgradeStarted -= OnUpgradeChanged;
			Upgrades.UpgradeStarted += OnUpgradeChanged;
			Upgrades.UpgradeCompleted -= OnUpgradeChanged;
			Upgrades.UpgradeCompleted += OnUpgradeChanged;

			base.Open();
			DialogPanel.Background.texture = context.Screen;

			UpdateList(context);
			if (context.Rule != null)
			{
				StartCoroutine(ScrollTo(FindEntry(context.Rule.Name), context.ScrollInsta, context.ScrollDone));
			}
		}

		protected override void Close()
		{
			Upgrades.UpgradeStarted -= OnUpgradeChanged;
			Upgrades.UpgradeCompleted -= OnUpgradeChanged;
			SelectedUpgrade = null;

			base.Close();
		}

		private void UpdateList(EntityUpgradePanelContext context)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].Put();
				PoolService.Put(entryPrefab, entries[i].GameObject);
			}
			entries.Clear();

			List<UpgradeRule> rules = (context.ShowAll ? PlayerEntityService.AllOfType(context.Type) : PlayerEntityService.Selectable(context.Type)).ToList();
			rules.Sort(Upgrades.SortUpgradeRule);
			for (int i = 0; i < rules.Count; i++)
			{
				var entry = PoolService.Get<UpgradeEntry>(entryPrefab, entryContent);
				// Army comes first, because setting the rule lays the row out.
				entry.Army = context.Army;
				entry.UpgradeRule = rules[i];
				entries.Add(entry);
			}

			scroll.content.localPosition = Vector3.zero;
			scroll.StopMovement();
		}

		private void OnUpgradeChanged(Upgrade upgrade)
		{
			UpdateEntries();
		}

		private void UpdateEntries()
		{
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].UpdateExistingData();
			}
		}

		/// <summary>
		/// Called when the collect reveal opened from a row closes; the rows show the new level.
		/// </summary>
		public void UpgradeCollectFinished(Upgrade upgrade)
		{
			UpdateEntries();
		}

		private UpgradeEntry FindEntry(string upgradeName)
		{
			return entries.FindFirstOrDefault(entry => entry.UpgradeRule.Name == upgradeName);
		}

		public override void DoAction(TutorialRule tutorial, TutorialActionRule action)
		{
			string textKey = tutorial.TextLocalizationKey;
			switch (action.Id)
			{
				case ActionId.Back:
					ShowTutorialAtBackButton(action, textKey);
					return;
				case ActionId.Close:
					ShowTutorialAtCloseButton(action, textKey);
					return;
				case ActionId.CollectUpgrade:
				case ActionId.HurryUpgrade:
				case ActionId.StartUpgrade:
				case ActionId.OpenUpgrades:
					var entry = FindEntry(action.Entity);
					if (entry == null)
					{
						Log.Error("Tutorial.EntityUpgradePanel", ErrorCode.EXPECTED_INVALID_DATA, "No entry for " + action.Entity, this);
						return;
					}
					StartCoroutine(ScrollTo(entry, false, scrolled => ShowTutorialAtEntry(scrolled, action, textKey)));
					return;
				default:
					Log.Error("Tutorial", ErrorCode.NotYetImplemented, "action: " + action.Id + " not yet implemented", this);
					return;
			}
		}

		private static void ShowTutorialAtEntry(UpgradeEntry entry, TutorialActionRule action, string textKey)
		{
			switch (action.Id)
			{
				case ActionId.CollectUpgrade:
					entry.ShowTutorialAtCollectButton(action, textKey);
					break;
				case ActionId.HurryUpgrade:
					entry.ShowTutorialAtSpeedupButton(action, textKey);
					break;
				default:
					// A locked upgrade starts with its unlock button.
					if (Upgrades.Instance.CanUnlock(entry.Upgrade))
						entry.ShowTutorialAtUnlockButton(action, textKey);
					else
						entry.ShowTutorialAtUpgradeButton(action, textKey);
					break;
			}
		}

		/// <summary>
		/// Brings the entry into view, at once or tweened, then calls scrollDone with it; a null
		/// entry only logs.
		/// </summary>
		private IEnumerator ScrollTo(UpgradeEntry selected, bool instantly, Action<UpgradeEntry> scrollDone)
		{
			if (selected == null)
			{
				Log.WarnNullRef("EntityUpgradePanel", "entry to scroll to", this);
				yield break;
			}

			// Waits one frame so layout positions and sizes are current before reading them.
			yield return null;

			RectTransform content = scroll.content;
			float viewportHeight = scroll.viewport.rect.height;
			float bottom = content.rect.height - viewportHeight;
			float y = Mathf.Clamp(-(selected.RectTransform.localPosition.y + viewportHeight * 0.5f), 0f, bottom);
			var target = new Vector2(content.anchoredPosition.x, y);

			var from = content.anchoredPosition;
			for (float time = 0f; !instantly && time < scrollTime; time += Time.deltaTime)
			{
				content.anchoredPosition = Vector2.Lerp(from, target, scrollTween.Evaluate(time / scrollTime));
				yield return null;
			}
			content.anchoredPosition = target;

			if (scrollDone != null)
			{
				scrollDone(selected);
			}
		}
	}
}
