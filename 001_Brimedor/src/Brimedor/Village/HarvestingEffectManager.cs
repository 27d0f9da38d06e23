/*
 * Runs the village harvest animation for gold, supply and gems. A public Harvest picks the
 * resource settings by currency type. The private Harvest then spawns a burst at the source, plays
 * the spawn sound and launches a pooled HarvestEffect whose particles fly into the UI. Each
 * particle that arrives calls EndEffect(HarvestEffect) back here, which spawns an icon burst, and
 * that burst calls EndEffect(HarvestIconEffect) to return itself to the pool. The entity variant
 * also shows a floating number at the entity and returns it to the pool once its fade time has
 * passed.
 */
using UnityEngine;
using System.Collections;

namespace Brimedor.Village
{
    public class HarvestingEffectManager : Singleton<HarvestingEffectManager>
    {
        [SerializeField]
        Transform uiContent;

        [SerializeField]
        HarvestResource gold;

        [SerializeField]
        HarvestResource gems;

        [SerializeField]
        HarvestResource supply;

        [SerializeField]
        AnimationCurve spawnMultiplier;

        [SerializeField]
        GameObject harvestNumberPrefab;

        [SerializeField]
        float debugAmount;

        /// <summary>
        /// Returns the coroutine that returns the number to the pool. It returns null when the
        /// value is zero or negative, or when the currency type matches none of the three cases.
        /// </summary>
        public Coroutine Harvest(Transform behindContent, Transform infrontContent, VillageEntity villageEntity, CurrencyValue currency)
        {
            if (currency.Value <= 0) { return null; }

            switch (currency.Type)
            {
                case TrollsModel.Rules.Currency.Gold:
                    HarvestGold(behindContent, villageEntity.Transform, currency.Value);
                    return CreateHarvestNumber(villageEntity, currency.Value, gold.Color);

                case TrollsModel.Rules.Currency.Supply:
                    HarvestSupply(behindContent, villageEntity.Transform, currency.Value);
                    return CreateHarvestNumber(villageEntity, currency.Value, supply.Color);

                case TrollsModel.Rules.Currency.Gems:
                    HarvestGems(behindContent, villageEntity.Transform, currency.Value);
                    return CreateHarvestNumber(villageEntity, currency.Value, gems.Color);
            }
            return null;
        }

        /// <summary>
        /// Plays the same flight from a button transform but shows no floating number.
        /// </summary>
        public void Harvest(Transform behind, Transform button, CurrencyValue currency)
        {
            if (currency.Value <= 0) { return; }

            switch (currency.Type)
            {
                case TrollsModel.Rules.Currency.Gold:
                    HarvestGold(behind, button, currency.Value);
                    break;
                case TrollsModel.Rules.Currency.Supply:
                    HarvestSupply(behind, button, currency.Value);
                    break;
                case TrollsModel.Rules.Currency.Gems:
                    HarvestGems(behind, button, currency.Value);
                    break;
            }
        }

        /// <summary>
        /// The number is parented to uiContent at the entity's HarvestNumberPoint, and its colour
        /// comes from the resource settings.
        /// </summary>
        Coroutine CreateHarvestNumber(VillageEntity target, int number, Color color)
        {
            if (number == 0) { return null; }

            GameObject newHarvestNumber = PoolService.Get(harvestNumberPrefab, uiContent, target.HarvestNumberPoint.position,
                  Quaternion.identity, Vector3.one);

            AnimatedDigit animatedDigit = newHarvestNumber.GetComponent<AnimatedDigit>();
            animatedDigit.Color = color;
            animatedDigit.Number = number;
            animatedDigit.Position = target.HarvestNumberPoint.position;

            return StartCoroutine(PutHarvestNumber(newHarvestNumber, animatedDigit.FadeTime));
        }

        /// <summary>
        /// Waits for the digit's fade time before pooling it, so the number finishes fading before
        /// it is reused.
        /// </summary>
        IEnumerator PutHarvestNumber(GameObject harvestNumber, float fadeTime)
        {
            yield return new WaitForSeconds(fadeTime);
            PoolService.Put(harvestNumberPrefab, harvestNumber);
        }

        void HarvestGold(Transform behind, Transform fromLocation, int value)
        {
            Harvest(behind, gold, fromLocation, value);
        }

        void HarvestSupply(Transform behind, Transform fromLocation, int value)
        {
            Harvest(behind, supply, fromLocation, value);
        }

        void HarvestGems(Transform behind, Transform fromLocation, int value)
        {
            Harvest(behind, gems, fromLocation, value);
        }

        void Harvest(Transform behind, HarvestResource resource, Transform fromLocation, int value)
        {
            if (resource == null) {
                Log.ErrorNullRef("Harvest", "HarvestResource for " + behind, this);
                return;
            }

            // Particle count comes from the curve, rounded down: if the curve gives 4.7 for the
            // harvested value, 4 particles fly, and values under 1 give 0.
            int spawnAmount = Mathf.FloorToInt(spawnMultiplier.Evaluate(value));

            // The building burst and the spawn sound are skipped when no particle would fly or
            // when no parent is given.
            if (spawnAmount > 0 && behind != null)
            {
                // fromLocation is converted into the parent's local space before it is handed to
                // PoolService.Get.
                Vector3 localPos = behind.InverseTransformPoint(fromLocation.position);

                PoolAfterSeconds newEffect = PoolService.Get<PoolAfterSeconds>(resource.BuildingEffectPrefab, behind, localPos,
                                                                        Quaternion.identity, Vector3.one);

                newEffect.Prefab = resource.BuildingEffectPrefab;
                resource.PlaySpawnSound();
            }

            // The flying effect is always created, even with a spawn amount of 0, and is
            // positioned in uiContent's local space.
            Vector3 from = uiContent.InverseTransformPoint(fromLocation.position);
            HarvestEffect harvestEffect = PoolService.Get<HarvestEffect>(resource.Prefab, uiContent, from,
                                                                        Quaternion.identity, Vector3.one);

            // Village = true makes the effect call this manager, not MojoEffectManager, when its
            // particles arrive.
            harvestEffect.Village = true;
            harvestEffect.HarvestResource = resource;
            harvestEffect.Initialize(spawnAmount);
        }

        /// <summary>
        /// Called once for each particle that reaches the icon, so several icon bursts can overlap.
        /// </summary>
        public void EndEffect(HarvestEffect harvestEffect)
        {
            HarvestIconEffect effect = PoolService.Get<HarvestIconEffect>(harvestEffect.HarvestResource.IconEffectPrefab, uiContent,
                                                                          harvestEffect.HarvestResource.Icon.position,
                                                                          Quaternion.identity, Vector3.one);

            effect.Village = true;
            // Position is set again in world space after taking the object from the pool.
            effect.Transform.position = harvestEffect.HarvestResource.Icon.position;
            effect.IsActivated = true;
        }
        /// <summary>
        /// Returns the icon burst to the pool under its own Prefab.
        /// </summary>
        public void EndEffect(HarvestIconEffect harvestEffect)
        {
            PoolService.Put(harvestEffect.Prefab, harvestEffect.GameObject);
        }

    }
}
