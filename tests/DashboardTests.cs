/*
 * Drives the dashboard, which moves a selection over UI elements, with simulated keys and touches,
 * and checks what it selects, clicks, swipes and closes. The first test writes a small modal
 * layout as JSON under Resources/Tests and opens it through a navigation flow whose only node is
 * DashNode. It records clicks and trigger events in one shared list. The second test checks
 * DraggableToggle alone through pointer events, and the third starts the whole program and walks
 * its real screens. Each input change is followed by Run, so presses and releases reach the code
 * in separate steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalbelio.Dashboard;
using Jalbelio.Events;
using Jalbelio.MHInput;
using Jalbelio.Navigation;
using Jalbelio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static AlraVex.MHNavigationChannel;

public class DashboardTests : GameTest
{
	/// <summary>
	/// Attaches the "Dash" resource as a modal for any args, and detaching does nothing. Its
	/// feature slug "Tests" matches the Resources/Tests folder that the first test writes Dash.json
	/// into.
	/// </summary>
	public class DashNode : Node
	{
		public override bool IsValid(object args) { return true; }
		public override void Attach(MHScreen screen, object args) { AttachModalWithCallback(GetResourceSlug("Dash"), screen); }
		public override void Deattach(MHScreen screen, object args) { }
		public override string GetFeatureSlug() { return "Tests"; }
	}

	/// <summary>
	/// A press and a release, each followed by a short run. Submit acts on the release, as the
	/// Return steps below show, so both halves are needed.
	/// </summary>
	private static void Tap(KeyCode key)
	{
		Input.Press(key);
		Run(0.05f);
		Input.Release(key);
		Run(0.05f);
	}

	[Fact]
	public void TheControllerMovesSubmitsCancelsAndSwipesWithinTheCurrentModal()
	{
		// The root carries ModalInsertable labelled "dash" and the RecordingListener that later
		// hears "close". Of the two buttons only A has an MHEventTrigger, so every swipe and
		// button entry in the list comes from A.
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests", "Dash.json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, "{\"name\": \"Dash\", \"components\": [{\"type\": \"Jalbelio.Modals.ModalInsertable\", \"fields\": {\"labels\": [\"dash\"]}}, {\"type\": \"NavigationTests+RecordingListener\"}],"
			+ " \"children\": [{\"name\": \"A\", \"components\": [{\"type\": \"UnityEngine.UI.Button\"}, {\"type\": \"Jalbelio.Dashboard.ButtonDashboard\"}, {\"type\": \"Jalbelio.MHInput.MHEventTrigger\"}]},"
			+ " {\"name\": \"B\", \"components\": [{\"type\": \"UnityEngine.UI.Button\"}, {\"type\": \"Jalbelio.Dashboard.ButtonDashboard\"}]}]}");
		var dashboardObject = new GameObject("Dashboard");
		dashboardObject.AddComponent<DashboardControllerBase>();
		var dashboard = dashboardObject.AddComponent<EventSystemDashboard>();
		dashboard.enabledLogging = false;
		var flow = new NavigationTests.TestFlow();
		flow.nodes["QuestsScreen"] = new DashNode();
		Manager.Instance.Setup(flow);
		Run(0.05f);
		EventBus.Instance.Publish(new NavigationChannel.Open(new QuestsScreen(Manager.ScreenType.Modal)));
		var content = NavigationTests.Content<NavigationTests.RecordingListener>("QuestsScreen").transform;
		GameObject a = content.Find("A").gameObject, b = content.Find("B").gameObject;
		// B sits 100 units right of A, so the right arrow moves from A to B, while the left arrow
		// from A finds nothing and keeps A.
		b.transform.localPosition = new Vector3(100, 0, 0);
		// The close button is hidden, and the first assertion expects A, not a close button, to
		// hold the first selection.
		NavigationTests.OpenModal("QuestsScreen").GetComponent<Jalbelio.Modals.ModalViewModel>().HideCloseButton();
		var clicks = new List<string>();
		b.GetComponent<Button>().onClick.AddListener(() => clicks.Add("B"));
		var trigger = a.GetComponent<MHEventTrigger>();
		// Adds one entry per trigger type. Swipe events are written with their direction and
		// button events with their action name, giving entries such as "Swipe Left" or "Button
		// ToggleDebug".
		foreach (MHEventTriggerType type in new[] { MHEventTriggerType.Swipe, MHEventTriggerType.Button })
		{
			var entry = new MHEventTrigger.Entry { eventID = type };
			entry.callback.AddListener(e => clicks.Add(type + " " + (e is SwipeEventData swipe ? swipe.direction.ToString() : ((ButtonEventData)e).actionName)));
			trigger.triggers.Add(entry);
		}
		Run(0.5f);

		Assert.Same(a, dashboard.currentSelectedGameObject);
		Tap(KeyCode.LeftArrow);
		Assert.Same(a, dashboard.currentSelectedGameObject);
		Tap(KeyCode.RightArrow);
		Assert.Same(b, dashboard.currentSelectedGameObject);
		Input.Press(KeyCode.Return);
		Run(0.05f);
		Assert.Empty(clicks);
		Input.Release(KeyCode.Return);
		Run(0.05f);
		Assert.Equal(new[] { "B" }, clicks);

		// The finger goes from x 300 to x 0 while rising 20. The expected list shows that A's
		// trigger reads this as a Left swipe, and afterwards A is selected again.
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(300, 0) });
		Run(0.05f);
		Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(0, 20) });
		Run(0.05f);
		Input.SetTouches();
		Assert.Same(a, dashboard.currentSelectedGameObject);
		// One F1 tap puts two "Button ToggleDebug" entries after the swipe in the expected list.
		Tap(KeyCode.F1);
		Assert.Equal(new[] { "B", "Swipe Left", "Button ToggleDebug", "Button ToggleDebug" }, clicks);

		Tap(KeyCode.Backspace);
		Assert.Contains("close", NavigationTests.Content<NavigationTests.RecordingListener>("QuestsScreen").heard);
	}

	[Fact]
	public void TheDraggableToggleFlipsOnTapAndDragEndButNotWhileAnimating()
	{
		var toggle = new GameObject("Toggle").AddComponent<DraggableToggle>();
		var values = new List<bool>();
		toggle.onValueChanged = new DraggableToggleValueChangedEvent();
		toggle.onValueChanged.AddListener(values.Add);
		// A TriggerCustom with ID "ToggleOFF" adds false to the same list, so the list mixes value
		// events with that animation trigger.
		var animation = toggle.gameObject.AddComponent<TriggerCustom>();
		animation.ID = "ToggleOFF";
		animation.CustomEvent.AddListener(() => values.Add(false));
		Run(0.05f);

		// While the toggle is animating, two taps give only two false entries. After
		// AnimationFinished, an end of drag adds true.
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Assert.Equal(new[] { false, false }, values);
		toggle.AnimationFinished();
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
		Assert.Equal(new[] { false, false, true }, values);

		// Without animation, the ON and OFF images show the state. Of the three clicks the first
		// is marked as dragging, and only two values follow, false then true, leaving the ON image
		// enabled.
		toggle.hasAnimation = false;
		toggle.toggleImageON = new GameObject("On").AddComponent<Image>();
		toggle.toggleImageOFF = new GameObject("Off").AddComponent<Image>();
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current) { dragging = true }, ExecuteEvents.pointerClickHandler);
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Assert.Equal(new[] { false, false, true, false, true }, values);
		Assert.True(toggle.toggleImageON.enabled);
		Assert.False(toggle.toggleImageOFF.enabled);
	}

	[Fact]
	public void AsTheHostStartsItTheArrowsWalkTheGameButtonsAShopsBuyStartsAPurchaseAndBackspaceClosesIt()
	{
		var finished = new List<bool>();
		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, e => finished.Add(e.userPurchased));
		// The program runs with "--seconds 3". The dashboard it creates is looked up by the
		// "mainDashboard" tag, and selections are compared as parent/name.
		Program.Main(new[] { "--seconds", "3" });
		EventSystemDashboard dashboard = EventSystemDashboard.instancesByTag["mainDashboard"];
		Func<string> selected = () => dashboard.currentSelectedGameObject.transform.parent.name + "/" + dashboard.currentSelectedGameObject.name;
		Assert.Equal("Modal PracticeGameScreen/CloseButton", selected());
		Tap(KeyCode.DownArrow);
		Assert.Equal("PowerUps/AddMagicButton", selected());
		Tap(KeyCode.LeftArrow);
		Assert.Equal("PowerUps/MagicButton", selected());
		// Right then Return open the magic shop, whose close button takes the selection after a
		// second.
		Tap(KeyCode.RightArrow);
		Tap(KeyCode.Return);
		Run(1f);
		Assert.Equal("Modal MagicShopScreen/CloseButton", selected());

		Tap(KeyCode.DownArrow);
		Assert.Equal("BuyButton", dashboard.currentSelectedGameObject.name);
		Tap(KeyCode.Return);
		// Return on BuyButton starts a store purchase, seen in the logs. Backspace then closes the
		// shop, which reports userPurchased as false and gives the selection back to the practice
		// screen's close button.
		Assert.Contains(logs, l => l.StartsWith("BillingStore: purchase of"));
		Run(0.5f);
		Tap(KeyCode.Backspace);
		Run(1f);
		Assert.Equal(new[] { false }, finished);
		Assert.Equal("Modal PracticeGameScreen/CloseButton", selected());
	}
}
