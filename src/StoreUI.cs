/*
 * Wires the open-store and close-popup buttons while enabled, and shows or hides the store
 * background and its popup. Inventory is requested from StoreManagerAndroid once at Start and
 * again each time the store is shown. RefreshStoreState has each ItemForSale under this object
 * refresh its own details.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using BrireZo.DirtTrackin;

#pragma warning disable 0219, 0618

/// <summary>
/// Handles the store UI.
/// </summary>
public class StoreUI : MonoBehaviour
{
    public GameObject StoreBackground;

    public ItemForSale PurchaseTheClipTrackItem;
    public ItemForSale PurchaseSlideJobTrackItem;
    public ItemForSale PurchaseSniperSpeedwayTrackItem;
    public ItemForSale PurchaseCushinPushinTrackItem;
    public ItemForSale PurchaseAllTracksItem;

    public Button OpenStoreButton;
    public Button ClosePopupButton;

    public GameObject StorePopupGameObject;
    
    void OnEnable()
    {
        // Listeners are added here and removed in OnDisable, so each enable cycle attaches exactly
        // one handler per button.
        this.OpenStoreButton.onClick.AddListener(this.OnOpenShowStoreButtonClick);
        this.ClosePopupButton.onClick.AddListener(this.OnClosePopupButtonClick);
    }

    void Start()
    {
        StoreManagerAndroid.Instance.QueryInventory();
    }

    void OnDisable()
    {
        this.OpenStoreButton.onClick.RemoveListener(this.OnOpenShowStoreButtonClick);
        this.ClosePopupButton.onClick.RemoveListener(this.OnClosePopupButtonClick);
    }

    /// <summary>
    /// Shows or hides the store.
    /// </summary>
    /// <param name="state">If set to <c>true</c> show the store.</param>
    public void ShowStore(bool state)
    {
        this.StoreBackground.SetActive(state);

        if(state)
        {
            Debug.Log("Show store now.");
            StoreManagerAndroid.Instance.QueryInventory();
        }
    }

    /// <summary>
    /// Refreshs the store data.
    /// </summary>
    public void RefreshStoreState()
    {
        // GetComponentsInChildren includes only active objects by default, so items under an
        // inactive object are not refreshed.
        List<ItemForSale> allItemsForSale = this.GetComponentsInChildren<ItemForSale>().ToList();
        foreach(ItemForSale currentItem in allItemsForSale)
        {
            currentItem.RefreshStoreDetails();
        }
    }

    public void ShowStorePopup(bool state)
    {
        this.StorePopupGameObject.SetActive(state);
    }

    private void OnOpenShowStoreButtonClick()
    {
        this.ShowStore(true);
        this.ShowStorePopup(false);
    }

    private void OnClosePopupButtonClick()
    {
        this.ShowStorePopup(false);
    }
}
