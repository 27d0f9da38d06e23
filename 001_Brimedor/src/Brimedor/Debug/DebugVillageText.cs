/*
 * Base class for village debug labels bound to one building. Each frame it decides visibility
 * through IsRendering and, when the label is visible, fills it from the subclass's UpdateText.
 * Subclasses supply the text and can add conditions to the VillageBuildingInfo setting by
 * combining them with base.IsRendering.
 */
using Brimedor.Village;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
    public abstract class DebugVillageText : BehaviourExt
    {
        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Text label;

        public GameObject Content
        {
            get { return content; }
            set { content = value; }
        }

        public Text Label
        {
            get { return label; }
            set { label = value; }
        }

        public VillageBuildingEntity VillageBuildingEntity { get; set; }

        [UsedImplicitly]
        public void Update()
        {
            // Until a building with an upgrade is bound, nothing changes, visibility included.
            if (VillageBuildingEntity == null)
                return;
            if (VillageBuildingEntity.Upgrade == null)
                return;
            var isRendering = IsRendering(VillageBuildingEntity);
            if (Content != null)
                Content.SetActive(isRendering);
            if (!isRendering)
                return;

            // Text is built only while the label is visible, so hidden labels cost no formatting.
            Label.text = this.UpdateText(VillageBuildingEntity);
        }

        protected virtual bool IsRendering(VillageBuildingEntity entity)
        {
            return Singleton<DebugSettings>.Instance.VillageBuildingInfo;
        }

        protected abstract string UpdateText(VillageBuildingEntity entity);
    }
}
