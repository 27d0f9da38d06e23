/*
 * Abstract UI base for showing a skill with a localized title, description text and image;
 * subclasses fill it for an upgrade at a given level, and SetTrigger does nothing unless
 * overridden.
 */
using Brimedor.UI;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI {
    public abstract class BaseEntitySkill : BehaviourExt {
        [SerializeField]
        protected LocalizedText title;
        [SerializeField]
        protected Text desc;
        [SerializeField]
        protected MegaImage image;

        public abstract void UpdateLayout(LevelUpgradeRule upgrade, int level);

        public virtual void SetTrigger(string reveal) {
        }
    }
}
