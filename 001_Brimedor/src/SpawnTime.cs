/*
 * Holds one scheduled enemy spawn. The unit rule and level are fixed at construction, while the
 * spawn time and lane are set afterward.
 */
using Brimedor;
using TrollsModel.Rules;

public class SpawnTime
{
    public SpawnTime(UnitRule enemyRule, int level)
    {
        EnemyRule = enemyRule;
        Level = level;
    }

    public float Time { get; set; }

    public int Lane { get; set; }

    public int Level { get; set; }

    public UnitRule EnemyRule { get; private set; }
}
