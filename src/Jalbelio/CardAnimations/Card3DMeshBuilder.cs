using System.Collections.Generic;
using UnityEngine;
using AlraVex;

namespace Jalbelio.CardAnimations
{
	/// <summary>
	/// Builds the quads of the 3D cards over one texture atlas: a back cover, a front per card (a
	/// row per suit, a column per value) and a value label per value. Each mesh is named and given
	/// as (width, height, u, v of its atlas cell).
	/// </summary>
	public class Card3DMeshBuilder : MonoBehaviour
	{
		private const float CELL_U = 1f / 14f;
		private const float CELL_V = 1f / 5f;

		public Vector2 cardSize = new Vector2(2.5f, 3.5f);
		public Vector2 numberSize = new Vector2(0.5f, 0.5f);
		public Vector3 cardNumberRelativeSize = new Vector3(1f, 1f, 1f);

		private Dictionary<string, Vector4> data;

		public Dictionary<string, Vector4> meshData
		{
			get
			{
				if (data == null)
				{
					data = new Dictionary<string, Vector4>();
					data["backcover"] = new Vector4(cardSize.x, cardSize.y, 13 * CELL_U, 0);
					foreach (CardSuit suit in System.Enum.GetValues(typeof(CardSuit)))
					{
						foreach (CardValue value in System.Enum.GetValues(typeof(CardValue)))
						{
							data[GetMeshNameForCard(suit, value)] = new Vector4(cardSize.x, cardSize.y, (int)value * CELL_U, (int)suit * CELL_V);
						}
					}
					foreach (CardValue value in System.Enum.GetValues(typeof(CardValue)))
					{
						data[CardDebug.CardValueText[value]] = new Vector4(numberSize.x, numberSize.y, (int)value * CELL_U, 4 * CELL_V);
					}
				}
				return data;
			}
		}

		public string GetMeshNameForCard(CardSuit suit, CardValue value)
		{
			return CardDebug.CardValueText[value] + CardDebug.CardSuitVerbose[suit];
		}

		/// <summary>
		/// A quad of the size centred on its origin, showing the atlas cell whose corner is (u, v).
		/// </summary>
		public Mesh GenerateQuadMesh(string meshName, Vector2 size, float u, float v)
		{
			Mesh mesh = new Mesh();
			mesh.name = meshName;
			float x = size.x / 2, y = size.y / 2;
			mesh.vertices = new Vector3[] { new Vector3(-x, -y), new Vector3(x, -y), new Vector3(-x, y), new Vector3(x, y) };
			mesh.uv = new Vector2[] { new Vector2(u, v), new Vector2(u + CELL_U, v), new Vector2(u, v + CELL_V), new Vector2(u + CELL_U, v + CELL_V) };
			mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
			mesh.bounds = new Bounds(Vector3.zero, new Vector3(size.x, size.y));
			return mesh;
		}
	}
}
