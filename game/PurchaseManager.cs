/*
 * Wraps the GoogleIAB billing plugin for a single purchasable item. The singleton subscribes to
 * GoogleIABManager's static events in its constructor. Initialize starts billing setup, and when
 * billing is supported the manager queries inventory for a fixed item, so the caller's
 * initialization callback reports the result of that query. PurchaseItem then buys the item that
 * query selected. Each callback waits in a field until its event fires it, and AlreadyPurchased
 * reports whether the query found an owned purchase with the item's product id.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using ValdeFen.GameBoost;
/// <summary>
/// Pairs a store product id with a price; only the id is sent to the plugin here.
/// </summary>
public class GRPurchasableItem
{
    public string googleId;
    public float price;

    public GRPurchasableItem(string googleId, float price)
    {
        this.googleId = googleId;
        this.price = price;
    }
}

public class GRPurchaseManager
{
    /// <summary>
    /// Key passed to GoogleIAB.init when billing setup starts.
    /// </summary>
    private const string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    
    /// <summary>
    /// Each pending callback is held alone; a second request made before the event arrives replaces
    /// the first callback.
    /// </summary>
    private System.Action<bool> _onInitializationCompleted;
    private System.Action<bool> _onPurchasableItemsLoaded;
    private System.Action<bool> _onPurchaseCompleted;

    private GRPurchasableItem _purchasingItem;
    /// <summary>
    /// Set by a successful inventory query that contains the item; cleared by Initialize.
    /// </summary>
    private bool _alreadyPurchased;
    /// <summary>
    /// Set only by billingSupportedEvent; LoadPurchasableItems and PurchaseItem do nothing but log
    /// an error until then.
    /// </summary>
    private bool _isInitialized;

    #region Singleton

    private static GRPurchaseManager _instance = null;
    /// <summary>
    /// The instance is created on first access, and its event subscriptions start then, so events
    /// the plugin raises before that are not received.
    /// </summary>
    public static GRPurchaseManager Instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = new GRPurchaseManager();
                return _instance;
            }
            return _instance;
        }
    }

    private GRPurchaseManager()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }
    #endregion

    #region Accessors

    public GRPurchasableItem PurchasingItem
    {
        get
        {
            return _purchasingItem;
        }
    }

    public bool AlreadyPurchased
    {
        get
        {
            return _alreadyPurchased;
        }
    }
    #endregion

    #region " Public Methods "

    /// <summary>
    /// Resets state and starts asynchronous setup; the outcome arrives through
    /// billingSupportedEvent or billingNotSupportedEvent.
    /// </summary>
    public void Initialize(Action<bool> onInitializationCompleted)
    {
        _isInitialized = false;
        _alreadyPurchased = false;
        _onInitializationCompleted = onInitializationCompleted;
        GoogleIAB.enableLogging(false);
        GoogleIAB.init(GOOGLE_PUBLIC_KEY);
    }

    /// <summary>
    /// Queries the store for this one item id; the callback fires from queryInventorySucceededEvent
    /// or queryInventoryFailedEvent.
    /// </summary>
    public void LoadPurchasableItems(GRPurchasableItem purchaseItem, Action<bool> onPurchasableItemsLoaded)
    {
        if (_isInitialized)
        {
            _onPurchasableItemsLoaded = onPurchasableItemsLoaded;
            _purchasingItem = purchaseItem;
            
            List<string> itemsId = new List<string>();
            itemsId.Add(_purchasingItem.googleId);
            
            GoogleIAB.queryInventory(itemsId.ToArray());
        }
        else
        {
            Debug.LogError("Purchase manager not initialized, Please initialize the purchase manager before calling any method");
        }
    }
    
    /// <summary>
    /// Needs _purchasingItem from an earlier LoadPurchasableItems call; the result arrives through
    /// purchaseSucceededEvent or purchaseFailedEvent.
    /// </summary>
    public void PurchaseItem(Action<bool> onPurchaseCompleted)
    {
        if( _isInitialized )
        {
            _onPurchaseCompleted = onPurchaseCompleted;
            GoogleIAB.purchaseProduct(_purchasingItem.googleId);
        }
        else
        {
            Debug.LogError("Purchase manager not initialized, Please initialize the purchase manager before calling any method");
        }
    }
    #endregion

    #region " Private Methods "

    /// <summary>
    /// Calls the stored callback once and clears it, so later events of the same kind do not call
    /// it again.
    /// </summary>
    private void NotifyOnPurchasableItemsLoaded(bool success)
    {
        if( _onPurchasableItemsLoaded != null )
        {
            _onPurchasableItemsLoaded(success);
            _onPurchasableItemsLoaded = null;
        }
    }

    private void NotifyOnPurchaseCompleted(bool success)
    {
        if( _onPurchaseCompleted != null )
        {
            _onPurchaseCompleted(success);
            _onPurchaseCompleted = null;
        }
    }

    /// <summary>
    /// On success the initialization callback is handed to LoadPurchasableItems, so the caller
    /// hears true or false from the inventory query, not from billing setup. On failure it is
    /// called with false directly.
    /// </summary>
    private void NotifyOnInitializationCompleted(bool success)
    {
        if (success && _onInitializationCompleted != null)
        {
            // Fixed item with a price of 1.99.
            LoadPurchasableItems(new GRPurchasableItem( "com.valdefen.gin.adsoff", 1.99f ), _onInitializationCompleted);
            _onInitializationCompleted = null;
        }
        else if ( _onInitializationCompleted != null )
        {
            _onInitializationCompleted(false);
        }
    }
    #endregion


    #region Events
    /// <summary>
    /// _isInitialized must be set before notifying, because the chained LoadPurchasableItems call
    /// checks it.
    /// </summary>
    private void billingSupportedEvent()
    {
        _isInitialized = true;
        NotifyOnInitializationCompleted(true);
        Debug.Log("billingSupportedEvent");
    }
    
    private void billingNotSupportedEvent( string error )
    {
        NotifyOnInitializationCompleted(false);
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// Marks the item as owned if any returned purchase has its product id; success is reported
    /// either way, so callers read AlreadyPurchased.
    /// </summary>
    private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        for(int i=0;i<purchases.Count;i++)
        {
            if( purchases[i].productId.Equals(_purchasingItem.googleId) )
            {
                _alreadyPurchased = true;
            }
        }
        NotifyOnPurchasableItemsLoaded(true);
    }
    
    private void queryInventoryFailedEvent( string error )
    {
        NotifyOnPurchasableItemsLoaded(false);
        Debug.Log("queryInventoryFailedEvent: " + error);
    }
    
    /// <summary>
    /// Only logs; completion is reported by purchaseSucceededEvent or purchaseFailedEvent.
    /// </summary>
    private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent");
    }
    
    private void purchaseSucceededEvent( GooglePurchase purchase )
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        NotifyOnPurchaseCompleted(true);
    }
    
    private void purchaseFailedEvent( string error, int response )
    {
        NotifyOnPurchaseCompleted(false);
        Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
    }
    
    /// <summary>
    /// Consume results are only logged, and no callback is affected.
    /// </summary>
    private void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }
    
    private void consumePurchaseFailedEvent( string error )
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }
    #endregion
}
