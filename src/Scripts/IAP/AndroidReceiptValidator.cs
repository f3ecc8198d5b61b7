/*
 * Checks Google Play receipts against a server and reports the result through a callback. Validate
 * unpacks the purchase's receipt JSON down to the signed purchase data and its signature, posts
 * them as JSON to the base URI, and starts a coroutine on the shared runner. WaitForWWW waits for
 * the response, logs its status header and maps that header onto a ValidationStatus: 200 means
 * checked and valid, 400 means checked and invalid, and anything else, including a missing header,
 * means no check was made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FENBENOR.IAP
{
	public class AndroidReceiptValidator : IReceiptValidator
	{
		private const int STATUS_RECEIPT_VALID = 200;
		private const int STATUS_RECEIPT_INVALID = 400;
		private const string STATUS_RESPONSE_HEADER = "X-STATUS-CODE";

		private Coroutines _coroutines;
		private string _baseURI;
		private ILogger _logger;

		public AndroidReceiptValidator(string baseURI, Coroutines coroutines, ILogger logger)
		{
			_logger = logger;
			_baseURI = baseURI;
			_coroutines = coroutines;
		}

		public void Validate(Product product, Action<ValidationStatus> onValidation)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", "application/json");

			// The receipt is unpacked in three layers: the store receipt's Payload is itself JSON
			// holding json and signature, and that json string in turn holds purchaseState.
			Receipt receipt = JsonUtility.FromJson<Receipt>(product.receipt);
			string payload = receipt.Payload;
			var receiptAndroid = JsonUtility.FromJson<ReceiptAndroid>(payload);
			var receiptAndroidJson = JsonUtility.FromJson<ReceiptAndroidJSON>(receiptAndroid.json);
			// The raw json string is sent as is, next to its signature; responseCode carries the
			// purchaseState value from the parsed json.
			var message = new ReceiptAndroidMessage() {
				receipt = receiptAndroid.json,
				signature = receiptAndroid.signature,
				responseCode = receiptAndroidJson.purchaseState
			};

			byte[] requestData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(message));

			_logger.Log("sending request to " + _baseURI);

			// WWW sends a POST when it is given body data.
			WWW request = new WWW(_baseURI, requestData, headers);
			ValidationStatus status = new ValidationStatus(product);
			_coroutines.StartCoroutine(WaitForWWW(request, status, onValidation));
		}


		private bool HasStatus(Dictionary<string, string> headers, int status)
		{
			if(!headers.ContainsKey(STATUS_RESPONSE_HEADER))
			{
				return false;
			}

			// A header value that is not an integer makes int.Parse throw, which ends the
			// coroutine before onValidation runs.
			int responseCode = int.Parse(headers[STATUS_RESPONSE_HEADER]);
			return responseCode == status;
		}

		private IEnumerator WaitForWWW(WWW request, ValidationStatus status, Action<ValidationStatus> onValidation)
		{
			_logger.Log("waiting validation response");
			yield return request;
			_logger.Log("received response");
			Dictionary<string, string> responseHeaders = request.responseHeaders;

			if(responseHeaders.ContainsKey(STATUS_RESPONSE_HEADER))
			{
				_logger.Log("Status header: " + responseHeaders[STATUS_RESPONSE_HEADER]);
				_logger.Log("Error: " + request.error);
			}
			else
			{
				_logger.Log("response headers does not have status");
				_logger.Log("Error: " + request.error);
			}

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
