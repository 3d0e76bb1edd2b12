using System;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Modals;

namespace Jalbelio.Events
{
	public class SlotChannel : GameEvent
	{
		/// <summary>
		/// Places an instance of the prefab (from its pool, or new when pooled is false) into the
		/// slot of that name inside the parent, or anywhere in the scene without one, and calls back
		/// with it.
		/// </summary>
		public class AttachPrefab : SlotChannel
		{
			public string feature;
			public string element;
			public string slotName;
			public Action<GameObject> callback;
			public GameObject parent;
			public bool pooled;

			public AttachPrefab(string feature, string element, string slotName, Action<GameObject> callback = null, GameObject parent = null, bool pooled = true)
			{
				this.feature = feature;
				this.element = element;
				this.slotName = slotName;
				this.callback = callback;
				this.parent = parent;
				this.pooled = pooled;
			}
		}

		/// <summary>
		/// Places the insertable into the slot of that name.
		/// </summary>
		public class AttachGameObject : SlotChannel
		{
			public Insertable insertable;
			public string slotName;

			public AttachGameObject(Insertable insertable, string slotName)
			{
				this.insertable = insertable;
				this.slotName = slotName;
			}
		}

		/// <summary>
		/// The modal on top, or null when none is.
		/// </summary>
		public class CurrentModalChanged : SlotChannel
		{
			public ModalViewModel modalVM;

			public CurrentModalChanged(ModalViewModel modalVM)
			{
				this.modalVM = modalVM;
			}
		}
	}
}
