/*
 * Shows the help screen. When GameController raises OnGameHelp, it fills the localized texts and
 * slides the panel in from the left. Close slides it out to the right and calls
 * GameController.GameHome at once. The panel deactivates itself only after the slide ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : MonoBehaviour
{
    public Text help1Text;
    public Text help2Text;
    public Button closeButton;

    private bool isTransition;

    private void Awake()
    {
        closeButton.onClick.AddListener(() => { Close(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameHelp += OnGameHelp;
    }

    private void OnDestroy()
    {
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameHelp -= OnGameHelp;
    }

    private void UpdateText()
    {
        help1Text.text = Localization.Instance.GetText("help1");
        help2Text.text = Localization.Instance.GetText("help2");
    }

    private void OnTransInStart()
    {
        // Re-enables the button that OnTransOutStart disabled on the previous close.
        closeButton.enabled = true;

        RectTransform helpRect = gameObject.GetComponent<RectTransform>();
        helpRect.anchoredPosition = new Vector2(-900f, 0f);
        LeanTween.move(helpRect, new Vector2(0f, 0f), 0.4f).setEase(LeanTweenType.easeOutQuad);
    }

    private void OnTransOutStart()
    {
        isTransition = true;
        closeButton.enabled = false;

        RectTransform helpRect = gameObject.GetComponent<RectTransform>();
        helpRect.anchoredPosition = new Vector2(0f, 0f);
        LeanTween.move(helpRect, new Vector2(900f, 0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
    }

    private void OnTransOutEnd()
    {
        isTransition = false;
        // isTransition is cleared first because OnGameHome refuses to hide the panel while it is
        // set.
        OnGameHome();
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameHelp()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        UpdateText();
        OnTransInStart();
    }

    private void Close()
    {
        OnTransOutStart();
        // Going home starts right away. Any OnGameHome this raises is ignored by this panel until
        // its own slide-out ends.
        GameController.GameHome();
    }
}
