/*
 * On an item drop, spawns the prefab at the unit's position with a half-second fade, then removes
 * this object through the pool service.
 */
using UnityEngine;

public class ReplaceItem : PausableCoroutineBehaviour
{
	public GameObject Prefab;

	private void OnDropItem(Unit unit)
	{
		GameObject gameObject = PoolService.Instantiate(Prefab) as GameObject;
		gameObject.transform.position = unit.Position;
		gameObject.AddComponent<FadeInOut>().FadingLength = 0.5f;
		PoolService.Destroy(base.GameObject);
	}
}
