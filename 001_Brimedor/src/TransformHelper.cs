using UnityEngine;

/// <summary>
/// Transform helpers, callable as extensions or statically.
/// </summary>
public static class TransformHelper
{
	/// <summary>
	/// Sets the world X and Y, keeping Z.
	/// </summary>
	public static void SetXY(this Transform transform, Vector2 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	/// <summary>
	/// Sets the world Z, keeping X and Y.
	/// </summary>
	public static void SetZ(this Transform transform, float z)
	{
		Vector3 position = transform.position;
		position.z = z;
		transform.position = position;
	}

	public static void DestroyChildren(this Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	public static GameObject InstantiateChild(this Transform parent, GameObject prefab)
	{
		return Object.Instantiate(prefab, parent, false);
	}

	public static T InstantiateChild<T>(this Transform parent, GameObject prefab) where T : Component
	{
		return InstantiateChild(parent, prefab).GetComponent<T>();
	}

	/// <summary>
	/// Depth-first search of all descendants by name; null when there is none.
	/// </summary>
	public static Transform FindAnyChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			Transform found = child.name == name ? child : FindAnyChild(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The T on the descendant with this name, or null.
	/// </summary>
	public static T FindComponent<T>(this Transform parent, string name) where T : Component
	{
		Transform child = FindAnyChild(parent, name);
		return child != null ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// A new UI object under parent at the given anchored position.
	/// </summary>
	public static GameObject CreateUIChild(this Transform parent, string name, Vector2 anchoredPosition)
	{
		var child = new GameObject(name, typeof(RectTransform));
		var rectTransform = (RectTransform)child.transform;
		rectTransform.SetParent(parent, false);
		rectTransform.anchoredPosition = anchoredPosition;
		return child;
	}
}
