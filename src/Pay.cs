using UnityEngine;

/// <summary>
/// Buying gems with real money through Google Play billing (GoogleIAB). The shop sets count (the
/// gems bought), flagId (the treasure item, ba0001…) and isBuying, then calls PayByGoogle. A
/// finished purchase goes to the server with its receipt (Map.SubmitSuccessByGooglePay →
/// treasureReq), whose treasureResp adds the gems and consumes the product (Connection); a failed
/// or cancelled one ends here.
/// </summary>
public class Pay
{
	public static bool isBuying = false;			//是否正在购买
	public static int count = 0;					//购买的宝石数量
	public static string flagId = string.Empty;		//购买的宝石类型

	private static string productId = string.Empty;	//正在购买的商品
	private static bool isListening = false;

	public static void PayByGoogle(string productId)
	{
		// The billing events are static, so they are listened to once.
		if (!isListening)
		{
			GoogleIAB.purchaseSucceededEvent += PurchaseSucceeded;
			GoogleIAB.purchaseFailedEvent += PurchaseFailed;
			isListening = true;
		}

		Pay.productId = productId;
		GoogleIAB.purchaseProduct(productId);
	}

	static void PurchaseSucceeded(string purchaseJson, string signature)
	{
		// The product is consumed once the server has confirmed it (treasureResp).
		Map.PurchaseID = productId;
		Map.SubmitSuccessByGooglePay(productId, purchaseJson, signature, flagId);
	}

	static void PurchaseFailed(string error)
	{
		Debug.LogWarning("Pay : purchase of " + productId + " failed : " + error);
		isBuying = false;
	}
}
