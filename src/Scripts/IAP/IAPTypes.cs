/*
 * Contracts and data shapes for in-app purchases: interfaces for validating receipts, restoring
 * purchases and building validation URIs, a store-independent product definition and product
 * state, and serializable receipt classes.
 */
using System;
using UnityEngine.Purchasing;

namespace FENBENOR.IAP
{
	public interface IReceiptValidator
	{
		void Validate(Product product, Action<ValidationStatus> onValidation);
	}

	public interface IPurchaseRestorer
	{
		void RestorePurchases(IExtensionProvider extensions, Action<bool> callback);
	}

	public interface IUriBuilder
	{
		string Build(string transactionId);
	}

	/// <summary>
	/// A struct, so each assignment copies it, and changing a copy leaves the original unchanged.
	/// </summary>
	public struct ShopProduct
	{
		public string Id { get; set; }
		public bool Owned { get; set; }
		public bool AvailableToPurchase { get; set; }
		public string CurrencyPrice { get; set; }
		public decimal CurrencyAmount { get; set; }
		public string CurrencyCode { get; set; }
	}

	public class ShopProductDef
	{
		public string Id { get; set; }
		public ProductType Type { get; set; }
		public string AppleId { get; set; }
		public string GoogleId { get; set; }
	}

	// Unity IAP's receipt: the store's own receipt is its Payload.
	[Serializable]
	public class Receipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	/// <summary>
	/// When these types are read with Unity's JsonUtility, the public field names must match the
	/// JSON keys exactly, including case.
	/// </summary>
	[Serializable]
	public class ReceiptAndroid
	{
		public string json;
		public string signature;
	}

	[Serializable]
	public class ReceiptAndroidJSON
	{
		public int purchaseState;
	}

	[Serializable]
	public class ReceiptAndroidMessage
	{
		public string receipt;
		public string signature;
		public int responseCode;
	}
}
