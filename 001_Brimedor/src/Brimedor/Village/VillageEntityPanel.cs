/*
 * Keeps one scene object per village entity rule and a single selection shared through a static
 * field. Whenever rules change, all entities are destroyed and rebuilt under content from
 * Rules.VillageEntities. Every selection goes through SelectEntity, which raises SelectionChanged
 * with the previous and new entity. Lookups by campaign, upgrade or entity name select the
 * matching entity and, when forced, open its tutorial element through TutorialController.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor;
using Brimedor.Tutorial;
using Brimedor.Village;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Brimedor.Village
{
	public class VillageEntityPanel : ServiceSingleton<VillageEntityPanel>
	{
		[SerializeField]
		private SelectionEvent SelectionChanged = new SelectionEvent();

		[SerializeField]
		private VillageEntityEvent EntityClicked = new VillageEntityEvent();

		[SerializeField]
		private Transform content;

		[SerializeField]
		private Transform behindContent;

		[SerializeField]
		private Transform infrontContent;

		public readonly List<VillageEntity> VillageEntities = new List<VillageEntity>(20);

		[SerializeField, TwoColumnList("currency", "prefab")]
		private List<CurrencyPrefab> currencies;

		[SerializeField]
		private GameObject defaultConstructionPrefab;

		public GameObject DefaultConstructionPrefab
		{
			get
			{
				return defaultConstructionPrefab;
			}
		}

		[SerializeField]
		private GameObject upgradeCompletePrefab;
		public GameObject UpgradeCompletePrefab
		{
			get
			{
				return upgradeCompletePrefab;
			}
		}

		[SerializeField]
		private GameObject upgradeCollectedPrefab;
		public GameObject UpgradeCollectedPrefab {
			get
			{
				return upgradeCollectedPrefab;
			}
		}

		/// <summary>
		/// Static, so every instance reads and writes the same selection, and rebuilding the
		/// entities does not reset it.
		/// </summary>
		private static VillageEntity selectedEntity;

		public static VillageEntity SelectedEntity
		{
			get
			{
				return selectedEntity;
			}
		}

		protected override void InitializeService()
		{
			Rules.AddRulesChangedListener(OnRulesChanged, true);
		}

		protected override void OnDestroy()
		{
			Rules.DeregisterRulesChangedListener(OnRulesChanged);
			base.OnDestroy();
		}

		private void OnRulesChanged()
		{
			// Destroying first, then creating, leaves VillageEntities holding only entities built
			// from the current rules.
			DestroyVillageEntities();
			CreateVillageEntities();
		}

		private void DestroyVillageEntities()
		{
			int count = VillageEntities.Count;
			for (int i = 0; i < count; i++)
			{
				VillageEntity villageEntity = VillageEntities[i];
				villageEntity.Destroy();
			}
			VillageEntities.Clear();
		}

		private void CreateVillageEntities()
		{
			foreach (VillageEntityRule rule in Rules.VillageEntities.Values)
			{
				GameObject child = content.CreateUIChild(
					rule.Name,
					new Vector2(rule.X, rule.Y));

				VillageEntity villageEntity;
				// Building is checked before campaign, so a rule flagged as both gets a
				// VillageBuildingEntity; a rule with neither flag gets a plain VillageEntity.
				if (rule.IsBuilding)
					villageEntity = child.AddComponent<VillageBuildingEntity>();
				else if (rule.IsCampaign)
					villageEntity = child.AddComponent<VillagePortalEntity>();
				else villageEntity = child.AddComponent<VillageEntity>();

				villageEntity.VillageEntityRule = rule;
				// Rule and layer are assigned before Create runs on the new entity.
				villageEntity.GameObject.layer = GameObject.layer;
				villageEntity.Create();

				VillageEntities.Add(villageEntity);
			}
		}

		[UsedImplicitly]
		public void ClearSelection()
		{
			SelectEntity(null);
		}

		public GameObject FindResourcePrefab(Currency currency)
		{
			// Linear scan: the first entry with a matching currency wins, and null is returned
			// when none matches.
			int count = currencies.Count;
			for (int i = 0; i < count; i++)
			{
				CurrencyPrefab currencyPrefab = currencies[i];
				if (currencyPrefab.Currency == currency)
					return currencyPrefab.Prefab;
			}

			return null;
		}

		public void ClickEntity(VillageEntity entity)
		{
			// Click listeners run before the selection changes, so during them SelectedEntity
			// still holds the previous entity.
			EntityClicked.Invoke(entity);
			SelectEntity(entity);
		}

		private VillageEntity SelectEntity(VillageEntity entity)
		{
			VillageEntity prev = selectedEntity;

			selectedEntity = entity;

			// Fires even when the entity equals the previous selection; ClearSelection passes null
			// here.
			SelectionChanged.Invoke(prev, selectedEntity);
			return selectedEntity;
		}

		public void SelectCampaign(CampaignRule campaign, bool force)
		{
			SelectCampaign(campaign.Name, force);
		}

		public void SelectCampaign(string campaignName, bool force)
		{
			// There is no early return, so every entity with this campaign name is selected in
			// turn and each raises SelectionChanged; the last match stays selected. The tutorial
			// is shown only if the entity has a TutorialElement.
			int count = VillageEntities.Count;
			for (int i = 0; i < count; i++)
			{
				VillageEntity entity = VillageEntities[i];
				if (entity == null)
				{
					Log.ErrorNullRef("Village", "VillageEntity", this);
					continue;
				}

				if (entity.CampaignName != campaignName)
					continue;

				VillageEntity selected = SelectEntity(entity);
				if (force && selected != null && null != selected.TutorialElement)
					TutorialController.ShowTutorial(selected.TutorialElement);
			}
		}

		public void SelectUpgrade(UpgradeRule upgrade, bool force = false)
		{
			SelectUpgrade(upgrade.Name, force);
		}

		public void SelectUpgrade(Upgrade upgrade, bool force = false)
		{
			SelectUpgrade(upgrade.UpgradeName, force);
		}

		public void SelectUpgrade(string upgradeName, bool force)
		{
			int count = VillageEntities.Count;
			for (int i = 0; i < count; i++)
			{
				VillageEntity entity = VillageEntities[i];
				if (entity == null)
				{
					Log.ErrorNullRef("Village", "VillageEntity", this);
					continue;
				}

				if (entity.BuildingName != upgradeName)
					continue;

				VillageEntity selected = SelectEntity(entity);
				if (force && selected != null)
					TutorialController.ShowTutorial(selected.TutorialElement);

				// upgrades only appear once
				return;
			}
		}

		public void SelectVillageEntity(string entityName, bool force)
		{
			int count = VillageEntities.Count;
			for (int i = 0; i < count; i++)
			{
				VillageEntity entity = VillageEntities[i];
				if (entity == null)
				{
					Log.ErrorNullRef("Village", "VillageEntity", this);
					continue;
				}

				if (entity.Name != entityName)
					continue;

				VillageEntity selected = SelectEntity(entity);
				if (force && selected != null)
					TutorialController.ShowTutorial(selected.TutorialElement);

				return;
			}
		}

		public void AddEntityClicked(UnityAction<VillageEntity> onvillageEntityClicked)
		{
			// Removing before adding keeps the same handler from being registered twice.
			EntityClicked.RemoveListener(onvillageEntityClicked);
			EntityClicked.AddListener(onvillageEntityClicked);
		}

		public void AddSelectionChanged(UnityAction<VillageEntity, VillageEntity> onVillageSelectionChanged)
		{
			SelectionChanged.RemoveListener(onVillageSelectionChanged);
			SelectionChanged.AddListener(onVillageSelectionChanged);

			// The new listener is called at once with null as the previous entity, so it starts in
			// step with the current selection.
			onVillageSelectionChanged.Invoke(null, selectedEntity);
		}

		public VillageEntity FindVillageEntity(Upgrade upgrade)
		{
			int count = VillageEntities.Count;
			for (int i = 0; i < count; i++)
			{
				VillageEntity villageEntity = VillageEntities[i];
				// Returns the first entity whose Upgrade equals the argument, or null.
				if (villageEntity.Upgrade == upgrade)
					return villageEntity;
			}
			return null;
		}

		public Coroutine ShowSelectedEntity(TutorialActionRule rule, string textKey)
		{
			// Returns null without showing anything when nothing is selected or the selection has
			// no ArrowPoint; otherwise returns the coroutine from TutorialController.
			VillageEntity entity = SelectedEntity;
			if(null == entity)
			{
				Log.ErrorNullRef("Tutorial.VillageEntityPanel", "SelectedEntity. Cant show arrow at " + rule.Entity);
				return null;
			}

			if(null == entity.ArrowPoint)
			{
				Log.WarnNullRef("Tutorial.VillageEntityPanel", "ArrowPoint for " + entity, this);
				return null;
			}

			return TutorialController.ShowTutorial(entity.TutorialElement, null, rule, textKey);
		}

		public Coroutine Harvest(VillageBuildingEntity villageBuildingEntity, CurrencyValue currencyValue)
		{
			// Delegates to HarvestingEffectManager, passing this panel's behind and in-front
			// containers along with the building and amount.
			return HarvestingEffectManager.Instance.Harvest(behindContent, infrontContent, villageBuildingEntity, currencyValue);
		}
	}
}
