using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel for Dog game.
/// </summary>
public class DogUIPanel : UIPanel, SingletonObject
{
    public static DogUIPanel Instance;

    public Image PlayerPortrait;
    public Animator PlayerAnimator;
    public Image EnemyPortrait;

    public Image ProgressBarImage;

    public AudioSource DogEat;

    public AudioSource DogSuccess;


    /// <summary> How much time to wait for some reaction. In seconds </summary>
    float Duration = 4.0f;
    /// <summary> How much time after timer run out to wait before get off </summary>
    float EndSceneDuration = 0.5f;

    /// <summary> How much clicks should be made to finish mini game </summary>
    int ClickCountThreshold = 25;

    /// <summary> How much clicks was made </summary>
    int ClickCounter;

    /// <summary> How much time passed  </summary>
    [Header("Runtime")]
    float Elapsed;

    public override void Initialize()
    {
        Instance = this;
    }

    public override void Show()
    {
        base.Show();
        enabled = true;

        ClockUIPanel.Instance.Show();
        ClockUIPanel.Instance.Setup(Duration);

        Elapsed = 0.0f;
        ClickCounter = 0;
        ProgressBarImage.rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
        PlayerAnimator.Play("DogScreenAnimation");

        Update();
    }

    void Update()
    {
        if (Game.Instance.IsDuringGame() && Game.Instance.CurrentPlayState == Game.EPlayState.Dog)
        {
            Elapsed += Time.deltaTime;
            if (Game.Instance.WasPlayerAction)
            {
                ClickCounter++;
            }

            ProgressBarImage.rectTransform.anchorMax = Vector2.Lerp(ProgressBarImage.rectTransform.anchorMax,
                new Vector2(1.0f - (float)ClickCounter / ClickCountThreshold, ProgressBarImage.rectTransform.anchorMax.y),
                Time.deltaTime * 10.0f);

            if (ClickCounter >= ClickCountThreshold && Elapsed <= Duration)
            {
                PlayerAnimator.Play("DogScreenAnimationSucces");
                DogSuccess.Play();
                StartCoroutine(Delay(EndSceneDuration, Success));
                enabled = false;
            }
            else if (Elapsed >= Duration)
            {

                PlayerAnimator.Play("DogScreenAnimationFailanim");
                DogEat.Play();
                StartCoroutine(Delay(EndSceneDuration, Fail));
                enabled = false;
            }

        }
    }

    void Fail()
    {
        Game.Instance.OnSceneFailed?.Invoke();
        Game.Instance.FinishGame();
    }

    void Success()
    {
        Hide();
        ClockUIPanel.Instance.Hide();

        Game.Instance.CurrentPlayState = Game.EPlayState.Basic;
        Game.Instance.OnSceneSuccessed?.Invoke();
    }

    IEnumerator Delay(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }
}
