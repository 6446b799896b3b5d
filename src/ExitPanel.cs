/*
 * Shows a quit confirmation when GameController raises OnGameExit and hides it on the home and
 * resume events. Yes quits the application through Application.Quit. No calls
 * GameController.GameResume, and the panel hides only when that resume raises OnGameResume.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitPanel : MonoBehaviour 
{
    public Text text;
    public Button yesButton;
    public Button noButton;

    private void Awake()
    {
        yesButton.onClick.AddListener(() => { Yes(); });
        noButton.onClick.AddListener(() => { No(); });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameExit += OnGameExit;
        GameController.OnGameResume += OnGameResume;
    }

    private void OnDestroy()
    {
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameExit -= OnGameExit;
        GameController.OnGameResume -= OnGameResume;
    }

    private void UpdateText()
    {
        text.text = Localization.Instance.GetText("quit");
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameExit()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // The text is set each time the panel opens, so a language change made while it was hidden
        // still shows.
        UpdateText();
    }

    private void OnGameResume()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

	private void Yes()
	{
		Application.Quit();
	}

    private void No()
    {
        GameController.GameResume();
    }
}
