/*
 * Runs one store entry's UI. The entry's own button and a separate purchase button both start an
 * Android purchase for the configured SKU. RefreshStoreDetails fills in the price, name and owned
 * state once the store manager has product data. Listeners are added on enable and removed on
 * disable, so repeated activation never stacks duplicate handlers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemForSale : MonoBehaviour
{
    public Text ItemName;
    public Text PriceText;
    public Button PurchaseButton;
    private Button _itemButton;

    public DirtTrackinConstants.AndroidSKUs AndroidSKUInstance;
    public DirtTrackinConstants.AppStoreSKUs AppStoreSKUInstance;

    private void Awake()
    {
        // Cached here because OnEnable runs after Awake and needs the Button on this same
        // GameObject.
        _itemButton = GetComponent<Button>();
    }

    private void OnEnable()
    {
        _itemButton.onClick.AddListener(OnPurchaseClick);
        PurchaseButton.onClick.AddListener(OnPurchaseClick);
    }

    private void OnDisable()
    {
        _itemButton.onClick.RemoveListener(OnPurchaseClick);
        PurchaseButton.onClick.RemoveListener(OnPurchaseClick);
    }

    private void OnPurchaseClick()
    {
        // Only the Android SKU is passed on, whichever of the two buttons was clicked.
        Debug.Log(string.Format("Clicked {0} to purchase {1}", name, AndroidSKUInstance));
        StoreManagerAndroid.Instance.PurchaseProduct(AndroidSKUInstance);

    }

    public void RefreshStoreDetails()
    {
        Debug.Log("ItemForSale - Refresh details on item " + AndroidSKUInstance);
        StartCoroutine(WaitAndRefreshItemDetails());
    }

    private IEnumerator WaitAndRefreshItemDetails()
    {
        // Polls every half second until the manager reports data ready and a non-null product
        // list. As a coroutine on this component, the wait stops if the object is deactivated.
        while (!StoreManagerAndroid.Instance.AreAndroidProductsDataAvailable || StoreManagerAndroid.Instance.AvailableProducts == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        foreach (GoogleSkuInfo skuInfo in StoreManagerAndroid.Instance.AvailableProducts)
        {
            // Matches the enum member's name against the store product id.
            if (skuInfo.productId == AndroidSKUInstance.ToString())
            {
                // An owned item shows "Owned" and locks both buttons, while an unowned one shows
                // the store price and unlocks them, so a refresh can switch either way.
                if (StoreManagerAndroid.Instance.HasPurchasedSKU(AndroidSKUInstance))
                {
                    PriceText.text = "Owned";
                    _itemButton.interactable = false;
                    PurchaseButton.interactable = false;
                    Debug.Log(string.Format("Found match on {0} and its PURCHASED. {1}, {2}.", AndroidSKUInstance, _itemButton.interactable, PurchaseButton.interactable));
                }

                else
                {
                    PriceText.text = skuInfo.price;
                    _itemButton.interactable = true;
                    PurchaseButton.interactable = true;
                    Debug.Log(string.Format("Found match on {0} but its NOT-PURCHASED. {1}, {2}.", AndroidSKUInstance, _itemButton.interactable, PurchaseButton.interactable));
                }
                

                // Keeps all but the last 14 characters of the store title; a 20-character title
                // keeps its first 6.
                ItemName.text = skuInfo.title.Substring(0, skuInfo.title.Length - 14);
            }
        }
    }
}
