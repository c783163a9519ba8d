// Stand-in for the Google Play in-app billing plug-in (GoogleIAB and its events): no store is reached. A purchase
// answers at once, unpaid: purchaseFailedEvent. Only a test may let purchases succeed (SetPurchaseResultForTest);
// then purchaseSucceededEvent brings the purchase's JSON and an empty signature (nothing signs it), and the
// product stays owned, so it can't be bought again, until consumeProduct.
using System;
using System.Collections.Generic;
using LitJson;

public class GoogleIAB
{
	// (purchase JSON, signature)
	public static event Action<string, string> purchaseSucceededEvent;
	// (error)
	public static event Action<string> purchaseFailedEvent;

	static bool paid;
	static List<string> owned = new List<string>();

	public static void purchaseProduct(string sku)
	{
		if (!paid)
		{
			Failed("Purchase not paid: " + sku);
			return;
		}
		if (owned.Contains(sku))
		{
			Failed("Item already owned: " + sku);
			return;
		}
		owned.Add(sku);

		JsonData purchase = new JsonData();
		purchase["orderId"] = Guid.NewGuid().ToString("N");
		purchase["productId"] = sku;
		purchase["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		purchase["purchaseState"] = 0;
		Action<string, string> handler = purchaseSucceededEvent;
		if (handler != null)
		{
			handler(purchase.ToJson(), string.Empty);
		}
	}

	// Uses up a bought product, so that it can be bought again.
	public static void consumeProduct(string sku)
	{
		owned.Remove(sku);
	}

	// For tests only: whether purchases from now on are paid.
	public static void SetPurchaseResultForTest(bool paid)
	{
		GoogleIAB.paid = paid;
	}

	static void Failed(string error)
	{
		Action<string> handler = purchaseFailedEvent;
		if (handler != null)
		{
			handler(error);
		}
	}
}
