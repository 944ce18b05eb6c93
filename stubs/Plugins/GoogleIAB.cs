// Stand-in for the Prime31 Google in-app billing plug-in, a billing service that is not here: a
// plain stand-in that answers unpaid. Only a test's own call (AnswerPaidInTests) makes it answer
// paid. Consuming takes back a product that was bought.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GooglePurchaseState { Purchased, Canceled, Refunded }

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public GooglePurchaseState purchaseState;
    public long purchaseTime;
    public string purchaseToken;
    public string signature;

    public override string ToString() { return string.Format("{0} ({1}, {2})", productId, orderId, purchaseState); }
}

public static class GoogleIABManager
{
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Purchased(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void PurchaseFailed(string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(e); }
    internal static void Consumed(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
    internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
}

public static class GoogleIAB
{
    private static bool paid;
    private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

    public static void AnswerPaidInTests(bool answerPaid) { paid = answerPaid; }

    /// <summary>
    /// Raises its success or failure event before returning, whereas the plug-in answers later,
    /// once the store's purchase flow ends.
    /// </summary>
    public static void purchaseProduct(string sku)
    {
        if (!paid)
        {
            Debug.Log("Billing stand-in: " + sku + " is not paid");
            GoogleIABManager.PurchaseFailed("Billing stand-in: not paid");
            return;
        }
        // The signature is left empty, whereas a purchase from Google Play comes signed by the
        // store.
        var purchase = new GooglePurchase
        {
            orderId = Guid.NewGuid().ToString("N"),
            productId = sku,
            purchaseState = GooglePurchaseState.Purchased,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            purchaseToken = Guid.NewGuid().ToString("N"),
            signature = ""
        };
        owned.Add(purchase);
        GoogleIABManager.Purchased(purchase);
    }

    public static void consumeProduct(string sku)
    {
        var purchase = owned.FirstOrDefault(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
            return;
        }
        owned.Remove(purchase);
        GoogleIABManager.Consumed(purchase);
    }
}
