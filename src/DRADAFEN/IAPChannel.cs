using System;
using Jalbelio.Events;

namespace DRADAFEN
{
	/// <summary>
	/// Purchases of packages: a purchase starts with PurchaseStart and ends with PurchaseEnd and its
	/// result; PackagesStatus calls back once the store's details of the packages are known.
	/// </summary>
	public class IAPChannel : GameEvent
	{
		public class PurchaseStart : IAPChannel
		{
			public CurrencyPackage package;

			public PurchaseStart(CurrencyPackage package)
			{
				this.package = package;
			}
		}

		public class PurchaseEnd : IAPChannel
		{
			public CurrencyPackage package;
			public PurchaseResult result;

			public PurchaseEnd(CurrencyPackage package, PurchaseResult result)
			{
				this.package = package;
				this.result = result;
			}
		}

		public class PackagesStatus : IAPChannel
		{
			public object owner;
			public Action callback;

			public PackagesStatus(object owner, Action callback)
			{
				this.owner = owner;
				this.callback = callback;
			}
		}
	}
}
