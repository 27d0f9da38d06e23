/*
 * When OnDone is called, adds Amount as a delta to the apparent value of the player's Gold.
 */
using TrollsModel;
using UnityEngine;

public class GoldPickup : MonoBehaviour {

    public int Amount { get; set; }

    public void OnDone() {
		Singleton<GameProgress>.Instance.Gold.UpdateApparentValueDelta( Amount, false );
    }
}
