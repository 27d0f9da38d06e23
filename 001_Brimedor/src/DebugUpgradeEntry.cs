/*
 * Debug row that shows a coming-soon marker only for an upgrade whose rule is flagged ComingSoon;
 * a null upgrade or rule hides it.
 */
using Brimedor;
using UnityEngine;

public class DebugUpgradeEntry : BehaviourExt
{
    [SerializeField]
    private GameObject comingSoon;

    public GameObject ComingSoon
    {
        get { return comingSoon; }
        set { comingSoon = value; }
    }

    public void UpdateUpgrade(Upgrade upgrade)
    {
        ComingSoon.SetActive(upgrade != null && upgrade.Rule != null && upgrade.Rule.ComingSoon);
    }
}
