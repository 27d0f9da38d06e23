/*
 * Keeps one material per texture path, each made with a shared shader that is loaded once from
 * Resources and then reused. ClearAll unloads each cached texture and destroys the materials.
 */
using System.Collections.Generic;
using TrollsModel.Rules;
using UnityEngine;

public static class MaterialCache {
	public const string Dir = "Textures/";
	private static Shader shader;
	private static Dictionary<string, Material> cache = new Dictionary<string, Material>();

	public static Shader Shader {
		get {
			if (shader == null) {
				shader = Resources.Load<Shader>("Shaders/Character");
			}
			return shader;
		}
	}

	public static void ClearAll() {
		var enumerator = cache.GetEnumerator();
		Material mat = null;
		while (enumerator.MoveNext()) {
			mat = enumerator.Current.Value;
			Resources.UnloadAsset(mat.mainTexture);
			PoolService.Destroy(mat);
		}
		cache.Clear();
	}

	public static Material GetMaterial(string texName, Object requester) {
		Material mat = null;

		// A missing texture logs a warning and returns null without caching, so a later call tries
		// the load again.
		if (!cache.TryGetValue(texName, out mat)) {
			var texture = Resources.Load<Texture2D>(texName);
			if (texture == null)
			{
				Log.WarnNullRef("Textures", texture + " with textName=" + texName, requester);
				return null;
			}

			mat = new Material(Shader) { mainTexture = texture };
			cache.Add(texName, mat);
		}

		return mat;
	}

	public static string GetUnitMaterialPath(UnitRule unitRule)
	{
		// For example, a Prefab of "X" and texture "Body" lead to the path "Units/X/Body".
		return "Units/" + unitRule.Prefab + "/";
	}

	public static Material GetMaterial(UnitRule unitRule, string textureName) {
		return GetMaterial(GetUnitMaterialPath(unitRule) + textureName, null);
	}
}
