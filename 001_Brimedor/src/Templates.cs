/*
 * Builds a playable level description from rule data. GenerateLevel seeds Unity's random generator
 * and starts from a default Template. It layers each named level template, then the level's own
 * override, onto that template, and turns the result into a GeneratedLevel with enemy spawns,
 * pre-placed units and objectives. The private Template object is the state shared by all steps:
 * ApplyLevelTemplateRule fills its rule references, ComputeBudget interpolates per-block budgets
 * from a chosen power curve, and CreateEnemyLists spends those budgets on enemies and gives each a
 * time and lane. The random draws in this file use UnityEngine.Random after it is seeded, so
 * reordering steps changes what each draw yields for a given seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Brimedor;
using TrollsModel.Rules;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Scene singleton that turns LevelRule data into GeneratedLevel objects; GenerateLevel is its only
/// public entry point.
/// </summary>
[UsedImplicitly]
public class Templates : Singleton<Templates> {
    void Start() {
        // Registers for rule-change notifications; Shutdown removes the same handler, so the two
        // must stay paired.
        Rules.AddRulesChangedListener(OnRulesChanged, true);
    }

    protected override void Shutdown() {
        Rules.DeregisterRulesChangedListener(OnRulesChanged);
    }

    /// <summary>
    /// Overlays one level template rule onto the template being built. A field is replaced only
    /// when the rule sets it: a non-empty name, a non-null list, or a positive size. When a named
    /// rule cannot be found, an error is logged and the earlier value is kept, so later templates
    /// and the override can still fill it.
    /// </summary>
    private void ApplyLevelTemplateRule(Template template, LevelRule levelRule, LevelTemplateRule levelTemplateRule)
    {
        // A non-null list replaces the current names even if it is empty; PickRandomPowerCurves
        // then falls back to the default curve.
        var powerCurveNames = levelTemplateRule.PowerCurves;
        if (powerCurveNames != null) {
            template.PowerCurveNames = powerCurveNames;
        }

        if (levelTemplateRule.SpecialEnemyWeights != null && levelTemplateRule.SpecialEnemyWeights.Count > 0)
        {
            // Picks the entry with the highest power level not above the template's; see
            // FindByPowerLevel for how the first entry acts as a fallback.
            var enemyWeights = FindByPowerLevel(levelTemplateRule.SpecialEnemyWeights, template.PowerLevel);
            if (enemyWeights == null) {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "SpecialEnemyWeight not found in template " + template.Name
                                                                     + " for power level " + template.PowerLevel);
            } else {
                template.SpecialEnemyWeight = enemyWeights;
            }
        }

        // An explicit tile map name takes precedence; weighted selection only runs when no name is
        // given.
        if (!string.IsNullOrEmpty(levelTemplateRule.TileMap)) {
            var tileMapRule = Rules.TileMaps.TryGetValue(levelTemplateRule.TileMap);
            if (tileMapRule != null) {
                template.TileMap = tileMapRule;
            } else {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "TileMap '" + levelTemplateRule.TileMap + "' in template " + template.Name
                                                                     + " not found when generating level " + levelRule.Name + ".");
            }
        } else if (levelTemplateRule.TileMapWeights != null && levelTemplateRule.TileMapWeights.Count > 0) {
            TileMapRule tileMapRule = this.SelectTileMap(template, levelTemplateRule);
            if (tileMapRule != null) {
                template.TileMap = tileMapRule;
            } else {
                Log.Error("CreateLevel", ErrorCode.TileMapRuleMissing, "selecting tileMap based on weights failed in " + template.Name
                                                                     + " not found when generating level " + levelRule.Name + ".");
            }
        }

        if (!string.IsNullOrEmpty(levelTemplateRule.Lane)) {
            var laneRule = Rules.Lanes.TryGetValue(levelTemplateRule.Lane);
            if (laneRule != null) {
                template.Lane = laneRule;
            } else {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Lane '" + levelTemplateRule.Lane + "' in template " + template.Name
                                                                     + " not found when generating level " + levelRule.Name + ".");
            }
        }

        if (!string.IsNullOrEmpty(levelTemplateRule.Resource)) {
            var resourceRule = Rules.Resources.TryGetValue(levelTemplateRule.Resource);
            if (resourceRule != null) {
                template.Resource = resourceRule;
            } else {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Resource '" + levelTemplateRule.Resource + "' in template " + template.Name
                                                                     + " not found when generating level " + levelRule.Name + ".");
            }
        }

        if (levelTemplateRule.Objectives != null) {
            template.ObjectiveNames = levelTemplateRule.Objectives;
        }

        // Zero or negative sizes mean "not set", so the previous width and height survive.
        if (levelTemplateRule.Width > 0) {
            template.Width = levelTemplateRule.Width;
        }

        if (levelTemplateRule.Height > 0) {
            template.Height = levelTemplateRule.Height;
        }

        if (!string.IsNullOrEmpty(levelTemplateRule.Army))
        {
            var armyRule = Rules.Army.TryGetValue(levelTemplateRule.Army);
            if (armyRule != null)
            {
                template.Army = armyRule;
            }
            else
            {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Army '" + levelTemplateRule.Army + "' in template " + template.Name
                                                                     + " not found when generating level " + levelRule.Name + ".");
            }
        }

        if (!string.IsNullOrEmpty(levelTemplateRule.AmbienceSound)) {
            template.AmbienceSound = levelTemplateRule.AmbienceSound;
        }

        if (levelTemplateRule.MusicPlaylist != null) {
            template.MusicPlaylist = levelTemplateRule.MusicPlaylist;
        }

        if (!string.IsNullOrEmpty(levelTemplateRule.Background)) {
            var background = Rules.LevelBackgrounds.TryGetValue(levelTemplateRule.Background);
            if (background != null) {
                template.Background = background;
            } else {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Background '" + levelTemplateRule.Background + "' in template " + template.Name
                    + " not found when generating level " + levelRule.Name + ".");
            }
        }
    }

    /// <summary>
    /// Chooses a tile map in two stages: first the weight table for the template's power level,
    /// then a weighted random map from that table. Returns null after logging when either stage
    /// fails.
    /// </summary>
    private TileMapRule SelectTileMap(Template template, LevelTemplateRule levelTemplateRule)
    {
        // select our tileMapWeightRule
        TileMapWeightRule tileMapWeightRule = null;
        List<TileMapWeightRule> tileMapWeightRules = levelTemplateRule.TileMapWeights;
        // The scan stops at the first entry above the template's power level and keeps the one
        // before it, so the list is expected in ascending power order. With levels 1, 5, 10 and
        // power 7, the entry for 5 is used.
        for (int i = 0; i < tileMapWeightRules.Count; i++)
        {
            if (tileMapWeightRules[i].PowerLevel > template.PowerLevel)
            {
                break;
            }
            tileMapWeightRule = tileMapWeightRules[i];
        }

        if (tileMapWeightRule == null)
        {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "we could not find a tilemap rule with powerlevel " + template.PowerLevel);
        }

        // find correct tilemap rule and
        string tileMapName = string.Empty;
        if (tileMapWeightRule != null)
        {
            Dictionary<string, int> weightRules = tileMapWeightRule.TileMapWeightRules;
            if (weightRules.Count > 0)
            {
                // Only positive weights count toward the total. With A=3, B=0, C=1 the sum is 4: a
                // draw of 0 to 2 picks A and 3 picks C.
                int sum = weightRules.Where(pair => pair.Value > 0).Sum(pair => pair.Value);
                // The integer overload excludes its upper bound, so the draw lies in 0..sum-1 and
                // the running-sum test always lands on a positive entry when sum is above zero.
                int random = Random.Range(0, sum);
                int runningSum = 0;

                foreach (var pair in weightRules)
                {
                    if (pair.Value == 0) continue;
                    runningSum += pair.Value;
                    if (runningSum > random)
                    {
                        tileMapName = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                // This branch runs only when Count is 0, so there is no entry and tileMapName becomes null.
                tileMapName = weightRules.FirstOrDefault().Key;
            }
        }

        // An empty or unmatched name finds nothing here, which is reported below and leaves the
        // template's existing tile map in place.
        TileMapRule tileMapRule = Rules.TileMaps.FindFirstOrDefault((pair) => {
            return pair.Key == tileMapName;
        });

        if (tileMapRule == null)
        {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Failed to find rule for tile map " + tileMapName);
        }

        return tileMapRule;
    }

    /// <summary>
    /// Produces a complete level from a LevelRule. A seed of 0 means "pick one", and any other
    /// value makes the result repeatable for the same rules. The steps run in a fixed order: build
    /// the template, apply the templates, pick a power curve, compute budgets, create enemies, then
    /// units and objectives.
    /// </summary>
    public GeneratedLevel GenerateLevel(LevelRule levelRule, int seed = 0)
    {
        if (seed == 0) {
            seed = Random.Range(0, int.MaxValue);
        }
        // Seeding here, before any other draw, is what ties every later random choice to the seed.
        Random.seed = seed;

        Template template = CreateDefaultTemplate(levelRule);

        bool anyTemplateRuleApplied = false;
        // Templates are applied in list order, so a later template overwrites fields set by an
        // earlier one.
        for (int i = 0; i < levelRule.Templates.Count; ++i)
        {
            string templateName = levelRule.Templates[i];
            LevelTemplateRule rule = Rules.LevelTemplates.TryGetValue(templateName);
            if (rule == null) {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Template '" + templateName
                                                                     + "' not found when generating level " + levelRule.Name);
                continue;
            }

            anyTemplateRuleApplied = true;
            ApplyLevelTemplateRule(template, levelRule, rule);
        }

        if (!anyTemplateRuleApplied)
        {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "No default level template rules were applied. Is there atleast an override?");
        }

        // The level's own override is applied last so its values win over every named template.
        if (levelRule.TemplateOverride != null) {
            ApplyLevelTemplateRule(template, levelRule, levelRule.TemplateOverride);
        }

        // do the power curve thing
        var powerCurve = PickRandomPowerCurves(levelRule, template);
        // These lookups use the level's power level. The template's value is copied from it in
        // CreateDefaultTemplate and no template rule changes it, so both are equal.
        template.SpecialEnemy = FindByPowerLevel(powerCurve.SpecialEnemyCounts, levelRule.PowerLevel);
        template.NormalEnemyWeight = FindByPowerLevel(powerCurve.NormalEnemyWeights, levelRule.PowerLevel);
        template.EnemyPowerLevelRule = FindByPowerLevel(powerCurve.EnemiesForPowerLevels, levelRule.PowerLevel);
        ComputeBudget(template.PowerLevel, powerCurve, template);
        List<float> milestones;
        float totalDuration;
        var enemyLists = CreateEnemyLists(template, powerCurve, out milestones, out totalDuration);
        var units = CreatePreSpawnedUnits(template);
        var objectives = FindObjectives(template.ObjectiveNames);
        return new GeneratedLevel(levelRule, template.Background, enemyLists, milestones,
                                  units, objectives, template.Lane, template.Army, levelRule.Type)
        {
            MojoAtStart = template.Resource.MojoAtLevelStart + Singleton<BuildingService>.Instance.MojoAtLevelStart,   // Add the starting mojo for the hometown
            MojoPerSecond = template.Resource.MojoPerSecond,
            MojoDisabled = template.Resource.MojoDisabled,
            PowerLevel = template.PowerLevel,
            EnemyLevel = template.EnemyPowerLevelRule.EnemyPowerLevel,
            BossLevel = template.EnemyPowerLevelRule.BossPowerLevel,
            Width = template.Width,
            Height = template.Height,
            Ground = template.Ground,
            TotalDuration = totalDuration,
            AmbienceSound = template.AmbienceSound,
            MusicPlaylist = template.MusicPlaylist,
        };
    }

    /// <summary>
    /// Resolves objective names in order, logging and skipping names with no rule, so the result
    /// can be shorter than the input.
    /// </summary>
    private List<ObjectiveRule> FindObjectives(IEnumerable<string> objectiveNames)
    {
        List<ObjectiveRule> objectives = new List<ObjectiveRule>();
        foreach (string name in objectiveNames)
        {
            ObjectiveRule objective = Rules.Objectives.TryGetValue(name);
            if (objective != null)
            {
                objectives.Add(objective);
            }
            else
            {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "objective '" + name + "' not found when generating level.");
            }
        }
        return objectives;
    }

    /// <summary>
    /// Picks one curve name uniformly at random from the template's list. An empty list, or a name
    /// with no rule, yields the default curve, the latter after an error is logged.
    /// </summary>
    private static PowerCurveRule PickRandomPowerCurves(LevelRule levelRule, Template template)
    {
        List<string> powerCurveNames = null;
        if (template.PowerCurveNames != null && template.PowerCurveNames.Count > 0)
        {
            powerCurveNames = template.PowerCurveNames;
        }
        else
        {
            return Rules.PowerCurves.Default;
        }
        int index = UnityEngine.Random.Range(0, powerCurveNames.Count);
        var levelCurveName = powerCurveNames[index];
        var powerCurves = Rules.PowerCurves.TryGetValue(levelCurveName);

        if (powerCurves == null) {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "PowerCurve '" + levelCurveName + "' not found when generating level " + levelRule.Name + ".");
            return Rules.PowerCurves.Default;
        }

        return powerCurves;
    }

    /// <summary>
    /// Returns up to count integer-step positions inside the inclusive rectangle (X0,Y0)-(X1,Y1).
    /// count is Count plus a random extra of 0..RandomCount-1. Example: X 0..2 and Y 0..1 give 6
    /// cells, and with Count=2 and RandomCount=3 between 2 and 4 cells are kept.
    /// </summary>
    private static List<Vector2> RandomGrids(UnitSetupRule unitSetup)
    {
        Vector2 p0 = new Vector2(unitSetup.X0, unitSetup.Y0);
        Vector2 p1 = new Vector2(unitSetup.X1, unitSetup.Y1);
        int count = (unitSetup.RandomCount == 0) ? unitSetup.Count : (Random.Range(0, unitSetup.RandomCount) + unitSetup.Count);

        List<Vector2> grid = new List<Vector2>();
        for (float y = p0.y; y <= p1.y; y++) {
            for (float x = p0.x; x <= p1.x; x++) {
                grid.Add(new Vector2(x, y));
            }
        }

        // Asking for more cells than exist returns every cell in row order, without shuffling.
        if (count > grid.Count) {
            return grid;
        }

        grid.Shuffle();
        // After shuffling, the leading surplus is removed, leaving exactly count random cells.
        grid.RemoveRange(0, grid.Count - count);
        return grid;
    }

    /// <summary>
    /// Expands the tile map's unit setups into individual placements. Returns an empty list when
    /// the template has no tile map or the map lists no units.
    /// </summary>
    private List<UnitGridSetup> CreatePreSpawnedUnits(Template template)
    {
        List<UnitGridSetup> preSpawnedUnits = new List<UnitGridSetup>();

        if (template.TileMap == null)
        {
            Log.ErrorNullRef("CreateLevel", "template.TileMap. Checking it any tilemaps exists in Rules= "
                + (Rules.TileMaps != null ? Rules.TileMaps.Count.ToString() : "null"), this);
            return preSpawnedUnits;
        }

        List<UnitSetupRule> preSpawnedUnitRules = template.TileMap.Units;
        if (preSpawnedUnitRules == null) {
            return preSpawnedUnits;
        }

        for (int i = 0; i < preSpawnedUnitRules.Count; i++) {
            UnitSetupRule rule = preSpawnedUnitRules[i];

            // Positions are drawn before the unit lookup, so a setup with an unknown unit still
            // consumes random draws and the seeded sequence stays the same.
            List<Vector2> randomGrids = RandomGrids(rule);

            var unitRule = UnitService.GetRule(rule.Unit);
            if (unitRule == null) {
                continue;
            }

            for (int j = 0; j < randomGrids.Count; j++) {
                Vector2 grid = randomGrids[j];
                // Units not aligned to the grid get a vertical jitter of up to half a cell either
                // way.
                float offsetY = !rule.AlignToGrid ? Random.Range(-0.5f, 0.5f) : 0f;
                // With UseVikingLevel the unit scales with the level's power level; otherwise it
                // uses the fixed level from the setup.
                int level = rule.UseVikingLevel ? template.PowerLevel : rule.Level;
                preSpawnedUnits.Add(new UnitGridSetup(unitRule, level, grid.x, grid.y, offsetY, rule.HealthPercent));
            }
        }

        return preSpawnedUnits;
    }

    /// <summary>
    /// Picks a spawn row inside the overlap of the level's lane range and the unit's allowed rows,
    /// weighted by laneWeight, and never picks the previous lane in the weighted draw. The overlap
    /// always lies within the level's rows, which are exactly the keys CreateEnemyLists puts into
    /// laneWeight. If the weights sum to zero, a uniform pick is made over the overlap, and that
    /// pick can repeat lastLane.
    /// </summary>
    private static int RandomLane(Dictionary<int, int> laneWeight, int lastLane,
        int laneMinRow, int laneMaxRow, int minRow, int maxRow)
    {
        int minLane = Mathf.Max(laneMinRow, minRow);
        int maxLane = Mathf.Min(laneMaxRow, maxRow);

        int totalWeight = 0;
        for (int i = minLane; i <= maxLane; ++i) {
            if (i == lastLane) {
                continue;
            }

            totalWeight += laneWeight[i];
        }

        if (totalWeight == 0) {
            return UnityEngine.Random.Range(minLane, maxLane + 1);
        }

        // Same running-sum draw as the tile map choice. With weights 100 and 300 for rows 1 and 2,
        // draws 0..99 give row 1 and 100..399 give row 2.
        int random = UnityEngine.Random.Range(0, totalWeight);
        int sum = 0;
        for (int i = minLane; i <= maxLane; ++i) {
            if (i == lastLane) {
                continue;
            }

            sum += laneWeight[i];
            if (sum > random) {
                return i;
            }
        }

        return UnityEngine.Random.Range(minLane, maxLane + 1);
    }

    /// <summary>
    /// Moves enemies from enemyUnits into enemySpawnList while the budget allows. Each pass takes
    /// the first affordable unit in list order, so list order decides priority. Units not bought
    /// stay in the list for the next block. On the last block affordability is ignored, so every
    /// remaining unit is spawned and the budget may go negative.
    /// </summary>
    private void GetEnemiesForLevel(Template template, int stageEnemyLevel, ref int budget,
        ref List<UnitRule> enemyUnits, ref List<SpawnTime> enemySpawnList, bool lastBlock)
    {
        while (enemyUnits.Count > 0) {
            UnitRule enemyRule = null;
            int i = 0;
            int level = 0;
            int cost = 0;
            for (; i < enemyUnits.Count; ++i) {
                enemyRule = enemyUnits[i];

                // The stage level is clamped to the levels the unit defines, and the cost is read
                // from that level. This can differ from GetEnemyCost, which always reads level 1.
                level = Mathf.Clamp(stageEnemyLevel, 1, enemyRule.Levels.Count);
                cost = enemyRule.Levels[level - 1].Enemy.Cost;

                if (lastBlock || (cost <= budget)) {
                    break;
                }

                enemyRule = null;
            }

            // No affordable unit is left, so the rest wait for budget carried into a later block.
            if (enemyRule == null) {
                break;
            }

            SpawnTime spawnTime = new SpawnTime(enemyRule, level);
            enemySpawnList.Add(spawnTime);

            budget = budget - cost;
            enemyUnits.RemoveAt(i);
        }
    }

    /// <summary>
    /// Lays out all enemy spawns across the power curve's time blocks. Durations, Waves, Breaks and
    /// both budget lists are indexed together, so each needs at least Durations.Count entries.
    /// Budgets accumulate across blocks, so money left unspent in one block carries into the next.
    /// </summary>
    private List<SpawnTime> CreateEnemyLists(Template template, PowerCurveRule powerCurve,
        out List<float> milestones, out float totalDuration)
    {
        // milestones 
        milestones = new List<float>();
        Dictionary<int, int> laneWeight = new Dictionary<int, int>();
        for (int i = template.Lane.MinRow; i <= template.Lane.MaxRow; ++i) {
            // Every row starts at weight 100; the updates below shift weight away from busy rows.
            laneWeight.Add(i, 100);
        }

        int totalSpecialEnemyBudget = template.Budgets[BudgetType.Special].TotalBudget;
        int totalNormalEnemyBudget = template.Budgets[BudgetType.Normal].TotalBudget;

        // Build possible enemies lists
        List<UnitRule> normalPossibleEnemies = CreateNormalEnemyList(
            template, template.NormalEnemyWeight, totalNormalEnemyBudget);

        List<UnitRule> specialPossibleEnemies = CreateSpecialEnemyList(
            template, template.SpecialEnemyWeight, totalSpecialEnemyBudget, template.SpecialEnemy.Count);

        totalDuration = 0;
        List<SpawnTime> enemySpawnList = new List<SpawnTime>();

        int stageEnemyLevel = template.EnemyPowerLevelRule.EnemyPowerLevel;

        int normalBudget = 0;
        int specialBudget = 0;
        for (int i = 0; i < template.Durations.Count; i++) {
            // A milestone records the start time of each block flagged as a wave.
            if (template.Waves[i]) {
                milestones.Add(totalDuration);
            }

            bool lastBlock = i == (template.Durations.Count - 1);

            int duration = template.Durations[i];
            List<SpawnTime> spawnList = new List<SpawnTime>();

            int prevNormalBudget = template.Budgets[BudgetType.Normal].Budgets[i];
            normalBudget += prevNormalBudget;
            int prevSpecialBudget = template.Budgets[BudgetType.Special].Budgets[i];
            specialBudget += prevSpecialBudget;
            // A block with no new budget of a kind buys nothing of that kind, even if carried-over
            // budget remains.
            if (prevNormalBudget != 0) {
                this.GetEnemiesForLevel(template, stageEnemyLevel, ref normalBudget,
                    ref normalPossibleEnemies, ref spawnList, lastBlock);
            }

            if (prevSpecialBudget != 0) {
                this.GetEnemiesForLevel(template, stageEnemyLevel, ref specialBudget,
                    ref specialPossibleEnemies, ref spawnList, lastBlock);
            }

            int prevLane = -1;
            if (spawnList.Count > 0) {
                spawnList.Shuffle();

                // Spawns are spaced evenly across the block at slot centres, then jittered by up
                // to a quarter slot. Example: a 20-second block starting at 0 with 4 spawns has
                // delta 5, centres at 2.5, 7.5, 12.5 and 17.5, and each time moves by at most
                // 1.25.
                float delta = (float)duration / spawnList.Count;
                for (int j = 0; j < spawnList.Count; ++j) {
                    SpawnTime spawn = spawnList[j];

                    float time = totalDuration + (j + 0.5f) * delta;
                    spawn.Time = time + delta * (Random.value - 0.5f) * 0.5f;
                    EnemyUnitLevelRule unitRule = spawn.EnemyRule.Levels[spawn.Level - 1].Enemy;
                    spawn.Lane = RandomLane(laneWeight, prevLane,
                        template.Lane.MinRow, template.Lane.MaxRow,
                        unitRule.MinLane, unitRule.MaxLane);

                    // The chosen row's weight drops to four fifths using integer division, and
                    // every other row gains the unit's cost, so later spawns drift to rows that
                    // have seen less. Example: 100 becomes 80 on the chosen row, and the others
                    // gain the cost.
                    for (int row = template.Lane.MinRow; row <= template.Lane.MaxRow; ++row) {
                        if (row != spawn.Lane) {
                            laneWeight[row] += unitRule.Cost;
                        } else {
                            laneWeight[row] = 4 * laneWeight[row] / 5;
                        }
                    }

                    prevLane = spawn.Lane;
                }
                enemySpawnList.AddRange(spawnList);
            }

            totalDuration += duration;
            // The break after a block pushes the next block's start, and the break is also counted
            // in the total duration.
            totalDuration += template.Breaks[i];
        }
        return enemySpawnList;
    }

    private static int SpawnTimeComparison(SpawnTime left, SpawnTime right)
    {
        return Mathf.RoundToInt(Mathf.Sign(left.Time - right.Time));
    }

    /// <summary>
    /// Builds the pool of normal enemies by splitting the total normal budget across units by
    /// weight and converting each share into a count. totalWeight includes every weight, but only
    /// units with a positive weight, a known rule and a positive cost are added. Example: budget
    /// 1000 with weights A=3 and B=1, A costing 50 and B costing 80: A's share is 750, giving 15;
    /// B's share is 250, giving round(3.125)=3.
    /// </summary>
    private static List<UnitRule> CreateNormalEnemyList(Template template, EnemyWeightRule enemyWeightRule, int budget)
    {
        List<UnitRule> normalPossibleEnemies = new List<UnitRule>();
        if (enemyWeightRule == null || enemyWeightRule.EnemyWeights == null) {
            return normalPossibleEnemies;
        }

        if (enemyWeightRule.EnemyWeights.Count == 0) {
            return normalPossibleEnemies;
        }

        int totalWeight = 0;
        foreach (var pair in enemyWeightRule.EnemyWeights) {
            totalWeight += pair.Value;
        }

        foreach (var pair in enemyWeightRule.EnemyWeights) {
            string unitName = pair.Key;
            int weight = pair.Value;
            if (weight <= 0) {
                continue;
            }

            UnitRule unitRule = Rules.Units.FindFirstOrDefault((kvPair) => {
                return kvPair.Key == unitName;
            });
            if (unitRule == null) {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Failed to find rule for enemy " + unitName);
                continue;
            }

            int enemyCost = GetEnemyCost(unitRule);
            if (enemyCost <= 0) {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, template.Name + ": invalid cost for " + unitName);
                continue;
            }

            int normalUnitBudget = (budget * weight) / totalWeight;
            int count = Mathf.RoundToInt((float)normalUnitBudget / enemyCost);
            // Every included unit appears at least once, even when its share would round to zero.
            if (count == 0) {
                count = 1;
            }

            normalPossibleEnemies.AddRange(Enumerable.Repeat(unitRule, count));
        }
        // Shuffling mixes the unit types; GetEnemiesForLevel buys in list order.
        normalPossibleEnemies.Shuffle();
        return normalPossibleEnemies;
    }

    /// <summary>
    /// Builds the special enemy pool: selects at most maxEnemyTypes names by weight, resolves them
    /// to rules (skipping unknown names) and spends the budget on them.
    /// </summary>
    private static List<UnitRule> CreateSpecialEnemyList(Template template, EnemyWeightRule enemyWeightRule,
        int budget, int maxEnemyTypes)
    {
        if (enemyWeightRule == null || enemyWeightRule.EnemyWeights == null) {
            return new List<UnitRule>();
        }

        if (enemyWeightRule.EnemyWeights.Count == 0) {
            return new List<UnitRule>();
        }

        List<string> enemyNames = SelectEnemies(enemyWeightRule, maxEnemyTypes);

        List<UnitRule> enemyRules = new List<UnitRule>();
        for (int i = 0; i < enemyNames.Count; i++) {
            int index = i;
            UnitRule rule = Rules.Units.FindFirstOrDefault((pair) => {
                return pair.Key == enemyNames[index];
            });

            if (rule == null) {
                Log.Error("CreateLevel", ErrorCode.CreateLevelError, "Failed to find rule for enemy " + enemyNames[index]);
                continue;
            }

            enemyRules.Add(rule);
        }

        return PurchaseSpecialEnemies(enemyRules, budget);
    }

    /// <summary>
    /// Purchases from enemyRules until out of money. This function assumes no maximum purchase amount but
    /// could add that number to the enemy weight rules, fairly easily.
    /// </summary>
    private static List<UnitRule> PurchaseSpecialEnemies(List<UnitRule> enemyRules, int budget)
    {
        List<UnitRule> result = new List<UnitRule>();

        for (int i = 0; i < enemyRules.Count; i++) {
            // The first pass buys each valid unit once regardless of budget, which can push the
            // budget below zero and skip the random phase.
            int unitCost = GetEnemyCost(enemyRules[i]);
            if (unitCost > 0) {
                result.Add(enemyRules[i]);
                budget -= unitCost;
            }
        }

        // After one guaranteed copy of each valid unit, random extra copies are bought. A unit
        // that is too expensive for what remains is dropped from the candidates, so the loop ends
        // once nothing is affordable or the budget is used up. Example: budget 10 with A=4 and B=3
        // leaves 3 after the first pass, so A is dropped and one more B is bought. This loop
        // removes entries from the caller's list.
        while (enemyRules.Count > 0 && budget > 0)
        {
            int index = UnityEngine.Random.Range(0, enemyRules.Count);
            UnitRule rule = enemyRules[index];
            int unitCost = GetEnemyCost(rule);

            // purchase
            if (unitCost <= 0 || unitCost > budget) {
                enemyRules.RemoveAt(index); // Too expensive, can't purchase
            } else {
                result.Add(rule);
                budget -= unitCost;
            }
        }

        PrintPurchasedEnemies(result);
        return result;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    private static void PrintPurchasedEnemies(List<UnitRule> result)
    {
        StringBuilder purchasedEnemies = new StringBuilder();
        purchasedEnemies.Append("Purchased enemies: ");
        for (int i = 0; i < result.Count; i++) {
            purchasedEnemies.Append(result[i].Name);
            purchasedEnemies.Append(", ");
        }
    }

    /// <summary>
    /// Returns the level-1 enemy cost, or 0 after logging when levels, the enemy data or the cost
    /// is missing. Callers treat 0 or less as "do not use".
    /// </summary>
    private static int GetEnemyCost(UnitRule rule)
    {
        int enemyCost = 0;

        if (rule.Levels == null || rule.Levels.Count == 0) {
            Log.ErrorNullRef("CreateLevel", " Levels[] in unit rule " + rule.Name);
        } else if (rule.Levels[0].Enemy == null) {
            Log.ErrorNullRef("CreateLevel", " Levels[].Enemy in unit rule " + rule.Name);
        } else if (rule.Levels[0].Enemy.Cost == 0) {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, " Levels[].Enemy.Cost in unit rule " + rule.Name + " is 0");
        } else {
            enemyCost = rule.Levels[0].Enemy.Cost;
        }

        return enemyCost;
    }

    /// <summary>
    /// Chooses special enemy names. If the positive-weight names fit within maxEnemyTypes, all of
    /// them are returned. Otherwise maxEnemyTypes weighted draws are made with replacement, so a
    /// name can appear more than once and fewer distinct types may be chosen.
    /// </summary>
    private static List<string> SelectEnemies(EnemyWeightRule enemyWeightRule, int maxEnemyTypes)
    {
        Dictionary<string, int> enemyWeights =
                enemyWeightRule.EnemyWeights.Where(ewPair => ewPair.Value > 0)
                .ToDictionary(ewPair => ewPair.Key, ewPair => ewPair.Value);

        if (enemyWeights.Count <= maxEnemyTypes) {
            return enemyWeights.Keys.ToList();
        }

        var selectedEnemyNames = new List<string>();
        int totalWeight = 0;
        // This goes over the positive weights only, each with a random bonus of 0..RandomWeight-1
        // added.
        foreach (var pair in enemyWeights.ToList()) {
            int curWeight = pair.Value + Random.Range(0, enemyWeightRule.RandomWeight);
            enemyWeights[pair.Key] = curWeight;
            totalWeight += curWeight;
        }

        for (int i = 0; i < maxEnemyTypes; i++) {
            int random = Random.Range(0, totalWeight);

            int sum = 0;
            foreach (var pair in enemyWeights) {
                sum += pair.Value;
                if (random < sum) {
                    selectedEnemyNames.Add(pair.Key);
                    break;
                }
            }
        }

        return selectedEnemyNames;
    }

    /// <summary>
    /// Baseline template that applied rules override piece by piece. Every reference starts at its
    /// rule table's default, so a level with no matching templates still has values to work with.
    /// </summary>
    private Template CreateDefaultTemplate(LevelRule levelRule)
    {
        ArmyRule army = Rules.Army.Default;
        int powerLevel = levelRule.PowerLevel;

        return new Template()
        {
            Name = levelRule.Name,
            PowerLevel = powerLevel,
            Resource = Rules.Resources.Default,
            TileMap = Rules.TileMaps.Default,
            Lane = Rules.Lanes.Default,
            PowerCurveNames = new List<string>() { "Default" },
            ObjectiveNames = new List<string> { "Default" },
            Width = 9,
            Height = 5,
            Army = army,
            Ground = "Forest",
            Background = Rules.LevelBackgrounds.Default,
            MusicPlaylist = new string[]
            {
                    "Stage Ambience", "Stage Music",
            }
        };
    }

    /// <summary>
    /// Mutable working state for one GenerateLevel call, filled in stages: defaults, applied
    /// template rules, power-curve lookups, then the lists and budgets from ComputeBudget.
    /// </summary>
    private class Template
    {
        public Template()
        {
            // Starts empty; ComputeBudget adds the Normal and Special entries that
            // CreateEnemyLists indexes directly.
            Budgets = new Dictionary<BudgetType, Budget>();
        }

        public string Name { get; set; }
        public EnemyDistributionRule SpecialEnemy { get; set; }
        public EnemyWeightRule NormalEnemyWeight { get; set; }
        public EnemyWeightRule SpecialEnemyWeight { get; set; }
        public EnemyPowerLevelRule EnemyPowerLevelRule { get; set; }
        public TileMapRule TileMap { get; set; }
        /// <summary>
        /// Durations, Breaks and Waves are per-block lists taken from the power curve and read by
        /// the same index in CreateEnemyLists.
        /// </summary>
        public List<int> Durations { get; set; }
        public List<int> Breaks { get; set; }
        public List<bool> Waves { get; set; }
        public Dictionary<BudgetType, Budget> Budgets { get; private set; }
        public LaneRule Lane { get; set; }
        public int PowerLevel { get; set; }
        public ResourceRule Resource { get; set; }
        public List<string> PowerCurveNames { get; set; }
        public List<string> ObjectiveNames { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ArmyRule Army { get; set; }
        public string Ground { get; set; }
        public string AmbienceSound { get; set; }
        public string[] MusicPlaylist { get; set; }
        public LevelBackgroundRule Background { get; set; }
    }

    /// <summary>
    /// Per-block spending amounts for one budget type, aligned with the template's Durations.
    /// </summary>
    private class Budget
    {
        public Budget(BudgetType type)
        {
            this.Type = type;
        }
        public BudgetType Type { get; private set; }
        public List<int> Budgets { get; set; }

        /// <summary>
        /// Sum over all blocks, or 0 when no list was set; CreateNormalEnemyList and
        /// CreateSpecialEnemyList size their pools from it.
        /// </summary>
        public int TotalBudget
        {
            get
            {
                if (this.Budgets == null) {
                    return 0;
                }

                int budget = 0;
                for (int i = 0; i < this.Budgets.Count; ++i) {
                    budget += this.Budgets[i];
                }

                return budget;
            }
        }
    }

    /// <summary>
    /// Interpolates per-block normal and special budgets between the two power-curve entries around
    /// powerLevel, and copies the curve's block timing onto the template. Example: entries at
    /// levels 10 and 20 with budgets 100 and 200 give factor 0.5 at level 15, so the budget is 150.
    /// </summary>
    private static void ComputeBudget(int powerLevel, PowerCurveRule powerCurve, Template template)
    {
        if (powerCurve == null)
        {
            Log.ErrorNullRef("CreateLevel", "powerCurve");
            return;
        }

        // First find the two tables we will interpolate between
        PowerLevelBudgetRule lowPowerCurve;
        PowerLevelBudgetRule highPowerCurve;
        Templates.FindClosestPowerCurveEntries(powerLevel, powerCurve, out lowPowerCurve, out highPowerCurve);


        List<int> normalBudgets = new List<int>();
        List<int> specialBudgets = new List<int>();

        if (lowPowerCurve != null && highPowerCurve != null)
        {
            // Equal levels, meaning an exact match or a clamped end of the table, give factor 0
            // and use the low entry as it is.
            float factor = (highPowerCurve.PowerLevel != lowPowerCurve.PowerLevel)
                                  ? (((float)powerLevel - lowPowerCurve.PowerLevel) / (highPowerCurve.PowerLevel - lowPowerCurve.PowerLevel))
                                  : 0f;

            // The loop runs over the low entry's block count and indexes the high entry at the
            // same positions, so both entries need matching block counts.
            for (int i = 0; i < lowPowerCurve.Budgets[BudgetType.Normal].Count; ++i)
            {
                int step = Mathf.RoundToInt((lowPowerCurve.Budgets[BudgetType.Normal][i] * (1 - factor)) + highPowerCurve.Budgets[BudgetType.Normal][i] * factor);
                normalBudgets.Add(step);
            }

            for (int i = 0; i < lowPowerCurve.Budgets[BudgetType.Special].Count; ++i)
            {
                int step = Mathf.RoundToInt((lowPowerCurve.Budgets[BudgetType.Special][i] * (1 - factor)) + highPowerCurve.Budgets[BudgetType.Special][i] * factor);
                specialBudgets.Add(step);
            }
        }
        else
        {
            // With no entry found, both budget lists stay empty while the timing lists are still
            // set.
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "PowerCurve for power level " + powerLevel + " not found.");
        }


        template.Waves = powerCurve.Waves;
        template.Breaks = powerCurve.Breaks;
        template.Durations = powerCurve.Durations;
        template.Budgets[BudgetType.Normal] = new Budget(BudgetType.Normal) { Budgets = normalBudgets, };
        template.Budgets[BudgetType.Special] = new Budget(BudgetType.Special) { Budgets = specialBudgets, };
    }

    /// <summary>
    /// Finds the entry with the highest level at or below powerLevel (low) and the one with the
    /// lowest level at or above it (high). An exact match is both. Outside the table's range the
    /// single side found is used for both, which clamps the result. Example: levels 5, 10 and 20
    /// give 10 and 20 for power 12, 20 and 20 for power 25, and 5 and 5 for power 3.
    /// </summary>
    private static void FindClosestPowerCurveEntries(int powerLevel, PowerCurveRule powerCurves, out PowerLevelBudgetRule lowPowerCurve, out PowerLevelBudgetRule highPowerCurve)
        {
        int lowPowerCurveLevel     = -1;
        int highPowerCurveLevel = Int32.MaxValue;

        lowPowerCurve  = null;
        highPowerCurve = null;
        if (powerCurves.PowerLevelBudgets == null)
        {
            Log.ErrorNullRef("CreateLevel", "powerCurves.PowerLevelBudgets");
            return;
        }

        foreach (PowerLevelBudgetRule budgetList in powerCurves.PowerLevelBudgets)
        {
            if (budgetList.PowerLevel > lowPowerCurveLevel && budgetList.PowerLevel <= powerLevel)
            {
                lowPowerCurveLevel = budgetList.PowerLevel;
                lowPowerCurve      = budgetList;
            }
            if (budgetList.PowerLevel < highPowerCurveLevel && budgetList.PowerLevel >= powerLevel)
            {
                highPowerCurveLevel = budgetList.PowerLevel;
                highPowerCurve      = budgetList;
            }
        }

        if (lowPowerCurve == null && highPowerCurve != null)
        {
            lowPowerCurve = highPowerCurve;
        }

        if (lowPowerCurve != null && highPowerCurve == null)
        {
            highPowerCurve = lowPowerCurve;
        }

        if (lowPowerCurve == null)
        {
            Log.Error("CreateLevel", ErrorCode.CreateLevelError, "No power curves found");
        }
    }

    private void OnRulesChanged()
    {
    }

    /// <summary>
    /// Returns the entry with the highest PowerLevel not above powerLevel, starting from the first
    /// entry. If the first entry is above powerLevel, no lower entry can replace it, so it is
    /// returned as is. Example: levels 1, 5 and 10 with power 7 give 5. Null or empty input logs an
    /// error and returns null.
    /// </summary>
    private static T FindByPowerLevel<T>(IList<T> rules, int powerLevel)
        where T : class, IPowerLevelFilter
    {
        if (rules == null || rules.Count == 0) {
            Log.ErrorNullRef("CreateLevel", "rules");
            return null;
        }

        var best = rules[0];
        for (int i = 1; i < rules.Count; ++i) {
            var curRule = rules[i];

            if (curRule.PowerLevel > best.PowerLevel && curRule.PowerLevel <= powerLevel) {
                best = curRule;
            }
        }
        return best ?? null;
    }
}
