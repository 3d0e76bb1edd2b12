using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using AlraVex;
using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.CIL;
using Jalbelio.Events;
using Xunit;

public class CILTests : ServerTest
{
	readonly List<CilEventChannel.SyncStarted> syncs = new List<CilEventChannel.SyncStarted>();
	readonly UserManager user;
	CILManager cil;

	public CILTests()
	{
		user = new UserManager();
		EventBus.Instance.AddListener<CilEventChannel.SyncStarted>(this, e => syncs.Add(e));
	}

	JsonObject Project
	{
		get { return server.documents[cil.currentDocument.cilID]["projects"]["DEV_CHA1"].AsObject(); }
	}

	// The document has arrived and nothing waits to be sent.
	bool Settled()
	{
		return cil.HasData() && !cil.syncInProgress && !Get<bool>(cil, "HasSyncInWaitingQueue");
	}

	void ForceSync()
	{
		int count = syncs.Count;
		cil.ForceSync();
		RunUntil(() => syncs.Count > count && Settled());
	}

	[Fact]
	public void DocumentSyncsAfterChangesWhenIdleAndOnIdentityChanges()
	{
		// Nobody is logged in to Facebook: the session starts as this device's guest.
		MHModel.GetMHModule<CILMHModule>().facebook_connection.value = true;
		cil = new CILManager();
		new FacebookManager();
		RunUntil(Settled);
		Assert.True(syncs[0].expectingNewIdentity);
		Assert.True(cil.currentDocument.IsGuest());
		Assert.Matches("^[0-9]+$", (string)Project["last_login"]);
		Assert.Contains("session:" + MHSessionID.Get(), Project["references"].AsArray().Select(r => (string)r));

		// Changes within the wait go out together, once the wait is over.
		int count = syncs.Count;
		EventBus.Instance.Publish(new PlayerPropertiesChannel.AiLevelPropertyUpdate(7));
		Run(1);
		EventBus.Instance.Publish(new PlayerPropertiesChannel.AiLevelPropertyUpdate(8));
		Run(1.5f);
		Assert.Equal(count, syncs.Count);
		RunUntil(Settled);
		Assert.Equal((count + 1, "8"), (syncs.Count, (string)Project["ai_level"]));

		// Idle minutes without a sync bring an empty one.
		Run(5 * 60 + 3);
		Assert.Equal(count + 2, syncs.Count);
		RunUntil(Settled);

		EventBus.Instance.Publish(new FacebookChannel.Logout());
		// The day of the login is kept rounded to the day.
		Assert.Equal(0, cil.currentDocument.projectFields["last_login"].AsInt % 86400);
		RunUntil(Settled);
		Assert.Equal(count + 3, syncs.Count);
		Assert.True(syncs.Last().expectingNewIdentity);
	}

	[Fact]
	public void PayerFlagsAndAiLevelGoBetweenDeviceAndDocument()
	{
		// A new document takes the device's flags and level; a Facebook manager, not needed here,
		// starts nothing more.
		int started = 0;
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<CILManager>>(this, e => started++);
		user.UserPayingStatus = PayingStatus.dolphin;
		cil = new CILManager();
		new FacebookManager();
		RunUntil(Settled);
		Assert.Equal(1, started);
		Assert.Equal(("1", "1"), ((string)Project["is_dolphin"], (string)Project["is_payer"]));
		Assert.Equal(user.userPlayer.GetLevel(false).ToString(), (string)Project["ai_level"]);
		Assert.Equal(PayingStatus.dolphin, cil.GetPayingStatus());

		// An existing document puts its own on the device.
		Project["is_dolphin"] = "0";
		Project["ai_level"] = "9";
		ForceSync();
		Assert.Equal(PayingStatus.regular, user.UserPayingStatus);
		Assert.Equal(9, user.userPlayer.GetLevel(false));

		// A change on the device is written to the document.
		user.UserPayingStatus = PayingStatus.nonPayer;
		RunUntil(Settled);
		Assert.Equal("0", (string)Project["is_payer"]);
	}

	[Fact]
	public void BadDocumentsAreRefusedAndTheBackupStandsInForTheServer()
	{
		// No server and no backup: CIL shuts down.
		PointAt(deadUrl);
		cil = new CILManager();
		RunUntil(() => !cil.isActive);

		PointAt(server.url);
		cil = new CILManager();
		RunUntil(Settled);
		string id = cil.currentDocument.cilID, device = cil.currentDocument.GetDeviceId();

		// Another device's guest document is refused: CIL keeps the last good one and shuts down.
		server.documents[id]["device_id"] = "another device";
		cil.ForceSync();
		RunUntil(() => !cil.isActive);
		Assert.Equal(id, cil.currentDocument.cilID);
		Assert.Contains(logs, l => l.Contains("different device ID"));

		// The last good document, kept on the device, stands in while the server can't be reached.
		PointAt(deadUrl);
		int count = syncs.Count;
		cil = new CILManager();
		Assert.Equal(id, cil.currentDocument.cilID);
		RunUntil(() => syncs.Count > count && !cil.syncInProgress);
		Assert.True(cil.HasData());

		// A document without its id is malformed: refused too.
		PointAt(server.url);
		server.documents[id]["device_id"] = device;
		server.documents[id].Remove("cil_id");
		cil.ForceSync();
		RunUntil(() => !cil.isActive);
		Assert.Contains(logs, l => l.Contains("Malformed json"));
	}
}
