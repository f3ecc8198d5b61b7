/*
 * Restores iOS purchases through the Apple store extension, which reports success or failure to
 * the callback.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace FENBENOR.IAP
{
	public class IOSPurchaseRestorer : IPurchaseRestorer
	{
		public void RestorePurchases(IExtensionProvider extensions, Action<bool> callback)
		{
			var apple = extensions.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions(callback);
		}
	}
}
