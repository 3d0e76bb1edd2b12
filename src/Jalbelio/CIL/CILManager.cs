/*
 * Keeps a player document in sync with a remote user API and copies its fields onto the device.
 * Game code reports changes through bus events, and each change goes into a pending JSON set and
 * into the local document, which is saved as a device backup. A debounced callback then adds
 * references and currencies and posts the pending set. The reply becomes the current document
 * after sanity checks, may announce a new identity, and either pushes local paying data up for a
 * new user or overwrites device flags from the document. Only one request runs at a time: changes
 * made meanwhile wait in the pending set and are sent right after, and when nothing is pending an
 * idle timer schedules an empty sync.
 */
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using System;
using SimpleJSON;
using System.Threading;
using AlraVex;
using System.Collections.Generic;
using static Jalbelio.Events.FacebookChannel;
using DRADAFEN;
using Jalbelio.Timers;
using Jalbelio.Currencies;
using Jalbelio.Analytics;

/// <summary>
/// The singleton that controlls the flow
/// basically opens the "Realtime Client Session" - 
/// en-queues requests to server
/// BestHTTP performs the requests
/// serializes responses
/// triggers main documents updates
/// </summary>

namespace Jalbelio.CIL
{
	public class CILManager : MHModel
	{
		/// <summary>
		/// Debounced sender used by every update path; it is only created when the module is
		/// present and enabled.
		/// </summary>
		protected DebounceCallback sendUpdateThrottled;

		/// <summary>
		/// Replaced by each accepted reply or by a restored backup; null until one of these exists.
		/// </summary>
		public CILDocument currentDocument { get;private set; }

		public CILDocument previousDocument { get;private set; }

		/// <summary>
		/// The document that was current before the last identity change; UpdateAllKnownParams
		/// reads its payer and dolphin flags so a new identity inherits them.
		/// </summary>
		public CILDocument previousIdentity { get;private set; }

		public bool useThreads = false;

		protected string sdk_client_ver = "1.0";

		protected UserManager userManager;

		protected FacebookManager fbManager;
	
		/// <summary>
		/// Sent as URL parameters on every sync; device_id and the client version are set in the
		/// constructor, and btoken is added on login and removed on logout or failed login.
		/// </summary>
		protected Dictionary<string, string> queryParams = new Dictionary<string, string>(2); //device_id, btoken


		protected Thread dataThread;

		public bool syncInProgress { get; private set; }

		protected SmarterTimer idleSyncCountdown;

		/// <summary>
		/// Pending fields not yet sent. UpdateDocumentToServer takes the whole object as the
		/// request body and replaces it with a fresh empty one, so a non-empty set means another
		/// sync is owed.
		/// </summary>
		protected JSONNode updateProjectParams = JSON.Parse("{}");

		/// <summary>
		/// Placeholders in field values are replaced by Unix timestamps of the document's server
		/// time: the full time for this one, the date at midnight for the next.
		/// </summary>
		protected string dateAndTimePlaceholder = "##datetime##";

		protected string dateRoundedPlaceholder = "##date##";

		public bool isActive { get; private set; }

		protected CILMHModule module;

		public CILManager()
		{
			isActive = false;

			module = MHModel.GetMHModule<CILMHModule>();
			// Without an enabled module the manager stays inactive, with no listeners and no
			// sender.
			if (module == null || !module.enabled.AsBool)
				return;

			// Reference and currency collection share one try, so a failure there is logged and
			// the document sync below still runs.
			sendUpdateThrottled = new DebounceCallback(() => {
				try
				{
					UpdateReferencesToServer();
					UpdateAllCurrenciesToServer();
				}
				catch(Exception e)
				{ 
					Debug.LogException(e);
				}
				UpdateDocumentToServer();
			}, "MHAnalyticsTrackerQueue");

			// Seconds to wait after an update before the callback fires, read from the module
			// config.
			sendUpdateThrottled.throttleTime = module.wait_after_update_sec.AsFloat;

			queryParams["device_id"] = GetDeviceID();
			queryParams["skd_client"] = sdk_client_ver;

			// Both managers arrive through provider events in any order; each handler stores its
			// instance and retries the start, which goes ahead only once the needed ones are
			// present.
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (StickyChannel.ProviderRequestAsync<UserManager> ev) => {
				userManager = ev.instance;
				StartCilIfCan();
			});

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<FacebookManager>>(this, (StickyChannel.ProviderRequestAsync<FacebookManager> ev) => {
				fbManager = ev.instance;
				StartCilIfCan();
			});
		}

		/// <summary>
		/// True when the module does not require the Facebook connection, or when the Facebook
		/// manager is already known.
		/// </summary>
		protected bool HasFacebookAndEnabled()
		{
			return !module.facebook_connection.AsBool || fbManager != null;
		}

		/// <summary>
		/// Runs once for each provider event; it starts once, after both the user manager and, if
		/// required, the social-login manager are known.
		/// </summary>
		protected void StartCilIfCan()
		{
			if (isActive)
				return;

			if (!HasFacebookAndEnabled())
				return;//cannot start "facebook based" cil (secure) if no fbManager

			if (userManager == null)
				return;

			//try to restore backup doc from device
			if (MHPlayerPrefs.HasKey("cil_backup"))
				RestoreDocumentFromBackup();

			// AddListeners sets isActive, so later provider events return at the first check and
			// the start happens once.
			AddListeners();

			// Announces this manager as a provider for code waiting on it.
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<CILManager>(this));

			Log("is live and kicking!!");
		}

		protected void AtSessionStart(SessionStart ev)
		{
			// A session that is not connected goes straight to a device-id identity; a connected
			// one waits for LoginUserData, which calls ChangeIdentity itself.
			if (!ev.connected)
			{
				Log("Start Session with DEVICE ID - not logged to FB");
				ChangeIdentity();
			}
			else
			{
				Log("Start Session - wait for LoginUserData - login FB");
			}
		}

		public bool HasData()
		{
			// A document can exist but hold a failed parse; success separates that case from
			// usable data.
			return isActive && currentDocument != null && currentDocument.success;
		}

		protected void StartIdleTimer()
		{
			// Any previous timer is dropped along with its listeners first, so only one countdown
			// can fire the idle sync.
			StopIdleTimer();

			Log("Start Idle Timer - wait for " + module.idle_minutes_auto_sync.AsString + " minutes");
			idleSyncCountdown = new SmarterTimer("CILManager", 60);
			idleSyncCountdown.startValueSeconds = 0;
			// The end value is in seconds: an idle_minutes_auto_sync of 5 gives 300.
			idleSyncCountdown.endValueSeconds = module.idle_minutes_auto_sync.AsInt * 60;
			idleSyncCountdown.StatusChanged.AddListener((SmarterCountdown.Status status) => {

				try
				{
					if (idleSyncCountdown.CurrentStatus == SmarterCountdown.Status.Finished)
					{
						// The sync fires only when nothing is running and nothing is pending,
						// since those paths already end in a sync or in a restarted timer.
						if (isActive && !syncInProgress && !HasSyncInWaitingQueue())
						{
							Log("IDLE timer finished - trigger an empty sync");
							sendUpdateThrottled.Trigger();
						}
						else
						{
							Log("IDLE timer finished - but didn't do anything (cil busy)");
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

			});

			idleSyncCountdown.StartCount();
		}

		protected void StopIdleTimer()
		{
			if (idleSyncCountdown != null)
			{
				// Listeners are removed before the timer is stopped and released, so the old
				// countdown no longer calls into this manager.
				idleSyncCountdown.StatusChanged.RemoveAllListeners();
				idleSyncCountdown.StepChanged.RemoveAllListeners();
				idleSyncCountdown.StopCount();
				idleSyncCountdown = null;
			}
			Log("Stop Idle Timer");
		}

		#region Public enganios

		public PayingStatus GetPayingStatus(bool onlyLocal = false)
		{
			// Without usable data the result is any, which OverrideDeviceFlags treats as nothing
			// to apply.
			if (!HasData())
				return PayingStatus.any;
			
			// Dolphin is checked before payer, so a document with both flags reports dolphin;
			// onlyLocal is passed through to the document's checks.
			if (currentDocument.IsDolphin(onlyLocal))
				return PayingStatus.dolphin;
			else if (currentDocument.IsPayer(onlyLocal))
				return PayingStatus.regular;
			else
				return PayingStatus.nonPayer;
		}

		#endregion

		#region Private enganios

		protected void UpdateGameField(string key, string value, bool triggerSendUpdate = true)
		{
			// The pending set keeps the raw value, placeholders included; only the local document
			// copy below gets the timestamps.
			updateProjectParams[key] = value;

			// Example: "##date##" becomes the Unix timestamp of the server time's date at
			// midnight, and "##datetime##" becomes the timestamp of the full server time.
			if (currentDocument != null)
			{
				//replace
				value = value.Replace(dateAndTimePlaceholder, DateTimeUtil.GetUnixTimestamp(currentDocument.currentServerUnixTime).ToString());
				value = value.Replace(dateRoundedPlaceholder, DateTimeUtil.GetUnixTimestamp(currentDocument.currentServerUnixTime.Date).ToString());

				currentDocument.UpdateLocalField(key, value);
				// Every local change rewrites the device backup, so a restart can restore it.
				SaveCurrentDocumentAsBackup();
			}

			if (triggerSendUpdate)
				sendUpdateThrottled.Trigger();
		}

		protected void UpdateGameArray(string key, JSONNode value, bool triggerSendUpdate = true)
		{
			try
			{
				// Unlike UpdateGameField this goes through AsObject.Add, and errors are caught and
				// logged instead of reaching the caller.
				updateProjectParams.AsObject.Add(key, value);
				if (currentDocument != null)
				{
					currentDocument.UpdateLocalField(key, value);
					SaveCurrentDocumentAsBackup();
				}

				if (triggerSendUpdate)
					sendUpdateThrottled.Trigger();
			}
			catch(Exception e)
			{ 
				Debug.LogException(e);
			}
		}

		private void AddListeners()
		{
			// When the Facebook connection is required, identity waits for login, logout, failure
			// and session events. Otherwise the login fields are flagged at once, which makes the
			// next sync count as expecting a new identity.
			if (module.facebook_connection.AsBool)
			{
				EventBus.Instance.AddListener<LoginUserData>(this, AtLoginUserData);
				EventBus.Instance.AddListener<Logout>(this, AtFacebookLogout);
				EventBus.Instance.AddListener<LoginFailed>(this, AtLoginFailed);
				EventBus.Instance.AddListener<SessionStart>(this, AtSessionStart);
			}
			else
			{
				//better to "flag" here... as soon we can
				UpdateGameField("last_login", dateRoundedPlaceholder, triggerSendUpdate: true);
				UpdateGameField("last_login_time", dateAndTimePlaceholder, triggerSendUpdate: true);
			}

			EventBus.Instance.AddListener<IAPChannel.PurchaseEnd>(this, AtPurchaseEnd);

			EventBus.Instance.AddListener<PlayerPropertiesChannel.PayingStatusPropertyUpdate>(this, this.AtPayingStatusUpdate);

			EventBus.Instance.AddListener<PlayerPropertiesChannel.AiLevelPropertyUpdate>(this, this.AtAiLevelUpdate);

			EventBus.Instance.AddListener<PlayerPropertiesChannel.TowerServerDataUpdated>(this, this.AtTowerDataUpdated);

			// Set last, after all listeners exist; StartCilIfCan relies on it to run only once.
			isActive = true;
		}

		public void StopAndDisable()
		{
			Log("SHUT DOWN!");
			// Removes the bus listeners registered under this instance; the idle timer is stopped
			// but the reference is kept.
			EventBus.Instance.RemoveAllListeners(this);

			if (idleSyncCountdown != null)
				idleSyncCountdown.StopCount();

			isActive = false;
		}

		/// <summary>
		/// With an empty pending set, references and currencies are still collected and posted by
		/// the debounced callback.
		/// </summary>
		public void ForceSync()
		{
			//just send an update - but no update - resend current fields?
			sendUpdateThrottled.Trigger();
		}

		private void AtLoginUserData(LoginUserData e)
		{
			try
			{
				// The business token joins the URL parameters before ChangeIdentity, so the login
				// sync carries it.
				queryParams["btoken"] = e.user.TokenForBusiness;

				Log("Logged with FB, change Identity");
				ChangeIdentity();
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void AtLoginFailed(LoginFailed e)
		{
			try
			{ 
				Log("Logged failed FB, change Identity");
				// A guest document already matches a logged-out state, so the token is cleared and
				// the identity reset only when there is no document or a non-guest one.
				if (currentDocument == null || !currentDocument.IsGuest())
				{
					queryParams.Remove("btoken");
					ChangeIdentity();
				}
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void AtFacebookLogout(Logout e)
		{
			try
			{ 
				queryParams.Remove("btoken");

				Log("Logout FB, change Identity");
				ChangeIdentity();
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void AtPurchaseEnd(IAPChannel.PurchaseEnd e)
		{
			try
			{ 
				// Only store packages count, and a notValid result marks a purchase just as
				// success does.
				if (e.package.IsStorePackage())
					if (e.result == PurchaseResult.succeeded || e.result == PurchaseResult.notValid)
						UpdateGameField("last_purchase", dateAndTimePlaceholder);
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void AtPayingStatusUpdate(PlayerPropertiesChannel.PayingStatusPropertyUpdate ev)
		{
			try
			{ 
				// Fields are written only when the document's local flag differs, so repeated
				// status events do not queue syncs.
				if (ev.newValue == PayingStatus.dolphin)
				{
					if (!currentDocument.IsDolphin(true))
						UpdateGameField("is_dolphin", "1");
				}
				else
				{
					if (currentDocument.IsDolphin(true))
						UpdateGameField("is_dolphin", "0");
				}

				// Any status whose numeric value is at least regular's counts as paying.
				if ((int)ev.newValue >= (int)PayingStatus.regular)
				{
					if (!currentDocument.IsPayer(true))
						UpdateGameField("is_payer", "1");
				}
				else
				{
					if (currentDocument.IsPayer(true))
						UpdateGameField("is_payer", "0");
				}
		
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void AtAiLevelUpdate(PlayerPropertiesChannel.AiLevelPropertyUpdate ev)
		{
			Log("new ai_level, trigger an update");
			UpdateGameField("ai_level", ev.aiLevel.ToString());
		}

		private void AtTowerDataUpdated(PlayerPropertiesChannel.TowerServerDataUpdated ev)
		{
			// Null data is dropped; otherwise the data is stored under the key the event names.
			if (ev.data == null)
				return;
			Log("update and sync tower data");
			UpdateGameArray(ev.documentKey, ev.data);
		}

		/// <summary>
		/// Used for a new document. Local paying data or the previous identity's flags push
		/// is_dolphin and is_payer up, never down, and the player level is sent as ai_level. Each
		/// step has its own try, so one failure does not skip the rest.
		/// </summary>
		protected void UpdateAllKnownParams()
		{
			try
			{
				if (userManager.GetLocalDataPayingStatus() == PayingStatus.dolphin)
				{
					Log("overwrite server data (local cil) with local device (is_dolphin true)");
					UpdateGameField("is_dolphin", "1");
				}
				else if (previousIdentity != null && previousIdentity.IsDolphin())
				{
					Log("overwrite server data (local cil) with previous identity (is_dolphin true)");
					UpdateGameField("is_dolphin", "1");
				}
			}
			catch(Exception g) { Debug.LogException(g); }
			try
			{ 
				// A dolphin also counts as a payer, both for the device status and for the
				// previous identity.
				if (userManager.GetLocalDataPayingStatus() == PayingStatus.regular || userManager.GetLocalDataPayingStatus() == PayingStatus.dolphin)
				{
					Log("overwrite server data (local cil) with local device (is_payer true)");
					UpdateGameField("is_payer", "1");
				}
				else if (previousIdentity != null)
				{
					if (previousIdentity.IsPayer() || previousIdentity.IsDolphin())
					{
						Log("overwrite server data (local cil) with previous identity (is_payer true)");
						UpdateGameField("is_payer", "1");
					}
				}
			}
			catch(Exception g) { Debug.LogException(g); }
			try
			{
				UpdateGameField("ai_level", userManager.userPlayer.GetLevel(false).ToString());
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		/// <summary>
		/// Merges document references first, then device references, dropping repeats: document
		/// ["a","b"] and device ["b","c"] give ["a","b","c"].
		/// </summary>
		private void UpdateReferencesToServer()
		{
			try
			{
				List<string> addedRefs = new List<string>();
				JSONArray jsonArray = new JSONArray();

				//load other references from the document
				if (currentDocument != null)
					if (currentDocument.projectFields["references"] != null && currentDocument.projectFields["references"].Count > 0)
					{
						foreach (JSONNode node in currentDocument.projectFields["references"].Childs)
						{
							if (!addedRefs.Contains(node.Value))
							{
								jsonArray[jsonArray.Count] = node.Value;
								addedRefs.Add(node.Value);
							}
						}
					}

				//load the references from the device/user/game
				foreach(string mref in MHAnalyticsTracker.GetDeviceUserReferences())
					if (!addedRefs.Contains(mref))
					{
						jsonArray[jsonArray.Count] = mref;
						addedRefs.Add(mref);
					}

				// No trigger here, since this runs inside the debounced callback that is about to
				// send.
				UpdateGameArray("references", jsonArray, triggerSendUpdate: false);
			}
			catch(Exception g) { Debug.LogException(g); }
		}

		private void UpdateAllCurrenciesToServer()
		{
			//array de currencies
			JSONArray currencies = new JSONArray();
			// Publishes one bus request per currency name. Each reply appends {"n": lower-cased
			// name, "q": quantity} to the shared array and rewrites the currency field with it;
			// for example, a quantity of 120 yields "q":120.
			foreach (CurrencyName name in Enum.GetValues(typeof(CurrencyName)))
			{
				EventBus.Instance.Publish(new CurrenciesChannel.GetAvailableCurrencyByName(name, (int quantity) => {
					Log("client has " + quantity.ToString() + " " + name.ToString());
					//adiciona um item no objeto
					JSONClass currencyObj = new JSONClass();
					currencyObj.Add("n", new JSONData(name.ToString().ToLower()));
					currencyObj.Add("q", new JSONData(quantity));
					// Index -1 appends through SimpleJSON's array indexer.
					currencies[-1] = currencyObj;

					UpdateGameArray("currency", currencies, triggerSendUpdate: false);
				}));
			}
		}

		/// <summary>
		/// Starts a new identity. ForceFinish is called on the sender before pending fields are
		/// discarded, the backup is deleted, and the login fields are set, so the next reply is
		/// read as a possible new identity.
		/// </summary>
		protected void ChangeIdentity()
		{
			if (updateProjectParams.Count > 0)
			{
				sendUpdateThrottled.ForceFinish();
				updateProjectParams = JSON.Parse("{}");
			}

			DeleteBackupDocument();

			// A last_login in the pending set is what UpdateDocumentToServer reads as
			// expectingNewIdentity.
			UpdateGameField("last_login", dateRoundedPlaceholder, true);
			UpdateGameField("last_login_time", dateAndTimePlaceholder, true);
		}

		//Headers

		static string GetGameID()
		{
			return ConfigManager.ConfigMain.configBundle.ToString();
		}

		protected static string GetDeviceID()
		{
			// Debug builds prefix the device name, or the model when the name contains "unknown".
			// CheckResponseSanity compares guest documents against this same value, so both must
			// come from here.
			if (Debug.isDebugBuild)
			{
				if (SystemInfo.deviceName.Contains("unknown"))
					return SystemInfo.deviceModel + "|" + MHDeviceID.deviceUniqueIdentifier;
				else
					return SystemInfo.deviceName + "|" + MHDeviceID.deviceUniqueIdentifier;
			}
			else
			{
				return MHDeviceID.deviceUniqueIdentifier;
			}
		}

		//ComunicaÃ§Ã£o http

		protected bool HasSyncInWaitingQueue()
		{
			// Pending fields mean another sync is owed once the current one ends.
			return updateProjectParams != null && updateProjectParams.Count > 0;
		}

		protected void UpdateDocumentToServer()
		{
			if (module == null || !module.enabled.AsBool)
			{
				this.StopAndDisable();
				return;
			}

			// An overlapping call is dropped, but its fields stay pending and are sent by the
			// completion handler of the running sync.
			if (syncInProgress)
			{
				Log("Ignored UpdateDocument because one is already in progress.");
				return;
			}

			syncInProgress = true;
			StopIdleTimer();

			//Get Headers
			Dictionary<string, string> urlParameters = new Dictionary<string, string>(5);
			JSONNode updateProjectParamsRequest;
			bool expectingNewIdentity = false;
			try
			{
				// Read before the swap: a pending last_login means this request starts an
				// identity.
				expectingNewIdentity = updateProjectParams["last_login"] != null;

				updateProjectParamsRequest = updateProjectParams;
				// The request keeps the old object, and new changes collect in a fresh one while
				// the request runs.
				updateProjectParams = JSON.Parse("{}");

				urlParameters.Add("game", GetGameID());

				string mylog = string.Empty;
				foreach(string key in queryParams.Keys)
				{
					mylog += key + "=" + queryParams[key] + ";";
					urlParameters[key] = queryParams[key];
				}

				Log("Send new params - " + mylog + " FIELDS : " + updateProjectParamsRequest.ToString());
			}
			catch (Exception a)
			{
				Debug.LogException(a);
				syncInProgress = false;
				return;
			}

			try
			{
				//Http Request
				var request = new WebRequest();

				// SyncStarted is published before the request and carries the identity flag.
				EventBus.Instance.Publish(new CilEventChannel.SyncStarted(expectingNewIdentity));

				urlParameters["json"] = updateProjectParamsRequest.ToString();
				request.Execute(
					GetApiUrl(),
					urlParameters,
					new WebRequest.WebRequestCallback((WebRequest.Result result) => {
						try
						{ 
							SyncResultSuccess(result, expectingNewIdentity);
							// Pending changes are sent at once through Trigger plus ForceFinish;
							// otherwise the idle countdown restarts.
							if (HasSyncInWaitingQueue())
							{
								sendUpdateThrottled.Trigger();
								sendUpdateThrottled.ForceFinish();
							}
							else
							{
								StartIdleTimer();
							}
						}
						catch(Exception g) { Debug.LogException(g); }
					}, (WebRequest.Result result) => {
						try
						{ 
							SyncResultFailed(result, expectingNewIdentity);
							if (HasSyncInWaitingQueue())
							{
								sendUpdateThrottled.Trigger();
								sendUpdateThrottled.ForceFinish();
							}
							else
							{
								StartIdleTimer();
							}
						}
						catch(Exception g) { Debug.LogException(g); }
					}), 
					!useThreads);
			}
			catch (Exception f)
			{
				Debug.LogException(f);
				syncInProgress = false;
			}
		}

		protected void SyncResultSuccess(WebRequest.Result result, bool expectingNewIdentity = false)
		{
			syncInProgress = false;

			Log("RESPONSE OK " + result.GetResponseAsJsonObject().ToString());

			// The reply to an older set is dropped when newer fields are pending, since the next
			// sync returns a fresher document.
			if (HasSyncInWaitingQueue())
			{
				Log("Ignoring response document - because another sync is in queue - will be made soon");
				EventBus.Instance.Publish(new CilEventChannel.SyncFinished(false, this));
				return;
			}
			
			if (currentDocument != null)
				previousDocument = currentDocument;

			//cria novo objeto com o documento
			currentDocument = new CILDocument(result.GetResponseAsJSON(), GetGameID());

			// On a failed check the previous document is restored; several failures in the check
			// also disable the manager.
			if (!CheckResponseSanity())
			{
				Log("Fallback to previous document.");
				currentDocument = previousDocument;
				EventBus.Instance.Publish(new CilEventChannel.SyncFinished(false, this));
				EventBus.Instance.Publish(new CilEventChannel.DocumentUpdate(this, currentDocument));
				return;
			}

			//checa mudanÃ§as no id
			bool identityChanged = previousDocument == null || (previousDocument != null && previousDocument.cilID != currentDocument.cilID);
			if (identityChanged)
			{
				previousIdentity = previousDocument;
				// Clearing previousDocument leaves no fallback document until the next reply.
				previousDocument = null; //loggedOut = there is no previous...

				Debug.LogWarning("TODO change CIL ID everywhere - new guy in town - alert all systems");

				EventBus.Instance.Publish<CilEventChannel.NewIdentity>(new CilEventChannel.NewIdentity(this, currentDocument));
			}

			// New documents receive the local flags; existing ones overwrite the device instead.
			if (currentDocument.isNewUser)
			{
				Log("This document is new - first time in CIL");
				UpdateAllKnownParams();

				// The flag is true when projectCount equals 1.
				EventBus.Instance.Publish<CilEventChannel.Register>(new CilEventChannel.Register(currentDocument.projectCount == 1));
			}
			else
			{
				//overwrite the device with cil document
				OverrideDeviceFlags();
			}

			//log document
			try
			{
				Debug.LogFormat("CIL new document: \n CilID {0} \n local/global Payer {1}/{2} \n local/global Dolphin {3}/{4}\n ai level {5} ",
					currentDocument.cilID + (currentDocument.IsGuest() ? " (guest)" : " (FB)"),
					currentDocument.IsPayer(true).ToString(),
					currentDocument.IsPayer().ToString(),
					currentDocument.IsDolphin(true).ToString(),
					currentDocument.IsDolphin().ToString(),
					currentDocument.projectFields["ai_level"].Value
				);
			}
			catch (Exception g)
			{
				Debug.LogException(g);
			}

			// The backup is written only after the document has passed the checks.
			SaveCurrentDocumentAsBackup();

			EventBus.Instance.Publish(new CilEventChannel.SyncFinished(true, this));
			EventBus.Instance.Publish(new CilEventChannel.DocumentUpdate(this, currentDocument));
		}

		protected void SyncResultFailed(WebRequest.Result result, bool expectingNewIdentity = false)
		{
			syncInProgress = false;
			Log("RESPONSE FAILED " + result.GetResponseAsJsonObject().ToString());

			// previousDocument is cleared so the next successful reply counts as an identity
			// change.
			if (expectingNewIdentity)
			{
				//the document failed to save the last_login, so dont believe in the facebook token-id-matching
				previousDocument = null;
			}

			//ops - no cil response was received...
			if (currentDocument == null)
			{
				//load backup
				if (MHPlayerPrefs.HasKey("cil_backup"))
				{
					// With no document yet, the backup is the fallback; with neither, the manager
					// disables itself.
					RestoreDocumentFromBackup();
				}
				//ou disable
				else
				{
					Log("OOps - no cil response, and no previous document found on device");
					this.StopAndDisable();
				}
			}

			EventBus.Instance.Publish(new CilEventChannel.SyncFinished(false, this));
		}

		protected string GetApiUrl()
		{
			return ConfigManager.ConfigUrls.Mhapi_base + "/cil3/v1/User";
		}

		/// <summary>
		/// fromServer chooses whether a failure also disables the manager, and backups are checked
		/// with false so a bad backup is only discarded. The checks cover parse success, a guest
		/// device id equal to this device, a Facebook manager when one is required, and a logged-in
		/// user with a matching business token for non-guest documents.
		/// </summary>
		public bool CheckResponseSanity(bool fromServer = true)
		{
			try
			{
				//document
				if (!currentDocument.success)
				{
					Debug.LogError("Malformed json - CIL");
					if (fromServer)
					{
						Debug.LogError("Json from server - disabling CIL");
						this.StopAndDisable();
					}
					return false;
				}
				
				//device-id
				if (currentDocument.IsGuest() && currentDocument.GetDeviceId() != CILManager.GetDeviceID())
				{
					Debug.LogError("CIL sent us a guest CIL document but with different device ID");
					if (fromServer)
					{
						Debug.LogError("Document from server - disabling CIL");
						this.StopAndDisable();
					}
					return false;
				}

				// This failure returns false without disabling.
				if (module.facebook_connection.AsBool && fbManager == null)
				{
					Debug.LogError("CIL cannot CheckResponseSanity because no fbManager");
					return false;
				}

				//si "FB" Login - apenas se estivermos logados com FB
				if (!currentDocument.IsGuest() && !fbManager.isLoggedInAndHasData())
				{
					Debug.LogError("CIL sent us a FB CIL document but the local user is not logged in with FB");
					if (fromServer)
					{
						Debug.LogError("Document from server - disabling CIL");
						this.StopAndDisable();
					}
					return false;
				}

				//si "FB" Login - apenas se estivermos logados com FB
				if (!currentDocument.IsGuest() && fbManager.isLoggedInAndHasData() && fbManager.userData.TokenForBusiness != currentDocument.GetFacebookBusinessToken())
				{
					Debug.LogError("CIL sent us a FB CIL document with different business token");
					if (fromServer)
					{
						Debug.LogError("Document from server - disabling CIL");
						this.StopAndDisable();
					}
					return false;
				}
			}
			catch(System.Exception f)
			{
				// Exceptions return false without disabling, including a null manager reached by a
				// non-guest document when the connection is not required.
				Debug.LogException(f);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the document to the device: the server ai_level replaces the local level, the
		/// document's local paying status replaces the device's unless it is any, and references
		/// are stored in the cil_refs pref. Each part has its own try.
		/// </summary>
		private void OverrideDeviceFlags()
		{
			try
			{
				if (currentDocument.projectFields["ai_level"] == null)
				{
					Log("Received document without ai_level!");
				}
				else if (userManager.userPlayer.GetLevel(false) != currentDocument.projectFields["ai_level"].AsInt)
				{
					Log("Promote current user ai level - found local default - to " + currentDocument.projectFields["ai_level"].AsInt.ToString());
					userManager.userPlayer.SetLevel(currentDocument.projectFields["ai_level"].AsInt, true);
				}
			}
			catch (System.Exception f)
			{
				Debug.LogException(f);
			}
			try
			{ 
				if (this.GetPayingStatus(onlyLocal: true) != PayingStatus.any)
				{
					if (userManager.UserPayingStatus != this.GetPayingStatus(onlyLocal: true))
					{
						Log("Change device paying status from CIL to " + GetPayingStatus(onlyLocal: true).ToString());
						userManager.UserPayingStatus = this.GetPayingStatus(onlyLocal: true);
					}
				}
				else
				{
					Log("ignore changing device paying status because has no data (.any)");
				}
			}
			catch(Exception f)
			{ 
				Debug.LogException(f);
			}
			try
			{
				if (currentDocument.projectFields["references"] != null && (JSONNode)currentDocument.projectFields["references"].AsArray != null && currentDocument.projectFields["references"].AsArray.Count > 0)
				{
					List <string> cil_refs = new List<string>(currentDocument.projectFields["references"].AsArray.Count);
					foreach (JSONNode node in currentDocument.projectFields["references"].Childs)
						cil_refs.Add(node.Value);

					MHPlayerPrefs.SetPref(PrefType.STRING_ARRAY, "cil_refs", cil_refs.ToArray());
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}

		protected void SaveCurrentDocumentAsBackup()
		{
			Log("Saving current document as backup to device");
			// Stores the document's ToString form, which RestoreDocumentFromBackup parses back.
			MHPlayerPrefs.SetPref(PrefType.STRING, "cil_backup", currentDocument.ToString());
		}

		protected void RestoreDocumentFromBackup()
		{
			try
			{
				// A missing pref falls back to "{}".
				currentDocument = new CILDocument(JSON.Parse(MHPlayerPrefs.GetPref(PrefType.STRING, "cil_backup", "{}").ToString()).AsObject, GetGameID());
				
				//check device document integrity
				if (!CheckResponseSanity(false))
				{
					// A backup that fails the check is dropped from memory and deleted, without
					// disabling the manager.
					currentDocument = null;
					DeleteBackupDocument();
				}
				else
				{
					Log("Load current document from backup device");
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				currentDocument = null;
				DeleteBackupDocument(); //something wrong with references and caches - lest delete it!
			}

			// Only a usable restored document is published as a DocumentUpdate.
			if (currentDocument != null && currentDocument.success)
			{
				EventBus.Instance.Publish<CilEventChannel.DocumentUpdate>(new CilEventChannel.DocumentUpdate(this, currentDocument));
			}
		}

		protected void DeleteBackupDocument()
		{
			Log("Remove backup document from device if any");
			MHPlayerPrefs.DeletePref("cil_backup");
		}

		#endregion
	}
}
