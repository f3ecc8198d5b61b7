/*
 * Reports every receipt as checked and valid, calling back at once without any request.
 */
using System;
using UnityEngine.Purchasing;

namespace FENBENOR.IAP
{
	public class EmptyReceiptValidator : IReceiptValidator
	{
		public void Validate(Product product, Action<ValidationStatus> onValidation)
		{
			var status = new ValidationStatus(product);
			status.PerformedValidation = true;
			status.ReceiptValid = true;
			onValidation(status);
		}
	}
}
