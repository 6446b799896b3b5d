/*
 * Offers the player a way to continue after a game over, either by paying coins or by watching a
 * rewarded ad. Layout depends on which event arrives and whether an ad is ready. The panel then
 * waits 0.5 s, slides up from below the screen, and leaves the buttons disabled during every
 * slide. Each choice either hands control to GameController.GameContinue or ends the run through
 * GameController.GameResult.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : MonoBehaviour
{
    private enum State { VIDEO, COIN };
    public UnityAds unityAds;
    public RectTransform mainPanel;
    public RectTransform videoPanel;
    public RectTransform coinPanel;
    public Text continueText;
    public Text videoText;
    public Text coinText;
    public Text coinText2;
    public Button videoButton;
    public Button coinButton;
    public Button closeButton;

    /// <summary>
    /// Set as soon as a continue event arrives, before the delayed slide-in, and cleared when a
    /// slide ends. While it is set, Escape and OnGameHome leave the panel alone.
    /// </summary>
    private bool isTransition;

    private void Awake()
    {
        videoButton.onClick.AddListener(() => { Continue(State.VIDEO); });
        coinButton.onClick.AddListener(() => { Continue(State.COIN); });
        closeButton.onClick.AddListener(() => { Close(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameContinueCoin += OnGameContinueCoin;
        GameController.OnGameContinueVideo += OnGameContinueVideo;
    }

    private void OnDestroy()
    {
        videoButton.onClick.RemoveAllListeners();
        coinButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinueCoin -= OnGameContinueCoin;
        GameController.OnGameContinueVideo -= OnGameContinueVideo;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
    }

    private void UpdateText()
    {
        continueText.text = Localization.Instance.GetText("continue");
        coinText.text = Localization.Instance.GetText("use");
        coinText2.text = "x " + GameData.Instance.GetContinueCoin() + "?";
        videoText.text = Localization.Instance.GetText("watch_video_continue");
    }

    private void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);

        // Starting 1200 units below the anchor puts the panel off screen before it moves up to 0.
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

        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameHome()
    {
        // Skipped during a slide. OnTransOutEnd hides the panel itself when the slide-out
        // finishes.
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameContinueCoin()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        isTransition = true;

        // With an ad ready, both options are stacked in a taller 560-unit panel: coin at -150,
        // video at -350. Otherwise the video row is pushed to -1000, out of the 360-unit panel,
        // leaving only the coin option.
        if (unityAds.IsUnityAdReady())
        {
            mainPanel.anchoredPosition = new Vector2(0f, -1200f);
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 560f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -350f);
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -150f);
        }
        else
        {
            mainPanel.anchoredPosition = new Vector2(0f, -1200f);
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 360f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -1000f);
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -150);
        }

        UpdateText();
        // Invoke looks the method up by its string name, so renaming OnTransInStart would silently
        // stop the slide-in.
        Invoke("OnTransInStart", 0.5f);
    }

    private void OnGameContinueVideo()
    {
        // Without a ready ad there is nothing to offer, so the run goes straight to the result
        // screen.
        if (unityAds.IsUnityAdReady())
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            isTransition = true;

            mainPanel.anchoredPosition = new Vector2(0f, -1200f);
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 360f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -150f);
            // Here the coin row is moved out of view, leaving only the video option in a 360-unit
            // panel.
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -1000f);
            UpdateText();
            Invoke("OnTransInStart", 0.5f);
        }
        else
        {
            GameController.GameResult();
            Debug.Log("Ad Not Ready");
        }
    }

    private void EnableButtons(bool enabled)
    {
        videoButton.enabled = enabled;
        coinButton.enabled = enabled;
        closeButton.enabled = enabled;
    }

    private void Continue(State state)
    {
        if (state == State.COIN)
        {
            // The continue price is subtracted from the total before the game resumes. OnGameOver
            // only routes here when the total was at least that price.
            GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() - GameData.Instance.GetContinueCoin());

            OnTransOutStart();

            GameController.GameContinue();
        }
        else if (state == State.VIDEO)
        {
            // The panel is hidden at once, without a slide, so it is not shown behind the ad.
            mainPanel.anchoredPosition = new Vector2(0f, -1200f);
            OnTransOutEnd();

            unityAds.ShowUnityAd(AdCallback);
        }
        else
        {
            Close();
        }
    }

    private void AdCallback(string result)
    {
        // Only the exact result string "Finished" grants the continue. Any other result ends the
        // run.
        if (result == "Finished")
        {
            GameController.GameContinue();
        }
        else
        {
            GameController.GameResult();
        }
    }

    /// <summary>
    /// Slides out and ends the run. The panel hides itself when the slide-out completes.
    /// </summary>
    private void Close()
    {
        OnTransOutStart();

        GameController.GameResult();
    }
}
