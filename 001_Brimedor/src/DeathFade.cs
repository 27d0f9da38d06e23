/*
 * A regular death adds a fade component delayed by FadeDelay; any other death passes the object
 * straight to PoolService.Destroy.
 */
using UnityEngine;

public class DeathFade : MonoBehaviour {

    public float FadeDelay;

    public DeathFade()
    {
    }

    public void OnDie(DeathArgs args) {
        if (args.Death == TrollsModel.Rules.Death.Regular) {
            var fade = gameObject.AddComponent<FadeInOut>();
            fade.Delay = FadeDelay;
        } else
        {
            PoolService.Destroy(gameObject);
        }
    }
}
