// Stand-in for prime31's GooglePurchase and GoogleSkuInfo (billing records).
/// <summary>A bought product.</summary>
public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased }

    public string packageName;
    public string productId;
    public GooglePurchaseState purchaseState;
    public string originalJson;

    public override string ToString()
    {
        return originalJson;
    }
}

/// <summary>A product on sale, as catalogue.json lists it.</summary>
public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string price;
    public string priceCurrencyCode;
    public string description;
}
