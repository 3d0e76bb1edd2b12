using UnityEngine;

namespace AlraVex
{
	/// <summary>
	/// How a pile view lays out its card views.
	/// </summary>
	public interface ICardPileViewBehaviour
	{
		void Reset();
		void ArrangeCardViews();
		Vector3 GetNextVisibleCardLocalPosition();
	}
}
