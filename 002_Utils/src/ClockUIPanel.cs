using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel getting shoved into player and shows some clock fill.
/// </summary>
public class ClockUIPanel : UIPanel, SingletonObject
{
    public static ClockUIPanel Instance;

    /// <summary> Clock filler MEIN GOTT closer to 0 sec left </summary>
    public Image ClockFiller;
    /// <summary> Indicator ticking down </summary>
    public Image ClockLine;

    public Animator MyAnimator;

    /// <summary> How much time passed </summary>
    [Header("Runtime")]
    float Elapsed;

    /// <summary> How much time from start to failure </summary>
    float Duration = 2.0f;
    /// <summary> Previous frame animation value, to detect if tick </summary>
    float prevQuant;

    public override void Initialize()
    {
        Instance = this;
    }

    public void Setup(float duration)
    {
        Duration = duration;
    }

    public override void Show()
    {
        base.Show();
        Elapsed = 0.0f;
        ClockFiller.fillAmount = 1.0f;
        prevQuant = -1;
        Update();

    }

    public void Update()
    {
        if (ClockFiller && Game.Instance.IsDuringGame())
        {
            if(Game.Instance.CurrentPlayState != Game.EPlayState.Undefinied)
            {
                Elapsed += Time.deltaTime;
                float progress = Mathf.Min(1.0f, (Elapsed + 0.1f) / Duration);
                

                float quant = Mathf.Floor(progress * 4) / 4;
                float lerpTo = Mathf.Lerp(ClockFiller.fillAmount, 1.0f - quant, Time.deltaTime * (10.0f + (10.0f/Duration)));
                ClockFiller.fillAmount = lerpTo;
                if (prevQuant != quant)
                {
                    prevQuant = quant;
                    MyAnimator.SetTrigger("Tick");
                }
                ClockLine.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, ClockFiller.fillAmount * 360.0f);
            }
        }
    }
}
