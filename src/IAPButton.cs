/*
 * Turns a UI Button into either a purchase trigger or a restore trigger. For purchase buttons, a
 * click maps the product ID to a level number and calls the static showKds method on the Java
 * class edu.Ka. The string it passes names this GameObject, the ZjzVideoSuccess method and that
 * level, and the result string comes back into ZjzVideoSuccess. On enable, each button waits for
 * the singleton IAPButtonStoreManager to report IsInitialized before registering with it, and
 * purchase buttons unregister on disable.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class IAPButton : MonoBehaviour
{
    public enum ButtonType { Purchase, Restore };

    [HideInInspector]
    public string productId;
    [Tooltip("The type of this button, can be either a purchase or a restore button")]
    public ButtonType buttonType;
    [Tooltip("Consume the product immediately after a successful purchase")]
    public bool consumePurchase = true;
    [Tooltip("[Optional] Displays the localized title from the app store")]
    public Text titleText;
    [Tooltip("[Optional] Displays the localized description from the app store")]
    public Text descriptionText;
    [Tooltip("[Optional] Displays the localized price from the app store")]
    public Text priceText;

    /// <summary>
    /// Set only after registration with the store manager finishes; it keeps OnEnable from starting
    /// a second wait and OnDisable from removing a button that was never added.
    /// </summary>
    private bool initialized;

    #region Monobehaviour functions

    void Start()
    {
        var button = GetComponent<Button>();

        if (buttonType == ButtonType.Purchase)
        {
            if (button)
            {
                button.onClick.AddListener(PurchaseProduct);
            }

            if (string.IsNullOrEmpty(productId))
            {
                Debug.LogError("IAPButton productId is empty");
            }
                
            if (!IAPButtonStoreManager.Instance.HasProductInCatalog(productId))
            {
                Debug.LogWarning("The product catalog has no product with the ID \"" + productId + "\"");
            }
        }
        else if (buttonType == ButtonType.Restore && button)
        {
            button.onClick.AddListener(Restore);
        }
    }

    void OnEnable()
    {
        if (!initialized)
        {
            StartCoroutine(OnEnable_Routine());
        }
    }


    IEnumerator OnEnable_Routine()
    {
        // Polls once per frame until the manager exists and its IsInitialized field is true, so
        // AddButton is never called before then.
        while (IAPButtonStoreManager.Instance == null ||
            !IAPButtonStoreManager.Instance.IsInitialized)
            yield return null;

        IAPButtonStoreManager.Instance.AddButton(this);

        UpdateText();

        initialized = true;
    }

    void OnDisable()
    {
        if (initialized && buttonType == ButtonType.Purchase)
        {
            IAPButtonStoreManager.Instance.RemoveButton(this);
        }
    }

    #endregion

    #region Store Functions

    /// <summary>
    /// Asks the Android host to show a rewarded video for the level named by the product ID
    /// </summary>
    public void PurchaseProduct()
    {
        Debug.Log("====>IAPButton.PruchaseProduct=====");
        if (buttonType == ButtonType.Purchase)
        {
            Debug.LogFormat("IAPButton.PurchaseProduct() with product ID: [{0}]", productId);

			// The level number comes from the product ID, and "3" is checked before "2", so an ID
			// holding both gives 3 and an ID holding neither leaves 0. For example, "unlock3"
			// yields num = 3 and the tag "level3". productId must be non-null here because
			// Contains is called on it.
			int num = 0;

			if (productId.Contains("3"))
			{
				num = 3;
			}
			else if(productId.Contains("2"))
			{
				num = 2;
			}

			Debug.Log("====>IAPButton.PruchaseProduct===0000===ChapterSelectMenuChapter._instance.OnPurchaseCompleted(num);====");

			AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
			// The third argument joins this GameObject's name, the method name ZjzVideoSuccess and
			// the level tag with commas, and ZjzVideoSuccess below matches on that tag.
			jc.CallStatic("showKds", new object[] { "video", 14, name + ",ZjzVideoSuccess,level" + num});
        }
    }

    void Restore()
    {
    }

    void OnTransactionsRestored(bool success)
    {
        
        Debug.Log("Transactions restored: " + success);
    }

    void UpdateText()
    {
    }
    #endregion

	/// <summary>
	/// Handles the result string for a video request. Checks run in the order adfail, adclose,
	/// level2, level3, and the first match wins. The first two show a toast through edu.Ka, and the
	/// level cases pass 2 or 3 to ChapterSelectMenuChapter._instance.OnPurchaseCompleted. A string
	/// matching none of them, such as one tagged level0, does nothing.
	/// </summary>
	public void ZjzVideoSuccess(string re)
	{
		if(re.Contains("adfail"))
		{
			AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
			jc.CallStatic("toast", new object[] { "暂无广告"  });
			return;
		}else if(re.Contains("adclose")){
			AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
			jc.CallStatic("toast", new object[] { "广告播放未完成" });
			return;
		}else if(re.Contains("level2")){
			ChapterSelectMenuChapter._instance.OnPurchaseCompleted(2);
			return;
		}else if(re.Contains("level3")){
			ChapterSelectMenuChapter._instance.OnPurchaseCompleted(3);
			return;
		}
	}
	/// <summary>
	/// Product catalog.
	/// </summary>
	[System.Serializable]
    public class FacebookIAPCatalog
    {
        [JsonProperty("data")]
        public List<FacebookIAPItem> products;

        /// <summary>
        /// Starts as an empty list so products is non-null even when the JSON has no "data" array.
        /// </summary>
        public FacebookIAPCatalog()
        {
            products = new List<FacebookIAPItem>();
        }
    }

    /// <summary>
    /// Product catalog item.
    /// </summary>
    [System.Serializable]
    public class FacebookIAPItem
    {
        [JsonProperty("product_id")]
        public string id;
        [JsonProperty("price")]
        public string price;
        [JsonProperty("price_amount_cents")]
        public double price_cents;
        [JsonProperty("price_currency_code")]
        public string currency_code;
    }

    public class IAPButtonStoreManager
    {
        /// <summary>
        /// Created by the static initializer, and the private constructor allows no other instance
        /// to be made.
        /// </summary>
        private static IAPButtonStoreManager instance = new IAPButtonStoreManager();
        List<IAPButton> activeButtons = new List<IAPButton>();

        public bool IsInitialized;

        private IAPButtonStoreManager()
        {
        }

        public static IAPButtonStoreManager Instance
        {
            get { return instance; }
        }

        public bool HasProductInCatalog(string productID)
        {
			return false;
        }

        /// <summary>
        /// There is no duplicate check, so a button added twice stays in the list twice, and
        /// RemoveButton takes out one entry per call.
        /// </summary>
        public void AddButton(IAPButton button)
        {
            activeButtons.Add(button);
        }

        public void RemoveButton(IAPButton button)
        {
            if (activeButtons.Contains(button))
            {
                activeButtons.Remove(button);
            }
        }
        public void InitiatePurchase(string productID)
        {
        }
    }
}
