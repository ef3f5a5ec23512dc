/*
 * Wraps Unity In-App Purchasing for the shop. Server products arrive through AddProductToList.
 * InitializePurchasing registers them and the four action items as consumables keyed by package
 * name, sorts the server products into set, gold and gem lists, and starts Unity Purchasing with
 * this object as listener. OnInitialized keeps the store controller and copies localized prices
 * into the products. A purchase runs BuyItem, then ProcessPurchase, which forwards the parsed
 * receipt to the server and leaves the transaction pending until EndTransaction confirms it for
 * the matching product id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;

public class ShopController : MonoBehaviour, IStoreListener 
{
	#region Static Vars
	/// <summary>
	/// Set in Awake; a later instance replaces it.
	/// </summary>
	public static ShopController Instance;

    /// <summary>
    /// Static, and set only in OnInitialized; IsInitialized needs both of them.
    /// </summary>
    private static IStoreController storeController;          // The Unity Purchasing system.
    private static IExtensionProvider storeExtensionProvider; // The store-specific Purchasing subsystems.

	/// <summary>
	/// Hold the latest purchase from ProcessPurchase until EndTransaction; a second purchase before
	/// then replaces them.
	/// </summary>
	private PurchaseVO currentPurchase;
	private Product currentProduct;
	private static Action<bool> rq;

	private static string prefixAndroid = "com.unity3d.subscription.new";
	private static string prefixApple = "com.unity3d.subscription.original";

    #endregion  

	#region Vars
    //Список всех продуктов включая голд и кристалы, так же Action'ы.
    private List<ProductVO> _allProductList = new List<ProductVO>();

    //Список голд паков
    private List<ProductVO> _goldPackList = new List<ProductVO>();

    //Список кристаллов
    private List<ProductVO> _gemsPackList = new List<ProductVO>();

    /// <summary>
    /// Products with both gems and gold. Like the gold and gem lists, it is filled only during
    /// CreatePackageNamesList.
    /// </summary>
    private List<ProductVO> _setsList = new List<ProductVO>();
	/// <summary>
	/// Filled with four package names in Awake; after InitializePurchasing these items are also in
	/// the full product list.
	/// </summary>
	public List<ProductVO> ActionItems = new List<ProductVO> ();

	#endregion

	#region Unity Methods
	void Awake ()
	{
		Instance = this;
		// Done in Awake so the action items exist before InitializePurchasing or GetActionItem
		// reads them.
		LoadActionItems ();
	}

	void LoadActionItems ()
	{
		ActionItems.Add (new ProductVO("com.hamsters.herorush.start_1"));
		ActionItems.Add (new ProductVO("com.hamsters.herorush.start_5"));
		ActionItems.Add (new ProductVO("com.hamsters.herorush.start_10"));
		ActionItems.Add (new ProductVO("com.hamsters.herorush.discount_01"));
	}
	#endregion

	#region API Methods
	public ProductVO GetActionItem (int ID)
	{
		// ID counts from 1, so ID 3 gives index 2, the start_10 item. 0 or any ID past the list
		// falls back to the first item.
		int newId = ID - 1;
		if (newId >= 0 && newId < ActionItems.Count) {
			return ActionItems[newId];
		}
		return ActionItems[0];
	}
	#endregion

	//Возвращает прайс в валюте для данного продукта
    public string GetPrice(string packageName)
    {
		// A linear search that returns the price of the first product with that package name, or
		// an empty string if none matches. Prices are filled in by OnInitialized.
		int packCount = _allProductList.Count;
        for (int i = 0; i < packCount; i++)
        {
			ProductVO productInfo = _allProductList [i];
            if (productInfo.packageName == packageName)
            {
                return productInfo.price;
            }
        }

        return string.Empty;
    }

	//Возвращает код валюты во входной строке для данного продукта
	public string GetCurrency(string packageName)
	{
		// The same search as GetPrice, returning the ISO currency code.
		int packCount = _allProductList.Count;
		for (int i = 0; i < packCount; i++)
		{
			ProductVO productInfo = _allProductList [i];
			if (productInfo.packageName == packageName)
			{
				return productInfo.currency;
			}
		}
		
		return string.Empty;
	}

	public void AddProductToList(ProductVO product)
	{
		// Must happen before InitializePurchasing runs; products added after initialization are
		// neither registered with the store nor sorted into the type lists.
		_allProductList.Add (product);
	}

	//Метод используется для заполнения списков продуктов по типу (сеты, голд и кристы)
	private void FillLists(int i, int type)
	{
		// i indexes _allProductList; a type matching none of the constants leaves the product in
		// no list.
		if (type == ProductVOType.SET)
		{
			_setsList.Add(_allProductList[i]);
		}
		else if (type == ProductVOType.GOLD_PACK)
		{
			_goldPackList.Add(_allProductList[i]);
		}
		else if (type == ProductVOType.GEM_PACK)
		{
			_gemsPackList.Add(_allProductList[i]);
		}
	}

    #region Initialize 
    //Инициализация магазинов
    public void InitializePurchasing() 
    {
		// Any exception is logged and purchasing stays uninitialized.
		try
		{
	        // Repeat calls return here once OnInitialized has run.
	        if (IsInitialized())
	        {
	            return;
	        }
	        
			List <ProductDefinition> pNamesList = CreatePackageNamesList();
	        var module = StandardPurchasingModule.Instance();
	        var builder = ConfigurationBuilder.Instance(module);
			builder.AddProducts(pNamesList);

	        UnityPurchasing.Initialize(this, builder);
		}
		catch(Exception)
		{
			ServerController.Instance.DebugOut((int)DebugColor.red, "Exception in purchase init");   
		}
    }
	
    private List<ProductDefinition> CreatePackageNamesList()
    {
		int allPacksCount = _allProductList.Count;
		List <ProductDefinition> pNamesList = new List<ProductDefinition>();

		for (int i = 0; i < allPacksCount; i++) 
		{
			ProductDefinition productDef;
			ProductVO productVO = _allProductList [i];
			// Both the product id and the store-specific id are the package name.
			productDef = new ProductDefinition( productVO.packageName, productVO.packageName, ProductType.Consumable );
			pNamesList.Add(productDef);
			
			// Only server products are sorted; the action items below are not.
			FillLists(i, productVO.type);
		}

		// Action items come after the server products and are appended to the full list, so
		// OnInitialized also fills in their prices.
		foreach (var item in ActionItems) 
		{
			var productDef = new ProductDefinition( item.packageName, item.packageName, ProductType.Consumable );
			pNamesList.Add(productDef);
			AddProductToList(item);
		}
		
		return pNamesList;
    }

    private bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
    }
	#endregion

	#region Buy

	public void BuyItem (string packageName)
	{
		ServerController.Instance.DebugOut ((int)DebugColor.red, "Buy Item:" + packageName);
		BuyProductID (packageName);
		
	}
	
	void BuyProductID (string productId)
	{
	    if (IsInitialized())
	    {
			// WithID returns null for an id the store does not know, which the next check covers.
			Product product = storeController.products.WithID(productId);

	        if (product != null && product.availableToPurchase)
	        { 
	            // The result comes back through ProcessPurchase or OnPurchaseFailed.
	            storeController.InitiatePurchase(product);
	        }
	        else
	        { 
				Interface.Instance.DebugOutToConsole((int)DebugColor.red, "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
	        }
	    }
	    else
	    {
			Interface.Instance.DebugOutToConsole((int)DebugColor.red, "BuyProductID FAIL. Not initialized.");
	    }
	}
	
	#endregion
	
	#region Restore
	/// <summary>
	/// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	/// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	/// </summary>
    public void RestorePurchases()
    {
		try
		{
	        if (!IsInitialized())
	        {
	            Debug.Log("RestorePurchases FAIL. Not initialized.");
	            return;
	        }
	        // iOS and macOS restore through the Apple extension with an empty callback; other
	        // platforms only log, and only in debug builds.
	        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
	        {
	            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
	            apple.RestoreTransactions((result) => {});
	        }
	        else if(Debug.isDebugBuild)
	        {
	            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}
		catch(Exception)
		{
			ServerController.Instance.DebugOut((int)DebugColor.red, "Exception in purchases restore");   
		}
    }
	#endregion

	public void EndTransaction(string id)
	{
		if (currentProduct != null) {
			// Confirms only when the id matches the current product; otherwise that purchase stays
			// pending. It also reports the sale to Unity Analytics with the store's localized
			// price and currency.
			if(id == currentProduct.definition.id)
			{
				storeController.ConfirmPendingPurchase(currentProduct);
				UnityEngine.Analytics.Analytics.Transaction(id, currentProduct.metadata.localizedPrice, currentProduct.metadata.isoCurrencyCode, null, null);
            	var purchaseParams = new Dictionary<string, string>();
                purchaseParams.Add("purchaseID", id);
                purchaseParams.Add("userID", string.Empty + ServerController.UserID);
			}
		}
		else 
    	{
			storeController.ConfirmPendingPurchase(currentProduct);
		}
	}
	
    //////////////////////////////////////////////////////////////////////////////////////////////
    // ICallback Implementation Methods
    ///////////////////////////////////////////////////////////////////////////////////////////
	
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;

		//Код ниже заполняет цены и валюту продуктов данными из магазина.
		int packagesCount = _allProductList.Count;
		// Every store product is compared with every list entry, so all entries sharing a package
		// name get its price, and entries with no store match keep no price.
		foreach (Product product in controller.products.all)
		{
			for( int i = 0; i < packagesCount; i++ )
			{
				if (_allProductList[i].packageName == product.definition.id)
				{
					_allProductList[i].SetPriceAndCurrency(product.metadata.localizedPriceString, product.metadata.isoCurrencyCode);
				}
			}
		}
    }	
	
	
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Failure is only logged, and only in debug builds; IsInitialized stays false.
        if(Debug.isDebugBuild)
		{
            Interface.Instance.DebugOutToConsole((int)DebugColor.yellow ,"OnInitializeFailed InitializationFailureReason: " + error);
		}
    }

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Replaces the current purchase and product before forwarding the receipt.
		currentPurchase = new PurchaseVO ();
		string productID = args.purchasedProduct.definition.id;
		currentPurchase.parse (args.purchasedProduct.receipt);
		currentProduct = args.purchasedProduct;
		// Regular products go to buyItem. Action items go to buyActionItemAndroid with the last
		// stock id, and nothing is sent when LastStock is null.
		if (!IsAction (productID)) {
			ServerController.Instance.buyItem (currentPurchase.SignedData, currentPurchase.Receipt);
		}
		else if (OnlineBuffer.Instance.LastStock != null) {
			int stockID = (int)OnlineBuffer.Instance.LastStock.stock_tempId;
			ServerController.Instance.buyActionItemAndroid (stockID, currentPurchase.SignedData, currentPurchase.Receipt, productID);

		}
		// Pending keeps the transaction open until ConfirmPendingPurchase in EndTransaction.
		return PurchaseProcessingResult.Pending;
	}

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
		Interface.Instance.DebugOutToConsole ((int)DebugColor.yellow, "OnPurchaseFailed  " + product.definition.storeSpecificId + " failureReason " + failureReason);
	}

	public bool IsAction(string package_name)
	{
		// True when any action item has this package name.
		foreach (var item in ActionItems) 
		{
			if (item.packageName == package_name)
			{
				return true;
			}
		}
		return false;
	}
	
	#region Getters
	public List<ProductVO> setList
	{
		get { return _setsList; }
	}

	public List<ProductVO> goldPackList
	{
		get { return _goldPackList; }
	}

	public ProductVO GetGoldPackByIndex(int index)
	{
		// The index getters return null outside the list instead of throwing.
		if (index >= 0 && index < _goldPackList.Count)
		{
			return _goldPackList [index];
		}
		return null;
	}

    public List<ProductVO> gemsPackList
	{
        get { return _gemsPackList; }
    }

    public ProductVO GetCrystalPackByIndex(int index)
	{
        if (index >= 0 && index < _gemsPackList.Count)
		{
            return _gemsPackList [index];
        }
        return null;
    }

	public ProductVO GetPackageByIndex(int index)
	{
		if (index >= 0 && index < _setsList.Count)
		{
			return _setsList [index];
		}
		return null;
	}


    #endregion

}
