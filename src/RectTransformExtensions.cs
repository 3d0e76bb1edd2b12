using UnityEngine;

public static class RectTransformExtensions
{
	/// <summary>
	/// The width of the rect in its own space, from its bottom-left to its top-right corner.
	/// </summary>
	public static float GetWidthFromLocalCorners(this RectTransform self)
	{
		Vector3[] corners = new Vector3[4];
		self.GetLocalCorners(corners);
		return corners[2].x - corners[0].x;
	}
}
