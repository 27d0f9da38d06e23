/*
 * Gives a boulder its own boulder and grass material instances, sets the grass texture offset to a
 * season frame, and destroys both materials along with the object.
 */
using Brimedor;
using UnityEngine;

public class Boulder : MonoBehaviour
{
	public Renderer BoulderRenderer;
	public Vector2[] StateFrames;
	public Renderer GrassRenderer;
	public Vector2[] SeasonFrames;
	public GameObject BoulderBreakPiecePrefab;
	public GameObject BoulderBreakPrefab;
	Material boulderMaterial;
	Material grassMaterial;
	[Audio, SerializeField] string deathSound;

	void Awake()
	{
		// Renderer.material makes a per-object copy, which OnDestroy then frees.
		boulderMaterial = BoulderRenderer.material;
		grassMaterial = GrassRenderer.material;

		int season = 0;
		season = Mathf.Clamp(season, 0, SeasonFrames.Length - 1);
		grassMaterial.mainTextureOffset = SeasonFrames[season];
	}

	void OnDestroy()
	{
		PoolService.Destroy(boulderMaterial);
		PoolService.Destroy(grassMaterial);
	}

	void OnTileHitted(int hitPoints)
	{
	}
}
