using UnityEngine;

namespace Jalbelio.Base
{
	/// <summary>
	/// An object that can be placed into a slot.
	/// </summary>
	public class Insertable : MonoBehaviour
	{
	}
}
