/*
 * On start, goes straight to the main menu when the intro duration is zero or less; otherwise it
 * hides the main view and shows the intro panel.
 */
using UnityEngine;

/// <summary>
/// Controller for main game UI.
/// </summary>
public class MainGameUI : MonoBehaviour, SingletonObject
{
    public static MainGameUI Instance;

    public void Initialize()
    {
        Instance = this;
    }

    void Start()
    {
        if (Game.Instance.IntroDuration <= 0f)
        {
            Game.Instance.GoToMainMenu();
        }
        else
        {
            MainGameView.Instance.gameObject.SetActive(false);
            IntroUIPanel.Instance.Show();
        }
    }
}
