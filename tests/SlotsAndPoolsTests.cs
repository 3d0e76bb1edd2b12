/*
 * Covers the SlotChannel events that put prefab instances or components into named slot
 * transforms, and the PoolManager that keeps released objects inactive under a "Pools" object for
 * reuse. After a pooled instance is released, the next pooled attach or spawn returns that same
 * object. An attach whose last argument is false makes a new instance. Releasing an object the
 * pool never made destroys it.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHResources;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;

public class SlotsAndPoolsTests : GameTest
{
	[Fact]
	public void AttachPrefabPlacesAnInstanceIntoTheNamedSlotOfItsParent()
	{
		Manager.Instance.Setup();
		var parent = new GameObject("Parent");
		new GameObject("slot_extras").transform.SetParent(parent.transform);
		// A second slot with the same name sits outside the parent, so the parent-scoped lookup
		// can be told apart.
		var elsewhere = new GameObject("slot_extras");
		GameObject attached = null;

		EventBus.Instance.Publish(new SlotChannel.AttachPrefab("MainMenuExtras", "ExtrasBtn", "slot_extras", go => attached = go, parent));
		// The instance lands in the slot under the given parent, not in the same-named one
		// elsewhere.
		Assert.Same(parent.transform.Find("slot_extras"), attached.transform.parent);
		Assert.True(attached.activeInHierarchy);

		PoolManager.ReleaseObject(attached);
		GameObject fresh = null;
		EventBus.Instance.Publish(new SlotChannel.AttachPrefab("MainMenuExtras", "ExtrasBtn", "slot_extras", go => fresh = go, parent, false));
		Assert.NotSame(attached, fresh);
		EventBus.Instance.Publish(new SlotChannel.AttachPrefab("MainMenuExtras", "ExtrasBtn", "slot_extras", go => fresh = go, parent));
		Assert.Same(attached, fresh);

		var insertable = new GameObject("Timer").AddComponent<Insertable>();
		EventBus.Instance.Publish(new SlotChannel.AttachGameObject(insertable, "slot_extras"));
		// AttachGameObject is given no parent, so either same-named slot is accepted.
		Assert.Contains(insertable.transform.parent, new[] { elsewhere.transform, parent.transform.Find("slot_extras") });
	}

	[Fact]
	public void PoolsWarmUpAndSpawnReleasedObjectsAgain()
	{
		GameObject prefab = ResourceLoader.LoadPrefab("MainMenuExtras", "FacebookLogin");
		// Warming creates three inactive instances under the Pools object.
		PoolManager.WarmPool(prefab, 3);
		Transform pools = GameObject.Find("Pools").transform;
		Assert.Equal(3, pools.childCount);
		Assert.False(pools.GetChild(0).gameObject.activeSelf);

		GameObject first = PoolManager.SpawnObject(prefab);
		Assert.True(first.activeSelf);
		// A spawn takes the object out of the pool: it is active and unparented, and the pool is
		// down to 2.
		Assert.Null(first.transform.parent);
		Assert.Equal(2, pools.childCount);
		PoolManager.ReleaseObject(first);
		Assert.Same(first, PoolManager.SpawnObject(prefab));

		var stranger = new GameObject("Stranger");
		PoolManager.ReleaseObject(stranger);
		Run(0.1f);
		// Unity's overloaded == reports the destroyed object as null after the frame has run.
		Assert.True(stranger == null);
		// A missing prefab raises UnityException instead of returning null.
		Assert.Throws<UnityException>(() => ResourceLoader.LoadPrefab("MainMenuExtras", "Missing"));
	}
}
