using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel for Dialog game.
/// </summary>
public class DialogueUIPanel : UIPanel, SingletonObject
{
    public static DialogueUIPanel Instance;

    public Image PlayerPortrait;
    public Animator PlayerAnimator;
    public Image EnemyPortrait;

    /// <summary> Buttons to notice user choices. Elements are clickable with index, so sorted ascending. </summary>
    public List<Button> Buttons = new List<Button>();

    /// <summary> How much time to wait for some reaction. In seconds </summary>
    float Duration = 2.0f;
    /// <summary> How much time after timer run out to wait before get off </summary>
    float EndSceneDuration = 0.5f;

    /// <summary> Player correct dialogue option </summary>
    int CorrectOption = -1;

    /// <summary> Dialogue option that was choosen by user. -1 if not choosed. </summary>
    int ChoosedOption = -1;

    /// <summary> How much time passed  </summary>
    [Header("Runtime")]
    float Elapsed;

    public override void Initialize()
    {
        Instance = this;

        var index = 0;
        foreach (var button in Buttons)
        {
            int localOption = index;
            button.onClick.AddListener(() => { OnChooseOption(localOption); });
            ++index;
        }
    }

    public void Setup(int correctOption)
    {
        CorrectOption = correctOption;
        ChoosedOption = -1;

        int index = 0;
        foreach (var button in Buttons)
        {
            if (index == correctOption)
                button.targetGraphic.color = Color.green;
            else
                button.targetGraphic.color = Color.white;
            index++;
        }
    }

    public override void Show()
    {
        base.Show();

        ClockUIPanel.Instance.Show();
        ClockUIPanel.Instance.Setup(Duration);

        Elapsed = 0.0f;
        ChoosedOption = -1;

        Update();
    }

    void Update()
    {
        if (Game.Instance.IsDuringGame() && Game.Instance.CurrentPlayState == Game.EPlayState.Dialogue)
        {
            Elapsed += Time.deltaTime;
            if (Elapsed >= Duration)
            {
                if (Elapsed >= Duration + EndSceneDuration)
                {
                    // Timer finished, check result
                    if (ChoosedOption != -1 && ChoosedOption == CorrectOption)
                    {
                        Hide();
                        ClockUIPanel.Instance.Hide();

                        Game.Instance.CurrentPlayState = Game.EPlayState.Basic;
                        Game.Instance.OnSceneSuccessed?.Invoke();
                    }
                    else
                    {
                        Game.Instance.OnSceneFailed?.Invoke();
                        Game.Instance.FinishGame();
                    }
                }
                else
                {
                    if (ChoosedOption != -1)
                    {
                        // Player made his wrong choice - punish him.
                        if (ChoosedOption != CorrectOption)
                        {
                            PlayerAnimator.SetTrigger("Lose");
                        }
                    }

                }
            }
        }
    }

    void OnChooseOption(int option)
    {
        if (ChoosedOption == -1)
        {
            if (Elapsed < Duration)
            {
                ChoosedOption = option;
                if (ChoosedOption != CorrectOption)
                {
                    // Player made his wrong choice - punish him.
                    PlayerAnimator.SetTrigger("Lose");
                }
            }
        }
    }
}
