using UnityEngine;
using AlraVex;

namespace Jalbelio.CardAnimations
{
	/// <summary>
	/// A card of the 3D animation: quads for its back, its front and its value. It is pooled.
	/// </summary>
	public class Card3D : MonoBehaviour
	{
		public CardSuit suit;
		public CardValue value;
		public GameObject back;
		public GameObject front;
		public GameObject numberValue;

		public void ApplyNumberMesh(Mesh mesh)
		{
			numberValue.GetComponent<MeshFilter>().mesh = mesh;
		}
	}
}
