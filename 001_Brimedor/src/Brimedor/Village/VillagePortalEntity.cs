/*
 * After base creation a portal gets a gizmo only when it has a campaign name and a resolved
 * campaign rule. A missing name is logged as an error and a missing rule as a warning. Destroy
 * removes its GameObject after the base cleanup.
 */
using UnityEngine;
using TrollsModel.Rules;
using Brimedor.Campaign;

namespace Brimedor.Village {
	public class VillagePortalEntity : VillageEntity {
		public override void Create () {
			base.Create ();
			if (string.IsNullOrEmpty (CampaignName)) {
				Log.ErrorNullRef("Village", "CampaignName " + this, this);
				return;
			}

			if (CampaignRule == null) {
				Log.WarnNullRef ("Village", "CampaignRule (" + CampaignName + ")", this);
				return;
			}
			VillageGizmoManager.Instance.CampaignStarted(this);
		}

		public override void Destroy () {
			base.Destroy ();
			Destroy (GameObject);
		}
	}
}
