/*
 * Runs the ball colour shop. OnGameShop activates the panel, refreshes each colour button's label
 * from GameData, and slides the main panel in. Close slides it out and raises GameHome. Clicking a
 * colour selects it, or buys it when the coins cover its price, through GameController, and then
 * refreshes the labels. While a slide runs, isTransition holds back the Escape key and
 * EnableButtons disables every button. The panel deactivates itself at the end of a slide out, or
 * on GameHome when no slide is running.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour shop: buys a ball colour with coins or selects an owned one. Each colour button holds a
/// PlayerColorButton and a Text that shows the price until the colour is owned.
/// </summary>
public class ShopPanel : MonoBehaviour
{
    public RectTransform mainPanel;
    public Text titleText;
    public Button[] colorButtons;
    public Button closeButton;

    /// <summary>
    /// True from the start of a slide until its end callback.
    /// </summary>
    private bool isTransition;

    private void Awake()
    {
        foreach (Button button in colorButtons)
        {
            // Fetched once per button, so each listener captures its own button's
            // PlayerColorButton.
            PlayerColorButton colorButton = button.GetComponent<PlayerColorButton>();
            button.onClick.AddListener(() => { ColorClick(colorButton); });
        }
        closeButton.onClick.AddListener(() => { Close(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameShop += OnGameShop;
    }

    private void OnDestroy()
    {
        foreach (Button button in colorButtons)
        {
            button.onClick.RemoveAllListeners();
        }
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameShop -= OnGameShop;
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
        titleText.text = Localization.Instance.GetText("shop");

        foreach (Button button in colorButtons)
        {
            PlayerColorButton colorButton = button.GetComponent<PlayerColorButton>();
            // The owned flag is cached on the PlayerColorButton for ColorClick to read. This is
            // why UpdateText runs in OnGameShop, before any click.
            colorButton.upgraded = GameData.Instance.GetPlayerColorUpgrade(colorButton.id);

            Text text = button.GetComponentInChildren<Text>();
            // The label shows the price until the colour is owned, then "selected" for the current
            // colour and "select" for the others.
            if (colorButton.upgraded == 0)
            {
                text.text = "x " + GameData.Instance.GetPlayerColorUpgradeRequirement(colorButton.id);
            }
            else if (colorButton.id == GameData.Instance.GetPlayerColorSelect())
            {
                text.text = Localization.Instance.GetText("selected");
            }
            else
            {
                text.text = Localization.Instance.GetText("select");
            }
        }
    }

    /// <summary>
    /// An owned colour is selected. Another is bought and selected when the total coins cover its
    /// price; otherwise nothing changes.
    /// </summary>
    private void ColorClick(PlayerColorButton colorButton)
    {
        // This uses the flag cached by the last UpdateText, not a fresh GameData read.
        if (colorButton.upgraded == 1)
        {
            GameController.PlayerColorSelect(colorButton.id);
        }
        else
        {
            int price = GameData.Instance.GetPlayerColorUpgradeRequirement(colorButton.id);
            int totalCoin = GameData.Instance.GetTotalCoin();

            // Example: with a price of 100 and 250 coins, the total becomes 150 and the colour is
            // owned and selected. With only 80 coins, nothing changes.
            if (totalCoin >= price)
            {
                GameController.TotalCoinSet(totalCoin - price);
                GameController.PlayerColorUpgrade(colorButton.id);
                GameController.PlayerColorSelect(colorButton.id);
            }
        }

        // Runs after every click, so the labels and cached flags match GameData again.
        UpdateText();
    }

    private void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);

        mainPanel.anchoredPosition = new Vector2(0, -1200);
        // The panel starts 1200 units below its rest position and eases to 0 over 0.4 s. The
        // buttons come back on only when the slide ends.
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
        // If a slide is running, the panel stays active, so OnTransOutEnd can hide it once the
        // slide out ends.
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameShop()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        UpdateText();
        OnTransInStart();
    }

    private void EnableButtons(bool enabled)
    {
        foreach (Button button in colorButtons)
        {
            button.enabled = enabled;
        }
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
