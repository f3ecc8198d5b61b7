/*
 * Drives Unity IAP purchases and reports bought product ids through OnProductPurchased. The
 * constructor starts store initialization, and OnInitialized stores the controller and extensions
 * that Purchase, RestorePurchases and GetProduct need; before then those calls log and return, or
 * give a fallback. ProcessPurchase returns each store purchase as pending while the receipt
 * validator runs. AfterValidation then confirms it and notifies, confirms it without notifying
 * when the receipt is invalid, or leaves it pending when no check was made.
 */
using UnityEngine.Purchasing;
using System;

namespace FENBENOR.IAP
{
	public class Shop : IStoreListener
	{
		private ILogger _logger;
		private IReceiptValidator _receiptValidator;
		private IStoreController _storeController;
		private IExtensionProvider _extensionsProvider;
		private IPurchaseRestorer _purchaseRestorer;

		/// <summary>
		/// Starts with an empty handler, so raising the event never meets a null delegate.
		/// </summary>
		public event Action<string> OnProductPurchased = (a) => {};

		public Shop(ShopProducts products, IReceiptValidator receiptValidator, IPurchaseRestorer purchaseRestorer, ILogger logger)
		{
			_logger = logger;
			_receiptValidator = receiptValidator;
			_purchaseRestorer = purchaseRestorer;
			UnityPurchasing.Initialize(this, products.Builder);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_logger.Log("OnInitialized.");
			_storeController = controller;
			_extensionsProvider = extensions;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			_logger.Log(string.Format("OnInitializeFailed: {0}", error));
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			var id = product.definition.id;
			_logger.Log(string.Format("OnPurchaseFailed: {0}, reason: {1}", id, reason));
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			_receiptValidator.Validate(args.purchasedProduct, AfterValidation);
			// Pending keeps the purchase open until AfterValidation calls ConfirmPendingPurchase.
			return PurchaseProcessingResult.Pending;
		}

		private bool Initialized()
		{
			return _storeController != null && _extensionsProvider != null;
		}

		public void Purchase(string id)
		{
			if(Initialized() == false)
			{
				_logger.Log("Buy cancelled. Shop not initialized.");
				return;
			}

			var product = _storeController.products.WithID(id);

			if(product == null)
			{
				_logger.Log(string.Format("Product not found: {0}", id));
				return;
			}

			// An owned non-consumable or subscription is reported as purchased again without going
			// to the store.
			if(IsOwnedNonConsumable(product))
			{
				_logger.Log(string.Format("Product already owned {0}", id));
				NotifyPurchased(product.definition.id);
				return;
			}

			// A product that is not available to purchase is skipped without a log.
			if(product.availableToPurchase)
			{
				_logger.Log(string.Format("Purchasing: {0}", id));
				_storeController.InitiatePurchase(id);
			}
		}

		private bool IsOwnedNonConsumable(Product product)
		{
			return
				product.availableToPurchase &&
				product.hasReceipt &&
				(product.definition.type == ProductType.NonConsumable || product.definition.type == ProductType.Subscription);
		}

		public void RestorePurchases(Action<bool> callback)
		{
			if(Initialized())
			{
				_purchaseRestorer.RestorePurchases(_extensionsProvider, callback);
			}
			else
			{
				_logger.Log("Restore cancelled. Shop not initialized.");
			}
		}

		private void AfterValidation(ValidationStatus status)
		{
			var product = status.Product;
			var productDef = product.definition;

			if(status.PerformedValidation && status.ReceiptValid)
			{
				_logger.Log("Receipt validation successful");
				_storeController.ConfirmPendingPurchase(product);
				NotifyPurchased(productDef.id);
			}
			else if(status.PerformedValidation && !status.ReceiptValid)
			{
				_logger.Log("Receipt invalid");
				// Confirming an invalid receipt closes the pending purchase without granting the
				// product.
				_storeController.ConfirmPendingPurchase(product);
			}
			else
			{
				// With no ConfirmPendingPurchase call, the purchase stays pending in the store.
				_logger.Log("Receipt validation failed");
			}
		}

		private void NotifyPurchased(string productId)
		{
			OnProductPurchased(productId);
		}

		public ShopProduct GetProduct(string id)
		{
			// An uninitialized shop or an unknown id gets a placeholder entry that is not owned,
			// not purchasable and priced at zero US dollars.
			var product = Initialized() ? _storeController.products.WithID(id) : null;

			if(product != null)
			{
				// Owned is taken from hasReceipt alone, whatever the product type.
				return new ShopProduct
				{
					Id = id,
					Owned = product.hasReceipt,
					AvailableToPurchase = product.availableToPurchase,
					CurrencyPrice = product.metadata.localizedPriceString,
					CurrencyAmount = product.metadata.localizedPrice,
					CurrencyCode = product.metadata.isoCurrencyCode
				};
			}
			else
			{
				return new ShopProduct
				{
					Id = id,
					Owned = false,
					AvailableToPurchase = false,
					CurrencyPrice = "$0",
					CurrencyAmount = 0m,
					CurrencyCode = "USD"
				};
			}
		}
	}
}
