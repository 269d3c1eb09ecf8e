/*
 * Runs a timed selfie scene while the game is in the Selfie play state: the player must freeze the
 * running player animation while SetSafe has marked the moment safe. Show resets the timer,
 * portraits and flash, starts the clock panel for Duration seconds and restarts the animator at a
 * random time. After Duration the flash fades over EndSceneDuration; then the scene succeeds and
 * returns to the Basic state only if the player stopped on a safe moment, otherwise it reports
 * failure and finishes the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelfieUIPanel : UIPanel, SingletonObject
{

	public static SelfieUIPanel Instance;

	public Image PlayerPortrait;

	public Animator PlayerAnimator;

	public Image EnemyPortrait;

	public CanvasGroup FlashCanvasGroup;

	public AudioSource FlashSound;

	public AudioSource OopsSound;

	[Header("Runtime")]
	private float Elapsed;

	private float Duration = 2f;
	private float EndSceneDuration = 0.5f;

	private bool safe;

	private bool WasStopped;

	private bool WasStoppedOnSafe;

	private Vector3 DefaultEnemyPortraitPos;

	private Vector3 DefaultPlayerPortraitPos;

	private bool WasFlash;

	public override void Initialize()
	{
		Instance = this;

		// Positions are read once so that each Show can put the portraits back.
		DefaultEnemyPortraitPos = EnemyPortrait.transform.position;
		DefaultPlayerPortraitPos = PlayerPortrait.transform.position;
	}

	public override void Show()
	{
		base.Show();

		ClockUIPanel.Instance.Show();
		ClockUIPanel.Instance.Setup(Duration);

		Elapsed = 0;
		FlashCanvasGroup.alpha = 0;
		
		WasStopped = false;
		WasStoppedOnSafe = false;
		WasFlash = false;

		EnemyPortrait.transform.position = DefaultEnemyPortraitPos;
		PlayerPortrait.transform.position = DefaultPlayerPortraitPos;

		// The normalized start time passed to Play is random from 0 to 0.5.
		PlayerAnimator.playbackTime = UnityEngine.Random.Range(0f, 1f);
		PlayerAnimator.enabled = true;
		PlayerAnimator.Play(string.Empty, -1, UnityEngine.Random.Range(0f, 0.5f));

		// Runs one tick at once, so Elapsed starts at this frame's deltaTime.
		Update();
	}

	private void Update()
	{
		if (Game.Instance.IsDuringGame() && Game.Instance.CurrentPlayState == Game.EPlayState.Selfie)
		{
			Elapsed += Time.deltaTime;
		
			// Input counts only once per round, between 0.3 s and Duration; a stop on an unsafe
			// moment plays the oops sound and still cannot be retried.
			if (Game.Instance.WasPlayerAction 
				&& Elapsed > 0.3f
				&& !WasStopped 
				&& Elapsed < Duration)
			{
				PlayerAnimator.enabled = false;
				WasStopped = true;
				if (safe)
				{
					WasStoppedOnSafe = true;
				}
				else
				{
					OopsSound.Play();
				}
			}

			if (Elapsed > Duration)
            {
                PlayerAnimator.enabled = false;
                // Alpha falls from 1 to 0 over EndSceneDuration; e.g. 0.25 s past Duration with
                // 0.5 s gives 0.5.
                FlashCanvasGroup.alpha = 1f - (Elapsed - Duration)/EndSceneDuration;
				if (!WasFlash)
				{
					// A round with no stop at all plays the oops sound once, together with the
					// flash.
					if (!WasStopped && !WasStoppedOnSafe)
					{
						OopsSound.Play();
					}
					
					WasFlash = true;
                    FlashSound.Play();
                }

                if (Elapsed > Duration + EndSceneDuration)
                {
                    if (!WasStopped || !WasStoppedOnSafe)
					{
						if (Game.Instance.OnSceneFailed != null)
						{
							Game.Instance.OnSceneFailed();
						}
						Game.Instance.FinishGame();
					}
                    else
                    {
                        Hide();
						ClockUIPanel.Instance.Hide();
						Game.Instance.CurrentPlayState = Game.EPlayState.Basic;
						if (Game.Instance.OnSceneSuccessed != null)
						{
							Game.Instance.OnSceneSuccessed();
						}
					}
				}
			}
		}
		
	}

	public void SetSafe()
	{
		safe = true;
	}

	public void SetUnsafe()
	{
		safe = false;
	}
}
