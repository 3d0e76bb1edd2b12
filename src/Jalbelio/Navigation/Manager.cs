using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHResources;
using Jalbelio.Modals;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Keeps the stack of open screens. Opening a screen asks its registered node whether it shows;
	/// a meta screen runs the screens of its flow one after the other, each going on when the one
	/// before has finished (its modal detached, or it was closed or skipped).
	/// </summary>
	public class Manager : MHModel
	{
		public enum ScreenType { Screen, Modal, Popup }

		private class Entry
		{
			public MHScreen screen;
			public object args;
			public Node node;
			public List<MHScreen> flow;
			public ModalViewModel modal;
		}

		private static Manager instance;
		public static Manager Instance
		{
			get
			{
				if (instance == null) instance = new Manager();
				return instance;
			}
		}

		private Dictionary<string, Node> nodes = new Dictionary<string, Node>();
		private List<Entry> stack = new List<Entry>();
		private IScreenFlow screenFlow;
		private MHScreen rootScreen;
		private GameObject layersRoot;

		public NodeTransitionsViewModel transitions { get; private set; }

		/// <summary>
		/// Starts on an empty stack, listens to the navigation and slot events and lets the flow
		/// (the game's MHScreenFlow when none is given) register its nodes.
		/// </summary>
		public void Setup(IScreenFlow flow = null)
		{
			IEventBus bus = EventBus.Instance;
			bus.RemoveAllListeners(this);
			nodes.Clear();
			stack.Clear();
			rootScreen = null;
			transitions = new NodeTransitionsViewModel();

			bus.AddListener<RegisterNode>(this, e => nodes[e.name] = e.node);
			bus.AddListener<NavigationChannel.Open>(this, e => Open(e.screen, e.args));
			bus.AddListener<NavigationChannel.Close>(this, e => Close(e.screen));
			bus.AddListener<NavigationChannel.Continue>(this, e => Continue(e.screen));
			bus.AddListener<NavigationChannel.ResetStack>(this, e => ResetStack());
			bus.AddListener<SlotChannel.AttachPrefab>(this, AtAttachPrefab);
			bus.AddListener<SlotChannel.AttachGameObject>(this, AtAttachGameObject);
			bus.Publish(new StickyChannel.ProviderRequestAsync<NodeTransitionsViewModel>(transitions));

			screenFlow = flow ?? new AlraVex.MHScreenFlow();
			if (screenFlow != null) screenFlow.Setup(this, bus);
		}

		private void Open(MHScreen screen, object args)
		{
			if (screen is RootScreen) rootScreen = screen;
			Push(screen, args);
		}

		private void Push(MHScreen screen, object args)
		{
			Entry entry = new Entry { screen = screen, args = args };
			stack.Add(entry);
			string name = screen.GetType().Name;

			Node node;
			if (!nodes.TryGetValue(name, out node))
			{
				Logger.Warn("Navigation: no node registered for " + name);
				Finish(entry);
				return;
			}
			if (node != null)
			{
				if (!node.IsValid(args))
				{
					Log("Navigation", "skip " + name);
					Finish(entry);
					return;
				}
				LoadResources(node);
				Log("Navigation", "attach " + name);
				entry.node = node;
				node.screen = screen;
				node.Attach(screen, args);
			}

			if (screen.isMeta)
			{
				MHScreen[] screens = null;
				if (screenFlow != null) screenFlow.GetScreens().TryGetValue(name, out screens);
				entry.flow = new List<MHScreen>(screens ?? new MHScreen[0]);
				ShowNext(entry);
			}
			else if (node == null)
			{
				Finish(entry);
			}
		}

		private void LoadResources(Node node)
		{
			NodeResources resources = node.GetResourcePaths();
			if (resources == null) return;
			foreach (ResourceOptions option in resources.resources)
			{
				GameObject prefab = ResourceLoader.LoadPrefab(option.slugs);
				if (option.type == ResourceType.Pooled) PoolManager.WarmPool(prefab, option.count);
			}
		}

		private void ShowNext(Entry entry)
		{
			if (entry.flow.Count == 0)
			{
				Finish(entry);
				return;
			}
			MHScreen next = entry.flow[0];
			entry.flow.RemoveAt(0);
			Push(next, entry.args);
		}

		/// <summary>
		/// Takes the entry off the stack and detaches its node; when it was on top, the screen below
		/// goes on: a flow shows its next screen, a shown screen resumes.
		/// </summary>
		private void Finish(Entry entry)
		{
			bool wasTop = stack.LastOrDefault() == entry;
			stack.Remove(entry);
			if (entry.node != null) entry.node.Deattach(entry.screen, entry.args);
			if (!wasTop || stack.Count == 0) return;

			Entry top = stack[stack.Count - 1];
			EventBus.Instance.Publish(new SlotChannel.CurrentModalChanged(CurrentModal()));
			if (top.flow != null) ShowNext(top);
			else if (top.node != null) top.node.Resume(top.args);
		}

		private ModalViewModel CurrentModal()
		{
			Entry withModal = stack.LastOrDefault(e => e.modal != null);
			return withModal == null ? null : withModal.modal;
		}

		private Entry Find(MHScreen screen)
		{
			return stack.LastOrDefault(e => e.screen == screen) ?? stack.LastOrDefault(e => e.screen.GetType() == screen.GetType());
		}

		private void Close(MHScreen screen)
		{
			Entry entry = Find(screen);
			if (entry == null)
			{
				Logger.Warn("Navigation: cannot close " + screen.GetType().Name + ", it is not open");
				return;
			}
			if (entry.modal != null) entry.modal.Finish();
			else Finish(entry);
		}

		private void Continue(MHScreen screen)
		{
			Entry flow = stack.LastOrDefault(e => e.flow != null);
			if (flow != null) flow.flow.Insert(0, screen);
		}

		private void ResetStack()
		{
			Entry[] entries = stack.ToArray();
			stack.Clear();
			for (int i = entries.Length - 1; i >= 0; i--)
			{
				if (entries[i].modal != null) DestroyModal(entries[i]);
				if (entries[i].node != null) entries[i].node.Deattach(entries[i].screen, entries[i].args);
			}
			EventBus.Instance.Publish(new SlotChannel.CurrentModalChanged(null));
			if (rootScreen != null) Push(rootScreen, null);
		}

		/// <summary>
		/// Puts the prefab's instance into a modal in the layer of the screen's type and starts the
		/// modal's lifecycle; when the modal has detached, the screen is finished.
		/// </summary>
		public void AttachModal(Node node, MHScreen screen, GameObject prefab, Action<GameObject> setup)
		{
			Entry entry = Find(screen);
			GameObject frame = UnityEngine.Object.Instantiate(ResourceLoader.LoadPrefab("Modals", "Modal"), Layer(screen.screenType), false);
			frame.name = "Modal " + screen.GetType().Name;
			ModalViewModel modal = frame.GetComponent<ModalViewModel>();
			GameObject content = UnityEngine.Object.Instantiate(prefab, modal.myContentGO.transform, false);
			setup(content);
			entry.modal = modal;
			modal.Open(content, node.ignoreEnterTransition, node.ignoreExitTransition, transitions, () => {
				DestroyModal(entry);
				if (stack.Contains(entry)) Finish(entry);
			});
		}

		private void DestroyModal(Entry entry)
		{
			GameObject frame = entry.modal.gameObject;
			entry.modal = null;
			if (entry.node != null && entry.node.destroyModalImmediatelyAtDetach) UnityEngine.Object.DestroyImmediate(frame);
			else UnityEngine.Object.Destroy(frame);
		}

		private Transform Layer(ScreenType type)
		{
			if (layersRoot == null)
			{
				layersRoot = new GameObject("Navigation");
				foreach (ScreenType layer in Enum.GetValues(typeof(ScreenType)))
				{
					new GameObject(layer.ToString()).transform.SetParent(layersRoot.transform, false);
				}
			}
			return layersRoot.transform.Find(type.ToString());
		}

		private void AtAttachPrefab(SlotChannel.AttachPrefab e)
		{
			Transform slot = FindSlot(e.slotName, e.parent);
			if (slot == null)
			{
				Logger.Error("Slot " + e.slotName + " not found for " + e.element);
				return;
			}
			GameObject prefab = ResourceLoader.LoadPrefab(e.feature, e.element);
			GameObject go = e.pooled ? PoolManager.SpawnObject(prefab) : UnityEngine.Object.Instantiate(prefab);
			go.transform.SetParent(slot, false);
			GameObjectHelper.ResetLocalPositionScaleRotation(go);
			go.SetActive(true);
			if (e.callback != null) e.callback(go);
		}

		private void AtAttachGameObject(SlotChannel.AttachGameObject e)
		{
			Transform slot = FindSlot(e.slotName, null);
			if (slot == null)
			{
				Logger.Error("Slot " + e.slotName + " not found for " + e.insertable.name);
				return;
			}
			e.insertable.transform.SetParent(slot, false);
			GameObjectHelper.ResetLocalPositionScaleRotation(e.insertable.gameObject);
		}

		/// <summary>
		/// A slot is the object of that name inside the parent, or anywhere in the scene without one.
		/// </summary>
		private static Transform FindSlot(string slotName, GameObject parent)
		{
			Transform[] candidates = parent != null ? parent.GetComponentsInChildren<Transform>(true) : UnityEngine.Object.FindObjectsOfType<Transform>();
			return candidates.FirstOrDefault(t => t.name == slotName);
		}
	}
}
