// Stand-in for the Windows Store billing plugin (WinStorePlugin, not rebuilt): answers as a device without a store account:
// not initialised, no products, purchases unpaid. Only a test may fill IsInitialized, Products or Unfulfilled.
using System;
using System.Collections.Generic;

namespace WinStorePlugin
{
	public class ProductDetails
	{
		public string ProductId;
		public string Price;
	}

	public class ProductDetailsList
	{
		public List<ProductDetails> Products = new List<ProductDetails>();
	}

	public class PurchaseResult
	{
		public string TransactionId;
		public string ProductId;
		public string Receipt;
		public bool PurchaseComplited;
	}

	public class PurchaseResultList
	{
		public List<PurchaseResult> Purchases = new List<PurchaseResult>();
	}

	public static class WinBillingWrapper
	{
		public static bool IsInitialized { get; set; }
		public static readonly List<ProductDetails> Products = new List<ProductDetails>();
		public static readonly List<PurchaseResult> Unfulfilled = new List<PurchaseResult>();

		public static void Buy(string productId, Action<PurchaseResult> callback) =>
			callback?.Invoke(new PurchaseResult { ProductId = productId, PurchaseComplited = false });

		public static void ConsumePurchase(string productId, string transactionId) =>
			Unfulfilled.RemoveAll(p => p.ProductId == productId && p.TransactionId == transactionId);

		public static void FillProductsInfo(Action<ProductDetailsList> callback, List<string> productIds)
		{
			var list = new ProductDetailsList();
			list.Products.AddRange(IsInitialized ? Products.FindAll(p => productIds.Contains(p.ProductId)) : new List<ProductDetails>());
			callback?.Invoke(list);
		}

		public static void GetUnfulfilled(Action<PurchaseResultList> callback)
		{
			var list = new PurchaseResultList();
			list.Purchases.AddRange(Unfulfilled);
			callback?.Invoke(list);
		}
	}
}
