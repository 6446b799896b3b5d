/*
 * Shows the daily bonus dialog and an optional prompt to rate the app. When GameController raises
 * OnGameBonus, the panel reads the current bonus from GameData, fills in its texts and scales into
 * view. While a timed bonus is pending or already claimed, Update refreshes a countdown every
 * second. When that countdown reaches zero, it runs the bonus check again. Escape and the close
 * button both resume the game through GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusPanel : MonoBehaviour
{
    public GameObject mainPanel;
    public Text titleText;
    public Text coinText;
    public Text conditionText;
    public Text requirementText;
    public Text countdownText;
    public Text countdown2Text;
    public GameObject ratePanel;
    public Text rateText;
    public Text yesText;
    public Text noText;
    public Button yesButton;
    public Button noButton;
    public Button closeButton;

    private AudioSource sound;
    /// <summary>
    /// True while the scale-in tween runs, so Escape cannot close the panel before it has fully
    /// appeared.
    /// </summary>
    private bool isTransition;
    private int coin;
    /// <summary>
    /// Set only for claimed bonuses and score bonuses. Free bonuses are paid at once and have
    /// nothing to count down.
    /// </summary>
    private bool isCountdownBonus;
    /// <summary>
    /// Picks which label Update writes the countdown to: countdownText before the bonus is claimed,
    /// countdown2Text after.
    /// </summary>
    private bool isBonusClaimed;
    private float currTime;
    /// <summary>
    /// Target time of the countdown, parsed from the bonus end time. diff is the time left until
    /// it, recomputed on each one-second tick.
    /// </summary>
    private System.DateTime countdownTime;
    private System.TimeSpan diff;
    /// <summary>
    /// False until Yes has been pressed once, so the first press only asks the player to confirm.
    /// </summary>
    private bool hasRate;

    public GameObject presentIcon;

    /// <summary>
    /// Listeners and event subscriptions are added once here and removed in OnDestroy. The static
    /// events therefore keep calling this component while its GameObject is inactive, which lets
    /// OnGameBonus switch the panel back on.
    /// </summary>
    private void Awake()
    {
        sound = GetComponent<AudioSource>();

        closeButton.onClick.AddListener(() => { Close(); });
        yesButton.onClick.AddListener(() => { Yes(); });
        noButton.onClick.AddListener(() => { No(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameBonus += OnGameBonus;
        GameController.OnGameResume += OnGameResume;
    }

    private void OnDestroy()
    {
        closeButton.onClick.RemoveAllListeners();
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameBonus -= OnGameBonus;
        GameController.OnGameResume -= OnGameResume;
    }

    private void Update()
    {
        // Closing is blocked while isTransition is set, so a press during the scale-in is ignored.
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }

        if (isCountdownBonus)
        {
            currTime += Time.deltaTime;

            // The one-second timer limits DateTime work and text updates to once per second rather
            // than every frame.
            if (currTime >= 1f)
            {
                diff = countdownTime.Subtract(System.DateTime.Now);

                if (!isBonusClaimed)
                {
                    // Days are folded into the hour field. For example, 1 day 2 h 5 min 3 s
                    // displays as "26:05:03" instead of wrapping back to 02.
                    countdownText.text = string.Format("{0:00}:{1:00}:{2:00}", diff.Hours + diff.Days * 24, diff.Minutes, diff.Seconds); 
                }
                else
                {
                    countdown2Text.text = string.Format("{0:00}:{1:00}:{2:00}", diff.Hours + diff.Days * 24, diff.Minutes, diff.Seconds);
                }

                currTime = 0;

                // Once the end time has passed, the bonus state is read again. This can start a
                // new countdown or pay out a new free bonus.
                if (diff.TotalSeconds <= 0)
                {
                    CheckBonus();
                }
            }
        }
    }

    /// <summary>
    /// Asks GameData to roll over to a new bonus if one is due, then sets the texts for one of
    /// three cases: claimed (coin hidden), score bonus, or free bonus. The end time always becomes
    /// countdownTime.
    /// </summary>
    private void CheckBonus()
    {
        GameData.Instance.CheckNewBonus();

        isBonusClaimed = GameData.Instance.isBonusClaimed();
        BonusData bonusData = GameData.Instance.GetBonusData();

        if (isBonusClaimed)
        {
            coinText.text = " ???";
            conditionText.text = string.Empty;
            requirementText.text = string.Empty;
            countdownText.text = string.Empty;
            countdown2Text.text = string.Empty;
            // If the stored end time cannot be parsed, the countdown falls back to 24 hours from
            // now instead of failing.
            if (!System.DateTime.TryParse(bonusData.endTime, out countdownTime))
            {
                countdownTime = System.DateTime.Now.AddHours(24);
            }
            isCountdownBonus = true;
        }
        else
        {
            // A score bonus needs a score to earn and keeps counting down. A free one is paid out
            // at once through BonusCoin.
            if (bonusData.type == GameData.BONUS_SCORE)
            {
                coinText.text = "+ " + bonusData.coin;
                conditionText.text = Localization.Instance.GetText("conditions");
                requirementText.text = Localization.Instance.GetText("score") + ": " + bonusData.requiredScore;
                countdownText.text = string.Empty;
                countdown2Text.text = string.Empty;
                if (!System.DateTime.TryParse(bonusData.endTime, out countdownTime))
                {
                    countdownTime = System.DateTime.Now.AddHours(24);
                }
                isCountdownBonus = true;

                if (sound != null && GameData.Instance.GetSoundOn())
                {
                    sound.Play();
                }
            }
            else if (bonusData.type == GameData.BONUS_FREE)
            {
                coinText.text = "+ " + bonusData.coin;
                conditionText.text = string.Empty;
                requirementText.text = Localization.Instance.GetText("free");
                countdownText.text = string.Empty;
                countdown2Text.text = string.Empty;
                if (!System.DateTime.TryParse(bonusData.endTime, out countdownTime))
                {
                    countdownTime = System.DateTime.Now.AddHours(24);
                }
                isCountdownBonus = false;


                if (sound != null && GameData.Instance.GetSoundOn())
                {
                    sound.Play();
                }

                GameController.BonusCoin(bonusData.coin);
            }
        }

        // Priming the timer at 1 makes the next Update refresh the countdown at once, without a
        // one-second gap.
        currTime = 1f;

        if (GameData.Instance.CheckHoliday())
        {
            presentIcon.SetActive(true);
        }
        else
        {
            presentIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the rating prompt only after at least three plays and only while GetRateApp still
    /// returns 0. The main panel is made taller to fit the prompt: 705 with it, 540 without.
    /// </summary>
    private void CheckRateApp()
    {
        if (GameData.Instance.GetPlayTime() < 3)
        {
            HideRateApp();
        }
        else
        {
            if (GameData.Instance.GetRateApp() == 0)
            {
                ratePanel.SetActive(true);
                RectTransform mainRect = mainPanel.GetComponent<RectTransform>();
                mainRect.sizeDelta = new Vector2(mainRect.sizeDelta.x, 705f);

                rateText.text = Localization.Instance.GetText("rate1");
                yesText.text = Localization.Instance.GetText("yes");
                noText.text = Localization.Instance.GetText("no");

                hasRate = false;
            }
            else
            {
                HideRateApp();
            }
        }
    }

    /// <summary>
    /// First press swaps the prompt to a confirmation text. Second press opens the store page for
    /// the current platform, marks the rating as done so CheckRateApp stops showing it, and hides
    /// the prompt.
    /// </summary>
    private void Yes()
    {
        if (!hasRate)
        {
            hasRate = true;
            rateText.text = Localization.Instance.GetText("rate2");
            yesText.text = Localization.Instance.GetText("sure");
        }
        else
        {
            string url = string.Empty;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                url = "https://itunes.apple.com/app/idYOUR_APP_ID";
            }
            else
            {
                url = "https://play.google.com/store/apps/details?id=com.example.game.cube";
            }

            Application.OpenURL(url); 
            GameData.Instance.SetRateApp();
            HideRateApp();
        }
    }

    private void No()
    {
        // Declining also records the rating flag, so the prompt does not come back.
        GameData.Instance.SetRateApp();
        HideRateApp();
    }

    private void HideRateApp()
    {
        ratePanel.SetActive(false);
        RectTransform mainRect = mainPanel.GetComponent<RectTransform>();
        mainRect.sizeDelta = new Vector2(mainRect.sizeDelta.x, 540f);
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameBonus()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        titleText.text = Localization.Instance.GetText("daily_bonus");

        CheckBonus();
        CheckRateApp();

        OnTransInStart();
    }

    private void OnGameResume()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scales the panel up from zero over 0.6 s with an elastic ease. OnTransInEnd clears
    /// isTransition to re-enable closing.
    /// </summary>
    private void OnTransInStart()
    {
        isTransition = true;

        RectTransform mainRect = mainPanel.GetComponent<RectTransform>();
        mainRect.localScale = new Vector3(0f, 0f, 0f);
        LeanTween.scale(mainRect, new Vector3(1f, 1f, 1f), 0.6f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnTransInEnd);
    }

    private void OnTransInEnd()
    {
        isTransition = false;
    }

    private void Close()
    {
        // Writes the total coin plus this panel's coin field back through GameController, then
        // resumes the game.
        GameController.TotalCoinSet(GameData.Instance.GetTotalCoin() + coin);
        GameController.GameResume();
    }
}
