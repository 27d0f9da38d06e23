/*
 * When OnDone is called, adds Amount as a delta to the apparent value of the stage's Mojo.
 */
using TrollsModel;
using UnityEngine;

public class FoodPickup : MonoBehaviour {

    public int Amount { get; set; }

    public void OnDone() {
        PausableSingleton<Stage>.Instance.Mojo.UpdateApparentValueDelta(Amount, false);
    }
}
