using UnityEngine;

public static class GameObjectHelper
{
	/// <summary>
	/// Puts the object at its parent's origin with no rotation; the scale is reset too unless
	/// resetScale is false.
	/// </summary>
	public static void ResetLocalPositionScaleRotation(GameObject go, bool resetScale = true)
	{
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		if (resetScale) go.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Moves the object under the parent where it is, keeping its local scale.
	/// </summary>
	public static void SetParentKeepScale(GameObject go, GameObject parent)
	{
		Vector3 scale = go.transform.localScale;
		go.transform.SetParent(parent.transform, true);
		go.transform.localScale = scale;
	}

	public static void ClearChildren(Transform parent, bool immediate)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			if (immediate) Object.DestroyImmediate(parent.GetChild(i).gameObject);
			else Object.Destroy(parent.GetChild(i).gameObject);
		}
	}
}
