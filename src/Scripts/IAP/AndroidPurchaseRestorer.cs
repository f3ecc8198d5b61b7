/*
 * Fills the purchase restore step on Android with a method that does nothing.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace FENBENOR.IAP
{
	public class AndroidPurchaseRestorer : IPurchaseRestorer
	{
		// Unity IAP automatically does this
		public void RestorePurchases(IExtensionProvider extensions, Action<bool> callback)
		{
		}
	}
}
