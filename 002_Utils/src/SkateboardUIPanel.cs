/*
 * Runs a timed skateboard jump scene while the game is in the Skateboard play state. Show resets
 * the flags, restarts both animators, triggers the player's shock animation and activates one
 * random flying object, whose sound starts after 0.75 s. OnCanActionWindow and OnCantActionWindow
 * open and close the window in which a jump succeeds, and OnTryFailAction plays the fail animation
 * and punch sound unless a jump already succeeded. After Duration plus EndSceneDuration the scene
 * returns to the Basic state if a jump landed in the window; otherwise it reports failure and
 * finishes the game.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SkateboardUIPanel : UIPanel, SingletonObject
{
	public static SkateboardUIPanel Instance;

	public Image PlayerPortrait;

	public Animator PlayerAnimator;

	public Animator MyAnimator;

	public AudioSource PunchSound;

	[Header("Runtime")]
	private float Elapsed;
    private bool WasActionSuccess;
    private bool CanDoAction;
	private bool WasAction;

	private bool WasFail;

	public List<GameObject> FlyingObjects = new List<GameObject>();


	private float Duration = 2f;
	private float EndSceneDuration = 0.15f;

	public override void Initialize()
	{
		Instance = this;
	}

	public override void Show()
	{
		base.Show();

		ClockUIPanel.Instance.Show();
		ClockUIPanel.Instance.Setup(Duration);

		Elapsed = 0;
        WasActionSuccess = false;
		WasAction = false;
        CanDoAction = false;
		WasFail = false;

		MyAnimator.playbackTime = 0f;
		MyAnimator.Play(string.Empty, -1);

		PlayerAnimator.playbackTime = 0f;
		PlayerAnimator.Play(string.Empty, -1);
		PlayerAnimator.SetTrigger("Shock");

		// With ints Random.Range excludes the upper bound, so the index is 0 to Count-1; an empty
		// list gives 0 and the loop does nothing.
		int randObj = Random.Range(0, FlyingObjects.Count);
		int counter = 0;
		foreach (var flyingObject in FlyingObjects)
		{
			// Missing or destroyed items are skipped, but counter still advances so it matches
			// list positions; if such an item is chosen, no object is shown.
			if (flyingObject)
			{
				flyingObject.SetActive(counter == randObj);
				if (flyingObject.activeSelf)
				{
					var source = flyingObject.GetComponent<AudioSource>();
					if (source)
					{
						source.PlayDelayed(0.75f);
					}
				}
			}
			counter++;
		}

		Update();
	}

    public void OnCanActionWindow()
    {
        CanDoAction = true;
    }

    public void OnCantActionWindow()
    {
        CanDoAction = false;
    }

	public void OnTryFailAction()
	{
		// A fail after a successful jump is ignored; a fail before it blocks any later jump,
		// because Update checks WasFail.
		if (!WasActionSuccess)
        {
			PlayerAnimator.Play("ScateboardPlayerFail");
			PunchSound.Play();
			WasFail = true;
        }
	}

	private void Update()
	{
		if (Game.Instance.IsDuringGame() && Game.Instance.CurrentPlayState == Game.EPlayState.Skateboard)
		{
			Elapsed += Time.deltaTime;
			// A jump counts once per round, between 0.3 s and Duration and not after a fail; it
			// succeeds only if the window is open at that moment.
			if (Game.Instance.WasPlayerAction 
				&& Elapsed > 0.3f 
                && !WasFail 
				&& !WasAction
				&& Elapsed < Duration)
			{
				WasAction = true;
				PlayerAnimator.Play("ScateboardPlayerJump");
			    if (PlayerPortrait)
			    {
			        PlayerPortrait.transform.DOBlendableLocalMoveBy(new Vector3(0,200,0),0.1f);
			    }
                if (CanDoAction)
                {
                    WasActionSuccess = true;
                }
			}

			// The outcome is decided only once Elapsed passes Duration plus EndSceneDuration, 2.15
			// s with the default values.
			if (Elapsed > Duration)
            {
                if (Elapsed > Duration + EndSceneDuration)
                {
                    if (!WasActionSuccess)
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
}
