/*
 * Main menu panel: Initialize stores it as the static Instance, links the start button to
 * Game.Instance.PlayGame and hides the panel, and Space presses that button while its object is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIPanel : UIPanel, SingletonObject
{
	public static MainMenuUIPanel Instance;

	public Button StartGameButton;

	public Button CreditsButton;

	public override void Initialize()
	{
		Instance = this;
		StartGameButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnStartGameButton));
		Hide();
	}

	private void OnStartGameButton()
	{
		Game.Instance.PlayGame();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if (StartGameButton.gameObject.activeSelf)
			{
				StartGameButton.onClick.Invoke();
			}
		}
	}
}
