/*
 * End-of-game summary panel: Show compares Game.Instance.Score with the best score stored under
 * "Score", saves and highlights a new record, plays the fail sound, opens the leaderboards and
 * uploads the score. Restart and Main Menu act only once more than 0.3 s of unscaled time has
 * passed since Show; Space presses Restart.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryUIPanel : UIPanel, SingletonObject
{
	public static SummaryUIPanel Instance;

	public Button RestartButton;

	public Button MainMenuButton;

	public Text GameTimeText;

	public Text ScoreText;

	public Text BestText;

	public AudioSource FailSound;

    private float Elapsed;

    [SerializeField]
    private Leaderboards leaderboards;

	public override void Initialize()
	{
		Instance = this;
		RestartButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnRestartButton));
		MainMenuButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnMainMenuButton));
        // Fills the leaderboard rows with dashes and starts the first download when the panel is
        // set up, before any summary is shown.
        leaderboards.Init();

		Hide();
	}

	public override void Show()
	{
		base.Show();

		int bestScore = PlayerPrefs.GetInt("Score", 0);
        bool isNew = false;
	    // Only a strictly higher score counts as a record; equalling the best shows the plain
	    // score.
	    if (bestScore < Game.Instance.Score)
	    {
            isNew = true;
	        PlayerPrefs.SetInt("Score", Game.Instance.Score);
	        PlayerPrefs.Save();
	    }

        if (isNew)
	    {
	        ScoreText.color = Color.green;
	        ScoreText.text = "NEW RECORD! " + Game.Instance.Score;
	    }
        else
	    {
	        ScoreText.color = Color.white;
	        ScoreText.text = "Score:" + Game.Instance.Score;
	    }

	    BestText.text = "Best: " + PlayerPrefs.GetInt("Score", 0);

		FailSound.Play();
	    Elapsed = 0;

        leaderboards.Show();
	    // Upload decides from the lists stored by the last completed downloads; if none has
	    // completed, nothing is sent.
	    leaderboards.Upload(Game.Instance.Score);
    }

	private void OnRestartButton()
	{
		if (Elapsed > 0.3f)
		{
			Game.Instance.RestartGame();
		}
		
	}

	private void OnMainMenuButton()
	{
		if (Elapsed > 0.3f)
		{
			Game.Instance.GoToMainMenu();
		}
		
	}

	private void Update()
	{
	    // Unscaled time keeps the 0.3 s delay counting even while Time.timeScale is 0.
	    Elapsed += Time.unscaledDeltaTime;
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if (RestartButton.gameObject.activeSelf)
			{
				RestartButton.onClick.Invoke();
			}
		}
	}
}
