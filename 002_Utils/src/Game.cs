using System.Linq;
using UnityEngine;

/// <summary>
/// Main game controller: initializes every singleton of the scene, runs the mini games and keeps the score.
/// </summary>
public class Game : MonoBehaviour
{
    public enum EPlayState
    {
        Undefinied,
        Basic,
        Dialogue,
        Dog,
        Selfie,
        Skateboard
    }

    public static Game Instance;

    /// <summary> How long the intro panel shows. In seconds, 0 or less skips it </summary>
    public float IntroDuration = 2.0f;
    /// <summary> Break between two mini games. In seconds </summary>
    public float BreakDuration = 0.5f;

    public EPlayState CurrentPlayState = EPlayState.Undefinied;
    /// <summary> Mini games won in this run </summary>
    public int Score;

    public System.Action OnSceneSuccessed;
    public System.Action OnSceneFailed;

    bool IsPlaying;
    bool IsPaused;

    /// <summary> How much time passed since the intro or the break began </summary>
    float Elapsed;

    /// <summary> Player tapped in this frame </summary>
    public bool WasPlayerAction => Input.GetMouseButtonDown(0);

    void Awake()
    {
        Instance = this;
        OnSceneSuccessed += () =>
        {
            Score++;
            InGameUIPanel.Instance.Refresh();
        };

        // Panels hide themselves through the blocking screen, so it goes first
        foreach (var singleton in FindObjectsOfType<MonoBehaviour>(true).OfType<SingletonObject>().OrderBy(s => !(s is BlockingScreen)))
        {
            singleton.Initialize();
        }
    }

    void Update()
    {
        if (IntroUIPanel.Instance.gameObject.activeSelf)
        {
            Elapsed += Time.deltaTime;
            if (Elapsed >= IntroDuration)
            {
                GoToMainMenu();
            }
        }
        else if (IsDuringGame() && CurrentPlayState == EPlayState.Basic)
        {
            Elapsed += Time.deltaTime;
            if (Elapsed >= BreakDuration)
            {
                StartMiniGame((EPlayState)Random.Range((int)EPlayState.Dialogue, (int)EPlayState.Skateboard + 1));
            }
        }
    }

    public void StartMiniGame(EPlayState state)
    {
        Elapsed = 0.0f;
        CurrentPlayState = state;
        switch (state)
        {
            case EPlayState.Dialogue:
                DialogueUIPanel.Instance.Setup(Random.Range(0, DialogueUIPanel.Instance.Buttons.Count));
                DialogueUIPanel.Instance.Show();
                break;
            case EPlayState.Dog:
                DogUIPanel.Instance.Show();
                break;
            case EPlayState.Selfie:
                SelfieUIPanel.Instance.Show();
                break;
            case EPlayState.Skateboard:
                SkateboardUIPanel.Instance.Show();
                break;
        }
    }

    public bool IsDuringGame()
    {
        return IsPlaying && !IsPaused;
    }

    public void PlayGame()
    {
        Score = 0;
        MainMenuUIPanel.Instance.Hide();
        SummaryUIPanel.Instance.Hide();
        InGameUIPanel.Instance.Show();
        CurrentPlayState = EPlayState.Basic;
        Elapsed = 0.0f;
        IsPlaying = true;
    }

    public void FinishGame()
    {
        IsPlaying = false;
        CurrentPlayState = EPlayState.Undefinied;
        InGameUIPanel.Instance.Hide();
        SummaryUIPanel.Instance.Show();
    }

    public void PauseResumeToggle()
    {
        IsPaused = !IsPaused;
        if (IsPaused)
            PauseUIPanel.Instance.Show();
        else
            PauseUIPanel.Instance.Hide();
    }

    public void RestartGame()
    {
        IsPaused = false;
        PauseUIPanel.Instance.Hide();
        PlayGame();
    }

    public void GoToMainMenu()
    {
        IsPlaying = false;
        IsPaused = false;
        CurrentPlayState = EPlayState.Undefinied;
        IntroUIPanel.Instance.Hide();
        InGameUIPanel.Instance.Hide();
        PauseUIPanel.Instance.Hide();
        SummaryUIPanel.Instance.Hide();
        MainGameView.Instance.gameObject.SetActive(true);
        MainMenuUIPanel.Instance.Show();
    }
}
