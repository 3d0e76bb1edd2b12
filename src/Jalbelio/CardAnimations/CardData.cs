using System;
using UnityEngine;
using AlraVex;

namespace Jalbelio.CardAnimations
{
	/// <summary>
	/// Where one card goes in a 3D layout: its local position, rotation (Euler angles) and scale.
	/// </summary>
	[Serializable]
	public class CardData
	{
		public CardSuit suit;
		public CardValue value;
		public Vector3 position;
		public Vector3 rotation;
		public Vector3 scale = Vector3.one;

		public Vector3 GetPosition()
		{
			return position;
		}

		public Vector3 GetRotation()
		{
			return rotation;
		}

		public Vector3 GetScale()
		{
			return scale;
		}
	}
}
