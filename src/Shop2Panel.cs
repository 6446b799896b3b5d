/*
 * Runs the coin shop panel. OnGameShop2 fills its texts and slides the main panel in, and Close
 * slides it out and raises GameHome. Button clicks start a store purchase through Billing, or a
 * rewarded video through UnityAds. Both answers change the coin total through GameController and
 * refresh the texts. While a slide runs, isTransition and EnableButtons keep the buttons and the
 * back key idle. The panel deactivates itself when a slide out ends, or when GameHome arrives with
 * no slide running.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin shop: coin packs and "remove ads" through the store, and free coins for a video once a
/// day.
/// </summary>
public class Shop2Panel : MonoBehaviour
{
    public UnityAds unityAds;
    public RectTransform mainPanel;
    public Text titleText;
    public Text coin1Text;
    public Text coin2Text;
    public Text removeAdsText;
    public Text videoText;
    public Button coin1Button;
    public Button coin2Button;
    public Button removeAdsButton;
    public Button videoButton;
    public Button closeButton;

    /// <summary>
    /// True from the start of a slide until its end callback.
    /// </summary>
    private bool isTransition;

    private void Awake()
    {
        coin1Button.onClick.AddListener(() => { Buy(GameData.IAP_COIN1_ID); });
        coin2Button.onClick.AddListener(() => { Buy(GameData.IAP_COIN2_ID); });
        removeAdsButton.onClick.AddListener(() => { Buy(GameData.IAP_REMOVEADS_ID); });
        videoButton.onClick.AddListener(() => { Video(); });
        closeButton.onClick.AddListener(() => { Close(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameShop2 += OnGameShop2;
    }

    private void OnDestroy()
    {
        coin1Button.onClick.RemoveAllListeners();
        coin2Button.onClick.RemoveAllListeners();
        removeAdsButton.onClick.RemoveAllListeners();
        videoButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameShop2 -= OnGameShop2;
    }

    private void Update()
    {
        // Escape is ignored mid-slide, so a second press cannot restart the slide out.
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
    }

    private void UpdateText()
    {
        titleText.text = Localization.Instance.GetText("shop2");
        coin1Text.text = "x " + GameData.COIN1_IAP;
        coin2Text.text = "x " + GameData.COIN2_IAP;
        removeAdsText.text = Localization.Instance.GetText("remove_ads");

        if (GameData.Instance.CheckFreeVideoCoin())
        {
            videoText.text = Localization.Instance.GetText("free") + " x " + GameData.COIN_VIDEO;
        }
        else
        {
            System.TimeSpan diff = GameData.Instance.GetFreeVideoCoinTime().Subtract(System.DateTime.Now);
            // Whole days are folded into the hours, so a wait of 1 day, 2 h, 5 min and 7 s shows
            // as "26:05:07".
            videoText.text = string.Format("{0:00}:{1:00}:{2:00}", diff.Hours + diff.Days * 24, diff.Minutes, diff.Seconds);
        }
    }

    private void Buy(string itemId)
    {
        Billing.Purchase(itemId, OnPurchase);
    }

    /// <summary>
    /// Every answer is recorded; a paid coin pack adds its coins.
    /// </summary>
    private void OnPurchase(string itemId, bool purchased)
    {
        // Every answer is passed on, paid or not. Only a paid coin pack changes the total below.
        GameController.IAP(itemId, purchased);

        if (purchased && itemId == GameData.IAP_COIN1_ID)
        {
            GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN1_IAP);
        }
        else if (purchased && itemId == GameData.IAP_COIN2_ID)
        {
            GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN2_IAP);
        }
    }

    private void Video()
    {
        // The ad shows only when the free video is available and an ad is ready. UpdateText runs
        // either way and refreshes the countdown.
        if (GameData.Instance.CheckFreeVideoCoin() && unityAds.IsUnityAdReady())
        {
            unityAds.ShowUnityAd(AdCallback);
        }

        UpdateText();
    }

    private void AdCallback(string result)
    {
        // Only the "Finished" result pays the coins and uses up the free video. "Skipped" and
        // "Failed" only refresh the texts.
        if (result == "Finished")
        {
            GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + GameData.COIN_VIDEO);
            GameData.Instance.ClaimFreeVideoCoin();
        }

        UpdateText();
    }

    private void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);

        // The panel starts 1200 units below its rest position and eases up to 0 over 0.4 s. The
        // buttons come back on only in OnTransInEnd.
        mainPanel.anchoredPosition = new Vector2(0, -1200);
        LeanTween.move(mainPanel, new Vector2(0, 0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
    }

    private void OnTransInEnd()
    {
        isTransition = false;
        EnableButtons(true);
    }

    private void OnTransOutStart()
    {
        isTransition = true;
        EnableButtons(false);

        mainPanel.anchoredPosition = new Vector2(0, 0);
        LeanTween.move(mainPanel, new Vector2(0, -1200f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
    }

    private void OnTransOutEnd()
    {
        isTransition = false;

        // This is the only place where a slide out hides the panel.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameHome()
    {
        // If a slide is running, the panel stays active, so OnTransOutEnd can hide it after the
        // slide.
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameShop2()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // The texts are filled before the slide starts, so the panel never slides in showing stale
        // coin or countdown values.
        UpdateText();
        OnTransInStart();
    }

    private void EnableButtons(bool enabled)
    {
        coin1Button.enabled = enabled;
        coin2Button.enabled = enabled;
        removeAdsButton.enabled = enabled;
        videoButton.enabled = enabled;
        closeButton.enabled = enabled;
    }

    private void Close()
    {
        // The slide out starts before GameHome. That way isTransition is already true if
        // OnGameHome is raised, and the panel stays up for its slide.
        OnTransOutStart();

        GameController.GameHome();
    }
}
