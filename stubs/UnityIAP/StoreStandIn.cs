// Stand-in for the app store behind Unity IAP: every purchase is declined unless a test itself calls PayForTests(true).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public static class StoreStandIn
	{
		static bool pays;

		/// <summary>Test hook, for a test's own call only: true makes purchases answer paid with a
		/// Google-style receipt; false (the start state) declines them.</summary>
		public static void PayForTests(bool pay)
		{
			pays = pay;
			Debug.Log("[IAP stand-in] purchases now " + (pay ? "paid (test)" : "declined"));
		}

		// The store the game talks to after Initialize: controller, extensions and Google Play configuration in one.
		internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
		{
			IStoreListener listener;
			Product pending;
			Action<Product> deferredListener;
			public ProductCollection products { get; private set; }

			internal void Open(IStoreListener listener, List<ProductDefinition> definitions)
			{
				this.listener = listener;
				// No store console here: prices are those Unity's editor fake store gives.
				products = new ProductCollection(definitions.Select(d => new Product(d,
					new ProductMetadata("$0.01", "Fake title for " + d.id, "Fake description for " + d.id, "USD", 0.01m))));
			}

			public void SetPublicKey(string key) => Debug.Log("[IAP stand-in] Google Play public key set");
			public void RegisterPurchaseDeferredListener(Action<Product> callback) => deferredListener = callback;
			public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

			public void InitiatePurchase(Product product)
			{
				if (product == null)
				{
					Debug.LogError("[IAP stand-in] Trying to purchase a null Product");
					return;
				}
				if (!products.all.Contains(product) || !product.availableToPurchase)
				{
					StandIns.Later.Run(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (pending != null)
				{
					StandIns.Later.Run(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				pending = product;
				bool paid = pays;
				Debug.Log("[IAP stand-in] purchase " + product.definition.id + (paid ? ": paid (test)" : ": declined"));
				StandIns.Later.Run(() =>
				{
					if (!paid)
					{
						pending = null;
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					WriteReceipt(product);
					if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
						pending = null;
				});
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product != null && product == pending)
					pending = null;
			}

			// Unity IAP's unified receipt of a Google Play purchase: Payload holds the purchase json and its signature.
			static void WriteReceipt(Product product)
			{
				string orderId = "GPA." + Digits(4) + "-" + Digits(4) + "-" + Digits(4) + "-" + Digits(5);
				string json = JsonConvert.SerializeObject(new
				{
					orderId,
					productId = product.definition.storeSpecificId,
					purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					purchaseState = 0,
					purchaseToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant()
				});
				// Not signed by any store key: a real validation must refuse it.
				string signature = Convert.ToBase64String(RandomNumberGenerator.GetBytes(256));
				string payload = JsonConvert.SerializeObject(new { json, signature });
				product.transactionID = orderId;
				product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = orderId, Payload = payload });
			}

			static string Digits(int count) => string.Concat(Enumerable.Range(0, count).Select(_ => RandomNumberGenerator.GetInt32(10)));
		}
	}
}
