// Stand-in for prime31's Google billing plug-in, GoogleIAB (answers unpaid: products come from catalogue.json, no payment is ever taken).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Google Play billing. Queries list the queried products of catalogue.json (beside this file) and
/// the purchases recorded so far; a purchase fails unless a test recorded it beforehand. Results
/// come through GoogleIABManager's events on a later frame.
/// </summary>
public static class GoogleIAB
{
    private const string PackageName = "com.example.dirttrackin";

    private static readonly List<GoogleSkuInfo> Catalogue = JsonSerializer.Deserialize<List<GoogleSkuInfo>>(
        File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "GoogleIAB", "catalogue.json")),
        new JsonSerializerOptions { IncludeFields = true });

    private static readonly Dictionary<string, GooglePurchase> Purchases = new Dictionary<string, GooglePurchase>();

    static GoogleIAB()
    {
        Engine.Resetting += Purchases.Clear;
    }

    public static void enableLogging(bool shouldEnable)
    {
    }

    public static void init(string publicKey)
    {
        Engine.Post(GoogleIABManager.RaiseBillingSupported);
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
    }

    public static void queryInventory(string[] skus)
    {
        var purchases = Purchases.Values.ToList();
        var products = Catalogue.Where(p => skus.Contains(p.productId)).ToList();
        Engine.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, products));
    }

    public static void purchaseProduct(string sku)
    {
        GooglePurchase purchase;
        if (Purchases.TryGetValue(sku, out purchase))
        {
            Engine.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
        }
        else
        {
            Engine.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " not made: no payment can be taken here.", 1));
        }
    }

    /// <summary>
    /// FOR TESTS ONLY: records that productId was bought and paid for, as the store would after a
    /// checkout; the next queryInventory lists it and purchaseProduct(productId) succeeds. Kept in
    /// memory only. Nothing in the game or the host calls this.
    /// </summary>
    public static void RecordPurchaseForTest(string productId)
    {
        var purchase = new GooglePurchase
        {
            packageName = PackageName,
            productId = productId,
            purchaseState = GooglePurchase.GooglePurchaseState.Purchased
        };
        purchase.originalJson = JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "packageName", purchase.packageName },
            { "productId", purchase.productId },
            { "purchaseState", (int)purchase.purchaseState }
        });
        Purchases[productId] = purchase;
    }
}
