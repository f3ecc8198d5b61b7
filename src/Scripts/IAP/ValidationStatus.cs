/*
 * Records, for one product, whether validation ran and whether the receipt passed; as a struct it
 * is passed by copy.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace FENBENOR.IAP
{
	public struct ValidationStatus
	{
		/// <summary>
		/// this() assigns every field first, which a struct constructor needs before it can set an
		/// auto-property.
		/// </summary>
		public ValidationStatus(Product product) : this()
		{
			Product = product;
		}

		public Product Product { get; private set; }
		public bool PerformedValidation { get; set; }
		public bool ReceiptValid { get; set; }
	}
}
