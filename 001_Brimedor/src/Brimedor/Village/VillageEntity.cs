/*
 * Represents one clickable object in the village, such as a building, campaign, shop or league
 * entry, as a component. Nearly every property is derived from the attached VillageEntityRule and
 * falls back to empty, None, false or null when no rule is set. Create takes pooled settings keyed
 * by that rule and wires their button, so the rule must be assigned first; Destroy hands the
 * settings back under the same key. A click notifies VillageEntityPanel and plays a sound, and
 * graphics registered by subclasses are tinted or outlined for selection.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor;
using Brimedor.Village;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace Brimedor.Village {
	public class VillageEntity : BehaviourExt {

		/// <summary>
		/// Source for nearly every derived property below; while it is null, each of them returns
		/// its empty default instead of throwing.
		/// </summary>
		[NonSerialized] private VillageEntityRule villageEntityRule;
		public VillageEntityGizmo Gizmo { get; set; }

		/// <summary>
		/// Stays null until Create fetches it from the pool, which is why the anchor properties
		/// below check it before use.
		/// </summary>
		[NonSerialized] private VillageEntitySettings settings;

		/// <summary>
		/// Filled by subclasses through AddGraphics; ColorGraphics, Select and Deselect act only on
		/// what is in this list.
		/// </summary>
		private List<Graphic> graphics = new List<Graphic>();

		public VillageEntityRule VillageEntityRule {
			get { return villageEntityRule; }
			set { villageEntityRule = value; }
		}

		public string CampaignName {
			get {
				return VillageEntityRule != null
					  ? VillageEntityRule.CampaignName
					  : string.Empty;
			}
		}

		public CampaignRule CampaignRule {
			get {
				// Returns null for non-campaign entities without a lookup; for a campaign it looks
				// the rule up by CampaignName, so an unknown name also yields null.
				return IsCampaign ? Rules.Campaigns.TryGetValue(CampaignName) : null;
			}
		}

		public UpgradeType UpgradeType {
			get { return VillageEntityRule != null ? VillageEntityRule.UpgradeType : UpgradeType.None; }
		}

		public string BuildingName {
			get {
				return VillageEntityRule != null
					  ? VillageEntityRule.UpgradeName
					  : string.Empty;
			}
		}

		public Upgrade Upgrade {
			// Resolved again on every access: non-buildings return null silently, while a building
			// with an empty name or with no matching upgrade logs an error and then returns null.
			get {
				if (!IsBuilding) {
					return null;
				}
				string buildingName = BuildingName;
				if (string.IsNullOrEmpty(buildingName)) {
					Log.ErrorNullRef("VillageEntity", "buildingName");
					return null;
				}
				Upgrade upgrade = Upgrades.Instance.Upgrade(buildingName);
				if (upgrade == null) {
					Log.Error("VillageEntity", ErrorCode.Data, "No upgrade found for building '" + buildingName + "'.");
				}
				return upgrade;
			}
		}

		public string UpgradedEntityName {
			get {
				if (!IsBuilding) {
					return null;
				}
				return UpgradeRule.UpgradedEntityName;
			}
		}

		public UpgradeRule UpgradeRule {
			get {
				return !IsBuilding ? null : Upgrades.UpgradeRule(Upgrade);
			}
		}

		public Transform HarvestNumberPoint {
			get { return Settings != null ? Settings.HarvestNumberPoint : null; }
		}

		public Transform StatusIconPoint {
			// Without settings, StatusIconPoint, GroundPoint and ArrowPoint fall back to the
			// entity's own Transform, but HarvestNumberPoint, UpgradeCompletePoint and GizmoSize
			// return null, so callers must check those three.
			get { return Settings != null ? Settings.StatusIconPoint : Transform; }
		}

		public RectTransform UpgradeCompletePoint {
			get { return Settings != null ? Settings.UpgradeCompletePoint : null; }
		}

		public Transform GroundPoint {
			get { return Settings != null ? Settings.GroundPoint : Transform; }
		}

		public Transform ArrowPoint {
			get { return Settings != null ? Settings.ArrowPoint : Transform; }
		}

		public RectTransform GizmoSize {
			get { return Settings != null ? Settings.GizmoSize : null; }
		}

		public bool IsBuilding {
			get { return VillageEntityRule != null && VillageEntityRule.IsBuilding; }
		}

		public bool IsCampaign {
			get { return VillageEntityRule != null && VillageEntityRule.IsCampaign; }
		}

		public string NameKey {
			get { return VillageEntityRule != null ? VillageEntityRule.NameLocalizationKey : null; }
		}

		/// <summary>
		/// If we have any level 1+ upgrades or we don't have any upgrades at all, this sound
		/// defines sound to be play for selection.
		/// </summary>
		/// <value>The sound.</value>
		public string SelectionSound {
			get { return VillageEntityRule != null ? VillageEntityRule.SelectionSound : null; }
		}

		/// <summary>
		/// Sound to be played when selecting a construction site (upgrade with level 0).
		/// </summary>
		/// <value>The sound.</value>
		public string ConstructionSiteSound {
			get { return VillageEntityRule != null ? VillageEntityRule.ConstructionSiteSound : null; }
		}

		public VillageEntitySettings Settings {
			get { return settings; }
			protected set { settings = value; }
		}

		public ShopType ShopType {
			get { return VillageEntityRule != null ? VillageEntityRule.ShopType : ShopType.None; }
		}

		public bool IsShop {
			get { return ShopType != ShopType.None; }
		}

		public bool IsLeague {
			get { return VillageEntityRule != null && VillageEntityRule.League; }
		}

		public bool IsCampaignAvailable {
			get {
				return CampaignRule != null;
			}
		}

		public TutorialElement TutorialElement {
			get { return settings.TutorialElement; }
		}

		/// <summary>
		/// A campaign is treated as coming soon based on its first chapter only. A campaign without
		/// a campaign rule is not coming soon; otherwise this assumes at least one chapter.
		/// </summary>
		public bool ComingSoon {
			get {
				// The rule's own flag wins first. After that a campaign decides by its first
				// chapter, and a building decides by its UpgradeRule.
				if (VillageEntityRule != null && VillageEntityRule.ComingSoon) {
					return true;
				}
				if (IsCampaign) {
					CampaignRule campaignRule = CampaignRule;
					if (campaignRule == null) {
						return false;
					}
					CampaignChapterRule chapterRule = campaignRule.Chapters[0];
					return chapterRule != null && chapterRule.ComingSoon;
				}
				if (IsBuilding) { // Is building / Upgrade
					return UpgradeRule.ComingSoon;
				}
				return false;
			}
		}

		public virtual void Create() {
			// The pool is keyed by VillageEntityRule, so this has to run after the rule is set.
			Settings = PoolService.Get(VillageEntityRule, Transform);
			// Pooled settings may still carry the previous owner's click handler; clearing first
			// leaves exactly one OnClick bound.
			Settings.Button.onClick.RemoveAllListeners();
			Settings.Button.onClick.AddListener(OnClick);
		}

		public virtual void Destroy() {
			if (Settings) {
				// Returned under the same rule key it was fetched with. This is skipped when
				// Create never ran.
				PoolService.Put(VillageEntityRule, Settings);
			}
			UnityEngine.Object.Destroy(GameObject);
		}

		protected void AddGraphics(Graphic[] graphics) {
			// Appends without removing duplicates; a graphic added twice is tinted and outlined
			// twice.
			this.graphics.AddRange(graphics);
		}

		protected void ClearGraphics() {
			graphics.Clear();
		}

		public void OnClick() {
			VillageEntityPanel.Instance.ClickEntity(this);

			// The construction-site sound is used only for a building at level 0 whose sound is
			// set. Example: level 0 with a site sound plays it, level 2 plays SelectionSound, and
			// a campaign, whose Upgrade is null, also plays SelectionSound.
			string soundToBePlayed = ConstructionSiteSound;
			if (Upgrade == null || Upgrade.Level > 0 || string.IsNullOrEmpty(soundToBePlayed)) {
				soundToBePlayed = SelectionSound;
			}
			Sound.Instance.Play(soundToBePlayed);
		}

		protected void ColorGraphics(Color color) {
			for (int i = 0; i < graphics.Count; ++i) {
				Graphic graphic = graphics[i];
				if (graphic != null) {
					// Fades to the color over 0.2 seconds, ignoring time scale and including
					// alpha.
					graphic.CrossFadeColor(color, 0.2f, true, true);
				}
			}
		}

		public void Select() {
			for (int i = 0; i < graphics.Count; ++i) {
				Graphic graphic = graphics[i];
				if (graphic != null) {
					// Each call adds a new red Outline; Deselect removes only the first Outline on
					// each graphic, so calls are expected to alternate.
					Outline outline = graphic.gameObject.AddComponent<Outline>();
					outline.effectColor = Color.red;
					outline.effectDistance = new Vector2(6, 6);
				}
			}
		}

		public void Deselect() {
			for (int i = 0; i < graphics.Count; ++i) {
				Graphic graphic = graphics[i];
				if (graphic != null) {
					Destroy(graphic.gameObject.GetComponent<Outline>());
				}
			}
		}

		/// <summary>
		/// Does nothing here; subclasses override it.
		/// </summary>
		public virtual void HarvestEntity() {
		}

	}

	/// <summary>
	/// Concrete subclass of the generic UnityEvent that carries the entity as its argument.
	/// </summary>
	public class VillageEntityEvent : UnityEvent<VillageEntity> { }

}
