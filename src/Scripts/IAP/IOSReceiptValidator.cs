/*
 * Checks App Store receipts against a server and reports the result through a callback. Validate
 * builds the request URI from the transaction id, decodes the receipt payload from Base64 and
 * posts the raw bytes as an octet stream. A coroutine on the shared runner then waits and maps the
 * X-STATUS-CODE header: 200 is checked and valid, 400 is checked and invalid, and anything else,
 * including a missing header, means no check was made.
 */
using UnityEngine.Purchasing;
using FENBENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENBENOR.IAP
{
	public sealed class IOSReceiptValidator : IReceiptValidator
	{
		private const int STATUS_RECEIPT_VALID = 200;
		private const int STATUS_RECEIPT_INVALID = 400;
		private const string STATUS_RESPONSE_HEADER = "X-STATUS-CODE";

		private IUriBuilder _uriBuilder;
		private Coroutines _coroutines;
		private Dictionary<string, string> _requestHeaders;

		public IOSReceiptValidator(IUriBuilder uriBuilder, Coroutines coroutines)
		{
			_uriBuilder = uriBuilder;
			_coroutines = coroutines;
			// One header dictionary is built here and reused by every request.
			_requestHeaders = new Dictionary<string, string>() { { "Content-Type", "application/octet-stream" } };
		}

		public void Validate(Product product, Action<ValidationStatus> onValidation)
		{
			string requestUri = _uriBuilder.Build(product.transactionID);
			string payload = JsonUtility.FromJson<Receipt>(product.receipt).Payload;
			// Convert.FromBase64String throws FormatException when the payload is not valid
			// Base64.
			byte[] requestData = Convert.FromBase64String(payload);

			WWW request = new WWW(requestUri, requestData, _requestHeaders);
			ValidationStatus status = new ValidationStatus(product);
			_coroutines.StartCoroutine(WaitForWWW(request, status, onValidation));
		}

		private bool HasStatus(Dictionary<string, string> headers, int status)
		{
			if(!headers.ContainsKey(STATUS_RESPONSE_HEADER))
			{
				return false;
			}

			// A non-integer header value makes int.Parse throw before onValidation is called.
			int responseCode = int.Parse(headers[STATUS_RESPONSE_HEADER]);
			return responseCode == status;
		}

		private IEnumerator WaitForWWW(WWW request, ValidationStatus status, Action<ValidationStatus> onValidation)
		{
			yield return request;
			Dictionary<string, string> responseHeaders = request.responseHeaders;

			if(HasStatus(responseHeaders, STATUS_RECEIPT_VALID))
			{
				status.PerformedValidation = true;
				status.ReceiptValid = true;
			}
			else if(HasStatus(responseHeaders, STATUS_RECEIPT_INVALID))
			{
				status.PerformedValidation = true;
				status.ReceiptValid = false;
			}
			else
			{
				status.PerformedValidation = false;
				status.ReceiptValid = false;
			}

			onValidation(status);
		}
	}
}
