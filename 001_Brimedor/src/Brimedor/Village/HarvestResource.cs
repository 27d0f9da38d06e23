/*
 * Serializable set of inspector settings for one harvestable currency. It holds the prefabs for
 * the building burst, the flying particles and the icon burst, the icon Transform the particles
 * fly to, a spawn sound and the colour used for the harvest number. HarvestingEffectManager reads
 * these settings when it starts each stage of a harvest, and HarvestEffect uses Icon as its moving
 * target and Prefab as its pool key.
 */
using System;
using UnityEngine;

namespace Brimedor.Village
{
    [Serializable]
    public class HarvestResource
    {
        [SerializeField]
        GameObject iconEffectPrefab;

        [SerializeField]
        GameObject prefab;

        [SerializeField]
        Transform icon;

        /// <summary>
        /// Sound key passed to Sound.Play by PlaySpawnSound.
        /// </summary>
        [Audio, SerializeField]
        string spawnSound;

        [SerializeField]
        GameObject buildingEffectPrefab;

        [SerializeField]
        Color color;

        public GameObject IconEffectPrefab {
            get {
                return iconEffectPrefab;
            }
            set {
                iconEffectPrefab = value;
            }
        }

        public GameObject Prefab {
            get {
                return prefab;
            }
            set {
                prefab = value;
            }
        }

        public Transform Icon {
            get {
                return icon;
            }
            set {
                icon = value;
            }
        }

        public string SpawnSound {
            get {
                return spawnSound;
            }
            set {
                spawnSound = value;
            }
        }

        /// <summary>
        /// Spawned at the harvested location under the "behind" parent; HarvestingEffectManager
        /// only spawns it when at least one particle will fly.
        /// </summary>
        public GameObject BuildingEffectPrefab {
            get {
                return buildingEffectPrefab;
            }
            set {
                buildingEffectPrefab = value;
            }
        }

        public Color Color {
            get {
                return color;
            }
            set {
                color = value;
            }
        }

        public void PlaySpawnSound()
        {
            Singleton<Sound>.Instance.Play(SpawnSound);
        }
    }
}
