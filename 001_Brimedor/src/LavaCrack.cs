/*
 * Per-instance lava crack material: a random texture row is chosen on wake, and a column is chosen
 * on each hit, 0 for 2 or more hit points and 0.5 for fewer.
 */
using Brimedor;

using UnityEngine;

public class LavaCrack : MonoBehaviour
{
	Material lavaMaterial;
	float yOffset;

	void Awake()
	{
		lavaMaterial = GetComponent<Renderer>().material;
		yOffset = Random.value < 0.5f ? 0.0f : 0.5f;
	}

	void OnDestroy()
	{
		PoolService.Destroy(lavaMaterial);
	}

	void OnTileHitted(int hitPoints)
	{
		float xOffset = 0;

		if (hitPoints >= 2)
			xOffset = 0.0f;

		if (hitPoints <= 1)
			xOffset = 0.5f;

		lavaMaterial.mainTextureOffset = new Vector2(xOffset, yOffset);
	}
}
