/*
 * Builds the Unity IAP configuration from product definitions, registering each product under its
 * id and type with separate Apple App Store and Google Play store ids.
 */
using UnityEngine.Purchasing;
using System.Collections.Generic;

namespace FENBENOR.IAP
{
	public class ShopProducts
	{
		public ShopProducts(ICollection<ShopProductDef> products)
		{
			Builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			foreach(var p in products)
			{
				Builder.AddProduct(p.Id, p.Type, new IDs
				{
					{ p.AppleId, "AppleAppStore" },
					{ p.GoogleId, "GooglePlay" }
				});
			}
		}

		public ConfigurationBuilder Builder { get; private set; }
	}
}
