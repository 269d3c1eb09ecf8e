/*
 * Pause panel that stores itself as the static Instance, forwards Resume to
 * Game.Instance.PauseResumeToggle and Restart to Game.Instance.RestartGame, and hides itself after
 * Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseUIPanel : UIPanel, SingletonObject
{
	public static PauseUIPanel Instance;

	public Button ResumeButton;

	public Button RestartButton;

	public override void Initialize()
	{
		Instance = this;
		ResumeButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnResumeButton));
		RestartButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnRestartButton));
		Hide();
	}

	private void OnResumeButton()
	{
		Game.Instance.PauseResumeToggle();
	}

	private void OnRestartButton()
	{
		Game.Instance.RestartGame();
	}
}
