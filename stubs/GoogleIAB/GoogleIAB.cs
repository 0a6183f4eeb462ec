// Stand-in for the Google Play billing plug-in's GoogleIAB: answers unpaid. Billing is supported,
// the inventory owns nothing and every purchase fails; answers arrive at once through the events
// of GoogleIABManager. Only a test may make a product owned, with SetOwnedForTest.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    private static bool isLoggingEnabled;
    private static string ownedProductIdForTest;

    /// <summary>
    /// For tests only: the inventory reports this product as owned from now on (null: nothing).
    /// </summary>
    public static void SetOwnedForTest(string productId)
    {
        ownedProductIdForTest = productId;
    }

    public static void enableLogging(bool shouldEnable)
    {
        isLoggingEnabled = shouldEnable;
    }

    public static void init(string publicKey)
    {
        Log("init");
        GoogleIABManager.RaiseBillingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        Log("queryInventory " + string.Join(", ", skus));
        List<GooglePurchase> purchases = new List<GooglePurchase>();
        if (ownedProductIdForTest != null && System.Array.IndexOf(skus, ownedProductIdForTest) >= 0)
        {
            purchases.Add(new GooglePurchase(ownedProductIdForTest));
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(purchases, new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku)
    {
        Log("purchaseProduct " + sku);
        // 7: item already owned; 1: the user cancelled.
        if (sku == ownedProductIdForTest)
        {
            GoogleIABManager.RaisePurchaseFailed("Item already owned", 7);
        }
        else
        {
            GoogleIABManager.RaisePurchaseFailed("User cancelled", 1);
        }
    }

    private static void Log(string message)
    {
        if (isLoggingEnabled)
        {
            Debug.Log("GoogleIAB stand-in: " + message);
        }
    }
}
