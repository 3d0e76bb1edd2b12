/*
 * Builds navigation flows in TestFlow, hands them to Manager.Instance.Setup, opens and closes
 * screens by publishing NavigationChannel events, and then checks which modal GameObjects exist
 * under the Navigation object. OpenModal and Content find an open modal by name and reach into its
 * content. OpenListenerModal writes a resource file for a modal carrying a RecordingListener, so
 * the modal lifecycle events can be heard in the order they arrive. Run calls between steps let
 * modals open and close before the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Framework.FTUE;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;
using static AlraVex.MHNavigationChannel;

public class NavigationTests : GameTest
{
	/// <summary>
	/// A flow for the tests; the game's own flow is MHScreenFlow.
	/// </summary>
	public class TestFlow : IScreenFlow
	{
		/// <summary>
		/// Keyed by meta screen name; each entry lists the screens that meta screen opens, as
		/// SetupMenuFlow fills it, and GetScreens returns this map as is.
		/// </summary>
		public Dictionary<string, MHScreen[]> screens = new Dictionary<string, MHScreen[]>();
		public Dictionary<string, Node> nodes = new Dictionary<string, Node>();

		public void Setup(Manager nav, IEventBus bus)
		{
			// Each node, null included, is registered on the bus under its screen name when the
			// manager sets up the flow; the nav argument is not used.
			foreach (var node in nodes) bus.Publish(new RegisterNode(node.Key, node.Value));
		}

		public Dictionary<string, MHScreen[]> GetScreens() { return screens; }
	}

	/// <summary>
	/// Records the modal lifecycle events it hears.
	/// </summary>
	public class RecordingListener : MonoBehaviour, IModalEventListener
	{
		/// <summary>
		/// One tag per event in arrival order; the lifecycle test compares the whole list.
		/// </summary>
		public List<string> heard = new List<string>();
		public ModalViewModel modal;
		/// <summary>
		/// Attach is the only event here that carries the modal, which is kept so the test can
		/// drive it.
		/// </summary>
		public void AtModalAttach(ModalChannel.AtModalAttach e) { heard.Add("attach"); modal = e.modalViewModel; }
		public void AtModalShow(ModalChannel.AtModalShow e) { heard.Add("show"); }
		public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e) { heard.Add("in"); }
		public void AtModalEnter(ModalChannel.AtModalEnter e) { heard.Add("enter"); }
		public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e) { heard.Add("overlay"); }
		/// <summary>
		/// A close from the back button is tagged apart from a plain close by the event's
		/// fromBackButton flag.
		/// </summary>
		public void AtModalClickClose(ModalChannel.AtModalTouchClose e) { heard.Add("close" + (e.fromBackButton ? " back" : "")); }
		public void AtModalHide(ModalChannel.AtModalHide e) { heard.Add("hide"); }
		public void AtModalExit(ModalChannel.AtModalExit e) { heard.Add("exit"); }
		public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e) { heard.Add("out"); }
		public void AtModalDetach(ModalChannel.AtModalDetach e) { heard.Add("detach"); }
	}

	public class ListenerNode : Node
	{
		public override bool IsValid(object args) { return true; }
		/// <summary>
		/// OpenListenerModal writes this Listener resource under Resources/Tests, the folder
		/// matching the feature slug below.
		/// </summary>
		public override void Attach(MHScreen screen, object args) { AttachModalWithCallback(GetResourceSlug("Listener"), screen); }
		public override void Deattach(MHScreen screen, object args) { }
		public override string GetFeatureSlug() { return "Tests"; }
	}

	public static GameObject OpenModal(string name)
	{
		// When several modals share the name, Last takes the one found last; Last throws if none
		// matches.
		return GameObject.Find("Navigation").GetComponentsInChildren<ModalViewModel>().Last(m => m.name == "Modal " + name).gameObject;
	}

	public static T Content<T>(string screenName) where T : Component
	{
		// Searches the modal's content object, not the modal frame, for the first component of
		// type T.
		return OpenModal(screenName).GetComponent<ModalViewModel>().myContentGO.GetComponentInChildren<T>();
	}

	public static RecordingListener OpenListenerModal()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests", "Listener.json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The JSON gives the modal a ModalInsertable and a RecordingListener; the '+' is the
		// reflection name of a nested type, since RecordingListener sits inside NavigationTests.
		File.WriteAllText(path, "{\"name\": \"Listener\", \"components\": [{\"type\": \"Jalbelio.Modals.ModalInsertable\"}, {\"type\": \"NavigationTests+RecordingListener\"}]}");
		var flow = new TestFlow();
		// ListenerNode is registered under QuestsScreen, so opening a QuestsScreen attaches the
		// Listener modal.
		flow.nodes["QuestsScreen"] = new ListenerNode();
		Manager.Instance.Setup(flow);
		EventBus.Instance.Publish(new NavigationChannel.Open(new QuestsScreen(Manager.ScreenType.Modal)));
		return Content<RecordingListener>("QuestsScreen");
	}

	private TestFlow SetupMenuFlow()
	{
		var flow = new TestFlow();
		// MainMenuMetaScreen opens these three in this order; the debug modal goes to the Popup
		// layer.
		flow.screens["MainMenuMetaScreen"] = new MHScreen[] { new DebugModalScreen(Manager.ScreenType.Popup), new MainMenuScreen(), new MenuBarScreen() };
		flow.nodes["ApplicationRoot"] = new MenuNavNode();
		// The meta screen has no node of its own and shows nothing itself.
		flow.nodes["MainMenuMetaScreen"] = null;
		flow.nodes["DebugModalScreen"] = new DebugModalNode();
		flow.nodes["MainMenuScreen"] = new MainMenuNode();
		flow.nodes["MenuBarScreen"] = new MenuNavNode();
		Manager.Instance.Setup(flow);
		return flow;
	}

	[Fact]
	public void AFlowShowsItsValidNodesInOrderAsEachModalFinishes()
	{
		new FtueStorageDefaultMobile();
		SetupMenuFlow();
		EventBus.Instance.Publish(new NavigationChannel.Open(new MainMenuMetaScreen()));

		// The debug node keeps the open screen in its static isOpen; the later screens wait until
		// this modal finishes.
		Assert.IsType<DebugModalScreen>(DebugModalNode.isOpen);
		Assert.Equal("Popup", OpenModal("DebugModalScreen").transform.parent.name);
		Run(0.5f);
		OpenModal("DebugModalScreen").GetComponent<ModalViewModel>().Finish();
		Run(0.5f);

		Assert.Null(DebugModalNode.isOpen);
		Assert.Null(GameObject.Find("Navigation/Popup/Modal DebugModalScreen"));
		// With the FTUE not finished, MainMenuScreen's node shows no modal, so the flow goes on to
		// the menu bar.
		Assert.Null(GameObject.Find("Navigation/Screen/Modal MainMenuScreen"));
		Assert.NotNull(Content<ModalInsertable>("MenuBarScreen"));
		// The menu bar's node attaches the EndGamePopup resource; Unity adds "(Clone)" to the
		// names of instantiated copies.
		Assert.Equal("EndGamePopup", Content<ModalInsertable>("MenuBarScreen").name.Replace("(Clone)", ""));
	}

	[Fact]
	public void MainMenuOpensOnceTheFtueIsFinishedAndWarmsItsPools()
	{
		new FtueStorageDefaultMobile().SetStepFor(FtueStorageDefaultMobile.finishedStep, "main");
		SetupMenuFlow();
		EventBus.Instance.Publish(new NavigationChannel.Open(new MainMenuScreen()));

		Assert.Equal(new[] { "main_menu" }, Content<ModalInsertable>("MainMenuScreen").labels);
		// Opening the main menu leaves two pools under the Pools object.
		Assert.Equal(2, GameObject.Find("Pools").transform.childCount);
	}

	[Fact]
	public void CloseContinueAndResetStack()
	{
		new FtueStorageDefaultMobile();
		SetupMenuFlow();
		EventBus.Instance.Publish(new NavigationChannel.Open(new ApplicationRoot()));
		EventBus.Instance.Publish(new NavigationChannel.Open(new MainMenuMetaScreen()));
		MHScreen debugScreen = DebugModalNode.isOpen;
		// This second debug screen waits behind the bar and is the one that shows once the bar
		// closes, as the NotSame check below confirms.
		EventBus.Instance.Publish(new NavigationChannel.Continue(new DebugModalScreen(Manager.ScreenType.Popup)));
		var bar = new MenuBarScreen();
		EventBus.Instance.Publish(new NavigationChannel.Open(bar));

		// Closing the first debug screen removes it while the menu bar stays open.
		EventBus.Instance.Publish(new NavigationChannel.Close(debugScreen));
		Run(0.5f);
		Assert.Null(DebugModalNode.isOpen);
		Assert.NotNull(OpenModal("MenuBarScreen"));

		EventBus.Instance.Publish(new NavigationChannel.Close(bar));
		Run(0.5f);
		Assert.NotNull(DebugModalNode.isOpen);
		Assert.NotSame(debugScreen, DebugModalNode.isOpen);

		GameObject rootModal = OpenModal("ApplicationRoot");
		// ResetStack empties the popup layer and destroys the old root modal, and a new
		// ApplicationRoot modal is open afterwards.
		EventBus.Instance.Publish(new NavigationChannel.ResetStack());
		Run(0.1f);
		Assert.Null(DebugModalNode.isOpen);
		Assert.Equal(0, GameObject.Find("Navigation/Popup").transform.childCount);
		// Unity's == reports a destroyed object as null, so this checks that the old root modal
		// was destroyed.
		Assert.True(rootModal == null);
		Assert.NotNull(OpenModal("ApplicationRoot"));
	}

	[Fact]
	public void TheModalLifecycleReachesItsListenerInOrder()
	{
		RecordingListener listener = OpenListenerModal();
		ModalViewModel modal = listener.modal;
		// Right after opening, only attach and show have arrived; the other events follow the in
		// animation and the later steps.
		Assert.Equal(new[] { "attach", "show" }, listener.heard);
		Assert.Same(modal, listener.GetComponent<ModalInsertable>().modalView);

		Run(0.5f);
		// A pointer click on the overlay, then a close from the back button, then Finish.
		UnityEngine.EventSystems.ExecuteEvents.Execute(modal.overlay.gameObject, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
		modal.GetModel().myBus.Publish(new ModalChannel.AtModalTouchClose(true));
		// Finish is called twice, yet hide, exit, out and detach each appear once in the expected
		// list.
		modal.Finish();
		modal.Finish();
		Run(0.5f);

		Assert.Equal(new[] { "attach", "show", "enter", "in", "overlay", "close back", "hide", "exit", "out", "detach" }, listener.heard);
		// The listener was destroyed along with its modal.
		Assert.True(listener == null);
	}
}
