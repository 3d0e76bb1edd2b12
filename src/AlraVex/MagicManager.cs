using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using static AlraVex.MHNavigationChannel;
using Jalbelio.Base;
using Jalbelio.Currencies;
using static Jalbelio.Currencies.CurrenciesChannel;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;
using static Jalbelio.Navigation.NavigationChannel;

namespace AlraVex
{
	/// <summary>
	/// Keeps the magic balance in player prefs under magicQuantityKey. A stored -1 means the
	/// balance was never set.
	/// </summary>
	public class MagicManager : MHModel
	{
		public const string magicQuantityKey = "ppKeyMagicQuantity";

		private FreeMagicCooldown cooldown;

		/// <summary>
		/// The module class instance that holds all the settings
		/// </summary>
		private MagicMHModule module;

		// starting magic quantity
		private int startingMagicQuantity = 5;

		// -- CONSTRUCTORS --
		public MagicManager() : base()
		{
			// grab the module for easy access later
			module = GetMHModule<MagicMHModule>();

			// The module value replaces the default of 5.
			startingMagicQuantity = module.install_quantity.AsInt;

			// any old file?
			CheckOldMagicFile();

			// Listeners are attached before the instance is published, so receivers can use it
			// right away.
			AttachListeners();

			EventBus.Instance.Publish<ProviderRequestAsync<MagicManager>>(new ProviderRequestAsync<MagicManager>(this));
		}

		public void AttachListeners()
		{
			// Add listener to check for magic
			EventBus.Instance.AddListener<CheckAvailableCurrency<Currency.Magic>>(this, AtVerifyMagic);

			// Add listener to update magic
			EventBus.Instance.AddListener<UpdateCurrencyQuantity<Currency.Magic>>(this, AtUpdateMagic);

			// Add listener to get magic amount
			EventBus.Instance.AddListener<GetAvailableCurrency<Currency.Magic>>(this, AtGetMagic);

			// Add listener to get magic amount
			EventBus.Instance.AddListener<GetAvailableCurrencyByName>(this, AtGetMagicByName);

			// The debug menu's info panel shows the balance and the daily free cooldown
			EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, AtDebugMenuEnabled);
			EventBus.Instance.AddListener<RewardWasClaimed<FreeMagicCooldown>>(this, (e) => AtDebugMenuEnabled(null));
		}

		// -- LISTENERS --
		private void AtVerifyMagic(CheckAvailableCurrency<Currency.Magic> e)
		{
			if (e.callback != null)
			{
				e.callback(CheckAvailableMagic());
			}
			else
			{
				CheckAvailableMagic();
			}
		}

		private void AtUpdateMagic(UpdateCurrencyQuantity<Currency.Magic> updateEv)
		{
			AddMagic(updateEv.quantity, updateEv.source);

			if (updateEv.callback != null)
			{
				updateEv.callback(GetAvailableMagic());
			}
		}

		private void AtGetMagic(GetAvailableCurrency<Currency.Magic> getEv)
		{
			getEv.callback(GetAvailableMagic());
		}

		private void AtGetMagicByName(GetAvailableCurrencyByName ev)
		{
			if (ev.currency == CurrencyName.Magic)
			{
				if (ev.callback != null)
				{
					ev.callback(GetAvailableMagic());
				}
			}
		}

		private void AtDebugMenuEnabled(DebugChannel.EnabledMenu e)
		{
			EventBus.Instance.Publish(new DebugChannel.MagicBalance(GetAvailableMagic()));
			if (GetDailyCooldown() != null)
			{
				EventBus.Instance.Publish(new DebugChannel.DailyCooldown(GetDailyCooldown().GetSecondsLeft()));
			}
		}

		// check if there's enough magic to spend
		private bool CheckAvailableMagic()
		{
			int availableMagic = GetAvailableMagic();
			// Zero or below counts as empty. The shop opens as a side effect, and the caller gets
			// false.
			if (availableMagic <= 0)
			{
				// if not enough magic available, open magic shop in the nav channel
				MagicShopMetaScreen magicScreen = new MagicShopMetaScreen();
				EventBus.Instance.Publish<Jalbelio.Navigation.NavigationChannel.Open>(new Jalbelio.Navigation.NavigationChannel.Open(magicScreen));

				return false;
			}

			return true;
		}

		public FreeMagicCooldown GetDailyCooldown()
		{
			try
			{
				// Created on first request, and only while the daily free grant is active;
				// otherwise this returns null. Exceptions are logged and null is returned.
				if (cooldown == null && module.IsFreeDailyActive())
				{
					cooldown = new FreeMagicCooldown();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}

			return cooldown;
		}

		private void RemoveListeners()
		{
			EventBus.Instance.RemoveAllListeners(this);
		}

		#region Private

		private sealed class OldMagicFileBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// Only an int may come out of the old file; any other type throws and is logged
				// below.
				if (typeName == typeof(int).FullName)
					return typeof(int);

				throw new SerializationException("Unexpected type in old magic save file: " + typeName);
			}
		}

		protected void CheckOldMagicFile()
		{
			string oldMagicFileName = "/magicHelper";
			// Older saves kept the balance as a single binary-serialized int in this file.
			if (File.Exists(StoragePath.persistentDataPath + oldMagicFileName))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new OldMagicFileBinder();
				FileStream file = File.Open(StoragePath.persistentDataPath + oldMagicFileName, FileMode.Open);
				try 
				{
					int val = (int)bf.Deserialize(file);

					// old magic found - move it to player prefs
					if ((int)MHPlayerPrefs.GetPref(PrefType.INT, magicQuantityKey, -1) == -1)
					{
						MHPlayerPrefs.SetPref(PrefType.INT, magicQuantityKey, val);
						if (enabledLogging)
							Logger.Warn("MagicManager : Found old magic save file, moved to player prefs!");

						// close file & destroy old magic save
						file.Close();
						// The stream is closed before deleting. The Close below repeats it, which
						// FileStream allows.
						File.Delete(StoragePath.persistentDataPath + oldMagicFileName);
					}
					else
					{
						Logger.Warn("MagicManager : Found old magic save file, tried to save to playerprefs but magic value already present!");
					}
				}
				catch(Exception e)
				{
					Logger.Exception(e);
				}

				file.Close();
			}
		}

		protected void AddMagic(int quantity, CurrencyUpdateSource source)
		{
			// get magic file
			int currentMagic = GetAvailableMagic();
			int oldMagic = currentMagic;
			currentMagic += quantity;
			// The result never drops below zero; for example, 3 + (-10) is stored as 0.
			currentMagic = Mathf.Max(0, currentMagic);

			// set the quantity in playerprefs
			MHPlayerPrefs.SetPref(PrefType.INT, magicQuantityKey, currentMagic);
			EventBus.Instance.Publish(new DebugChannel.MagicBalance(currentMagic));

			// trigger event that magic has been updated
			try
			{
				// An exception from a listener is logged, and the new value stays stored.
				EventBus.Instance.Publish<CurrencyQuantityHasBeenUpdated<Currency.Magic>>(new CurrencyQuantityHasBeenUpdated<Currency.Magic>(oldMagic, currentMagic, source));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public int GetAvailableMagic()
		{
			// -1 is the unset sentinel, so a stored -1 is also treated as unset.
			int storedMagic = (int)MHPlayerPrefs.GetPref(PrefType.INT, magicQuantityKey, -1);
			if (storedMagic != -1)
			{
				return storedMagic;
			}
			else
			{
				// NOTE: storedMagic is -1 if not set, we have to set the value of our initial refill here AND issue event
				startingMagicQuantity = Mathf.Max(0, startingMagicQuantity);
				// The starting amount is saved on first read, so it is granted once. The event
				// reports 0 going to that amount.
				MHPlayerPrefs.SetPref(PrefType.INT, magicQuantityKey, startingMagicQuantity);

				// trigger event that magic has been updated
				try
				{
					EventBus.Instance.Publish<CurrencyQuantityHasBeenUpdated<Currency.Magic>>(new CurrencyQuantityHasBeenUpdated<Currency.Magic>(0, startingMagicQuantity, CurrencyUpdateSource.StartingAmount));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

				// send back value
				return startingMagicQuantity;
			}
		}

		#endregion
	}
}
