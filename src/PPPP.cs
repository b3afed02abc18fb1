/*
 * Sells consumable gem packs through Unity IAP and checks each purchase receipt before crediting
 * gems. Start builds a configuration and registers the ids in coins. Once the store calls
 * OnInitialized, the controller and extension provider are kept in static fields, and
 * SetupPackages hands each product to the HUD. BuyProductID starts a purchase whose result arrives
 * later in ProcessPurchase. ProcessPurchase validates the receipt, credits gems through UnlockItem
 * and reports the outcome to a remote endpoint with the _LogIt coroutine. Counts of credited and
 * rejected packs are persisted through ES2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Random = UnityEngine.Random;

public class PPPP : MonoBehaviour, IStoreListener
{

    [SerializeField]
    private GameObject restoreButton;

    /// <summary>
    /// Static, so a later instance reuses a store connection made by an earlier one; IsInitialized
    /// needs both fields non-null.
    /// </summary>
    private static IStoreController m_StoreController; // Reference to the Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // Reference to store-specific Purchasing subsystems.
    
    public static string kCoins2000 = "gg_2000";
    public static string kCoins10000 = "gg_10000";
    public static string kCoins50000 = "gg_50000";
    public static string kCoins100000 = "gg_100000";
    public static string kCoins500000 = "gg_500000";
    public static  string kPromo = "gg_promo";
    public static string kPromo2 = "gg_holiday";
    public static string kPromo3 = "gg_holiday_300";
    
    /// <summary>
    /// coins and coinsValue are parallel arrays: the id at index i is worth coinsValue[i] gems,
    /// e.g. "gg_50000" at index 2 gives 250. CheckIfProductIdIsGood, SetupPackages, UnlockItem and
    /// _LogIt all rely on this index pairing, so both arrays must be reordered together.
    /// </summary>
    private string[] coins = {kCoins2000,kCoins10000,kCoins50000,kCoins100000,kCoins500000, kPromo,kPromo2};
    public static int[] coinsValue = { 10 ,50 ,250, 500,2000,150,650};

    private enum IAPTYPE
    {
        Gems,
    }

    private string platform;
    /// <summary>
    /// 1 for Android, 2 for iPhone and 3 for every other runtime; sent as "plat", and it picks
    /// which receipt fields _LogIt adds.
    /// </summary>
    private int platformID;

    private ConfigurationBuilder builder;

    // Start is called before the first frame update
    void Start()
    {
        StartIAPLoad();
    }

    /// <summary>
    /// The builder is created only once. Initialization is skipped while a static controller
    /// already exists. The "Windows" label covers every runtime that is neither Android nor iPhone.
    /// </summary>
    private void StartIAPLoad()
    {
        if (builder == null)
        {
            builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        }

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
            platformID = 1;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "Apple";
            platformID = 2;
        }
        else
        {
            platform = "Windows";
            platformID = 3;
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Every id must be added before UnityPurchasing.Initialize, which reports back through
        // OnInitialized or OnInitializeFailed.
        for (int i = 0; i < coins.Length; i++)
        {
            builder.AddProduct(coins[i],ProductType.Consumable);
            
        }
        
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Any failure (not initialized, unknown or unavailable id, or an exception) is only logged and
    /// nothing is bought. A started purchase ends in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

// If the look up found a product for this device's store and that product is ready to be sold ...
                if (product != null && product.availableToPurchase)
                {
                    string log;

                    log = string.Format("Purchasing product asychronously: '{0}'", product.definition.id);
                    MyAnalytics.LogClick(log, "Purchase");
                    m_StoreController.InitiatePurchase(product);
                    // purchasing process continues asynchronously with processing of coins. see ProcessPurchase()
                }
                else
                {
                    MyAnalytics.LogFail(
                        "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase",
                        "IAP");
                }
            }
            else
            {
                MyAnalytics.LogFail("BuyProductID FAIL. Not initialized.", "IAP");
            }
        }
        catch (Exception e)
        {
            MyAnalytics.LogFail("BuyProductID: FAIL. Exception during purchase. " + e, "IAP");
        }
    }

    /// <summary>
    /// Restoring is attempted only on iPhone and OSX players; other platforms just log a failure.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            MyAnalytics.LogFail("RestorePurchases FAIL. Not initialized.", "IAP");
            return;
        }

// If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
// ... begin restoring purchases

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
            });
        }
        else
        {
            MyAnalytics.LogFail(
                "RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform, "IAP");
        }
    }

    /// <summary>
    /// Needs m_StoreController to be set, which is why it runs from OnInitialized. The two promo
    /// ids feed salePromo with their gem amount and localized price. Other ids go to uiIap with
    /// their index i, so the UI index stays aligned with coinsValue.
    /// </summary>
    private void SetupPackages()
    {
        for (int i = 0; i < coins.Length; i++)
        {
            Product product = m_StoreController.products.WithID(coins[i]);
            if (coins[i] == kPromo)
            {
                GameController.instance.hud.salePromo.Init(coinsValue[i],product.metadata.localizedPriceString, coins[i]);
            }
            else if (coins[i] == kPromo2)
            {
                GameController.instance.hud.salePromo.Init(coinsValue[i],product.metadata.localizedPriceString, coins[i]);
            }
            else
            {
                GameController.instance.hud.uiIap.InitIAP(product,coins[i],i);
            }
            
        }
    }

    //  IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
// Purchasing has succeeded initializing. Collect our Purchasing references.

// Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
// Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        // Runs only after both references are stored, because SetupPackages reads products from
        // the controller.
        SetupPackages();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        MyAnalytics.LogFail("OnInitializeFailed InitializationFailureReason:" + error, "IAP");
    }

    /// <summary>
    /// Posts one purchase report to the validation server; success is 1 for credited and 0 for
    /// rejected purchases. The receipt is a JSON wrapper whose "Payload" string holds the store's
    /// own receipt. If the receipt does not parse as a dictionary, InvalidReceiptDataException is
    /// thrown.
    /// </summary>
    private IEnumerator _LogIt(Product product,int success)
    {
        string receipt = product.receipt;
        var wrapper = Json.Deserialize(receipt) as Dictionary<string, object>;
        if (null == wrapper)
        {
            throw new InvalidReceiptDataException();
        }
        var payload = (string)wrapper["Payload"];
        var details = Json.Deserialize(payload) as Dictionary<string, object>;
        
        string transId = product.transactionID;

        // aaa[1] is the index into coinsValue, so the gem amount of the pack is sent as "val".
        var aaa = CheckIfProductIdIsGood(product.definition.id);
       
        
        string url = "https://validation.example/app/validation.php";
            WWWForm form = new WWWForm();
            form.AddField("uid",GameController.instance.uid);
            form.AddField("val",coinsValue[aaa[1]]);
            form.AddField("plat",platformID);
            form.AddField("succ",success);
            // "ss" is the MD5 of the uid followed by a fixed suffix, so the server can check that
            // the uid was sent by this client.
            form.AddField("ss",Helpers.Md5Sum(GameController.instance.uid + "VALIDATION_SALT_PLACEHOLDER"));
            form.AddField("pack",product.definition.id);
            // On Android the Google Play purchase JSON sits under details["json"]. When it has an
            // orderId, that id is sent as "oid" and "trans" becomes the purchaseToken instead of
            // transactionID. On iPhone the whole payload is sent. Other platforms send only
            // transactionID.
            if (platformID == 1)
            {
                string json = (string)details["json"];
                Dictionary<string, object> jsonPayload = Json.Deserialize(json) as Dictionary<string, object>;
                if (jsonPayload.ContainsKey("orderId"))
                {
                    transId = (string)jsonPayload["purchaseToken"];
                    form.AddField("oid",(string)jsonPayload["orderId"]);
                }
                
                
            }
            else if (platformID == 2)
            {
                form.AddField("payload",payload);
            }
            
            form.AddField("trans", transId);
            // The yield waits for the request to finish. An error is only logged, and the request
            // is not retried.
            WWW hs_get = new WWW(url, form);
 
            yield return hs_get;
 
            if(hs_get.error != null)
            {
                MyAnalytics.LogFail(hs_get.error, "IAP");
                yield return null;
            }
    }

    /// <summary>
    /// The validator is built from the tangle data and the bundle identifier; Validate throws when
    /// a receipt fails the local check. Every path returns Complete, so the store treats rejected
    /// purchases as finished too.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        
        // Starts empty so the catch blocks have a value for FakePurchase even when Validate throws
        // before the loop; in that case the counter key ends in "fp_" with nothing after it.
        string productId = string.Empty;

        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);

            foreach (IPurchaseReceipt productReceipt in result)
            {
                productId = productReceipt.productID;
                int[] productIndex = CheckIfProductIdIsGood(productId);
                // A first element of 0 means the id is one of coins; -1 means it is unknown.
                if (productIndex[0] > -1)
                {
                    // Only a GooglePlayReceipt can lead to credit. Any other receipt type takes
                    // the rejection branch below.
                    var googleReceipt = productReceipt as GooglePlayReceipt;
                    if (googleReceipt != null)
                    {
                        // The receipt's package name must match this app's bundle identifier
                        // exactly (ordinal comparison).
                        if (!string.Equals(googleReceipt.packageName,Application.bundleIdentifier,StringComparison.Ordinal))
                        {
                            MyAnalytics.LogFail("FAKE PURCHASE:"+googleReceipt.packageName, "IAP");

                            StartCoroutine(_LogIt(args.purchasedProduct, 0));
                            // Control passes to the IAPSecurityException handler. It also starts
                            // _LogIt, logs and calls FakePurchase(productId) before returning
                            // Complete.
                            throw new IAPSecurityException();
                        }
                        
                        var productIdCheck = CheckIfProductIdIsGood(googleReceipt.productID);
                        if (productIdCheck[0] > -1)
                        {
                            // Unlock the appropriate content here.
                            UnlockItem(productIdCheck[0],productIdCheck[1]);
                        
                            StartCoroutine(_LogIt(args.purchasedProduct, 1));
                        }
                        else
                        {
                            StartCoroutine(_LogIt(args.purchasedProduct, 0));
                            MyAnalytics.LogFail("Invalid Receipt:"+googleReceipt.productID, "IAP");
                            // productIdCheck[1] is an int here, so the overload that keys the
                            // counter by index is used.
                            FakePurchase(productIdCheck[1]);
                            throw new IAPSecurityException();    
                        }
                    }
                    else
                    {
                        StartCoroutine(_LogIt(args.purchasedProduct, 0));
                        MyAnalytics.LogFail("FAKE PURCHASE:"+productId, "IAP");
                        FakePurchase(productId);
                        throw new IAPSecurityException();
                    }
                }
                else
                {
                    StartCoroutine(_LogIt(args.purchasedProduct, 0));
                    MyAnalytics.LogFail("FAKE PURCHASE:"+productId, "IAP");
                    FakePurchase(productId);
                    throw new IAPSecurityException();
                }
                
                // Reached only after a receipt was credited, to record its currency code and
                // localized price for analytics.
                Product product = m_StoreController.products.WithID(productId);
                
                MyAnalytics.LogTransaction(product.metadata.isoCurrencyCode,product.metadata.localizedPriceString,productId,platform);
            }
        }
        catch (IAPSecurityException)
        {
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            MyAnalytics.LogFail("Invalid Receipt:"+args.purchasedProduct.definition.id, "IAP");
            FakePurchase(productId);
            return PurchaseProcessingResult.Complete;
        }
        catch (Exception ex)
        {
            StartCoroutine(_LogIt(args.purchasedProduct, 0));
            MyAnalytics.LogFail("Invalid Validation: "+ex+" ID:"+args.purchasedProduct.transactionID, "IAP");
            FakePurchase(productId);
            GameController.instance.PotentialPurchaseHack();
            
            return PurchaseProcessingResult.Complete;
        }


        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// category comes from CheckIfProductIdIsGood and is always 0 for a known id. id is the index
    /// into coins, e.g. id 4 adds 2000 gems. After crediting, the HUD and cloud save are refreshed,
    /// and a promo pack also hides the sale promo.
    /// </summary>
    private void UnlockItem(int category, int id)
    {
        switch (category)
        {
            //gems
            case 0:

                LogPurchase(id);
                
// Unlock all coins.
                GameController.instance.goods.AddGem(coinsValue[id]);
                GameController.instance.sound.PlaySfx(Sfx.combineSuccess);
                GameController.instance.hud.characterCreate.UpdateGemText();
                GameController.instance.goods.HasPurchased();
                GameController.instance.social.SaveToCloud();
            	break;
        }
        
        
        if (coins[id] == kPromo || coins[id] == kPromo2) {
            GameController.instance.hud.salePromo.Hide();
        }
    }
    
    /// <summary>
    /// Keeps a per-index purchase counter under tag "pp_&lt;id&gt;": the first purchase saves 1 and
    /// each later one adds 1.
    /// </summary>
    void LogPurchase(int id)
    {
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=pp_" + id))
        {
            int idTimes = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=pp_" + id);
            idTimes = idTimes + 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=pp_" + id);
        }
        else
        {
            int idTimes = 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=pp_" + id);
        }
    }
    
    /// <summary>
    /// Counts rejected purchases per index under "fp_&lt;id&gt;", in the same way as LogPurchase.
    /// </summary>
    void FakePurchase(int id)
    {
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fp_" + id))
        {
            int idTimes = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=fp_" + id);
            idTimes = idTimes + 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=fp_" + id);
        }
        else
        {
            int idTimes = 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=fp_" + id);
        }
    }
    
    /// <summary>
    /// Keys by product id rather than index, so "fp_3" and "fp_gg_100000" are separate counters.
    /// </summary>
    void FakePurchase(string id)
    {
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fp_" + id))
        {
            int idTimes = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=fp_" + id);
            idTimes = idTimes + 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=fp_" + id);
        }
        else
        {
            int idTimes = 1;
            ES2.Save(idTimes,Definitions.m_CharacterSavePath + "&tag=fp_" + id);
        }
    }
    
    /// <summary>
    /// Returns {0, i} for the first ordinal, case-sensitive match in coins, otherwise {-1, -1}.
    /// E.g. "gg_holiday" gives {0, 6}, while "GG_2000" gives {-1, -1}.
    /// </summary>
    private int[] CheckIfProductIdIsGood(string productId)
    {
        int[] arr = new int[2] {-1, -1};
        if (arr[0] == -1)
        {
            for (int i = 0; i < coins.Length; i++)
            {
                if (string.Equals(productId, coins[i], StringComparison.Ordinal))
                {
                    arr[0] = 0;
                    arr[1] = i;
                    return arr;
                }
            }
        }


        return arr;
    }
    
    /// <summary>
    /// Only logs the product id and reason; no gems are credited or counted.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
// this reason with the user to guide their troubleshooting actions.
        MyAnalytics.LogFail("OnPurchaseFailed " +product.definition.id+" FailReason: "+failureReason, "IAP");
    }
}
