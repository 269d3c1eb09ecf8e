using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel always handling some main game things, like pause, score, etc.
/// </summary>
public class InGameUIPanel : UIPanel, SingletonObject
{
    public static InGameUIPanel Instance;

    /// <summary>
    /// Will be putted to player. Pause current game. Show/hide pause menu.
    /// </summary>
    public Button PauseButton;
    /// <summary> How much time passed since game have started, in seconds </summary>
    public Text GameTimeText;
    /// <summary> Score table </summary>
    public Text ScoreText;

    public override void Initialize()
    {
        base.Initialize();

        Instance = this;
        PauseButton.onClick.AddListener(OnPauseButton);
        ScoreText.text = "0";

        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        // Hide other game UI panels
        if (SelfieUIPanel.Instance)
            SelfieUIPanel.Instance.Hide();
        if(DialogueUIPanel.Instance)
            DialogueUIPanel.Instance.Hide();
        if (DogUIPanel.Instance)
            DogUIPanel.Instance.Hide();
        if (SkateboardUIPanel.Instance)
            SkateboardUIPanel.Instance.Hide();
        if (ClockUIPanel.Instance)
            ClockUIPanel.Instance.Hide();
    }

    public override void Show()
    {
        base.Show();

        // Hide other game UI panels
        if (SelfieUIPanel.Instance)
            SelfieUIPanel.Instance.Hide();
        if (DialogueUIPanel.Instance)
            DialogueUIPanel.Instance.Hide();
        if (DogUIPanel.Instance)
            DogUIPanel.Instance.Hide();
        if (SkateboardUIPanel.Instance)
            SkateboardUIPanel.Instance.Hide();
        if (ClockUIPanel.Instance)
            ClockUIPanel.Instance.Hide();

        Refresh();
    }

    void OnPauseButton()
    {
        Game.Instance.PauseResumeToggle();
    }

    void LateUpdate()
    {

    }

    /// <summary>
    /// We have simple kind of UI will be to everytime refresh it then by calling this method.
    /// If UI will became complicated - we will make observer.
    /// </summary>
    public void Refresh()
    {
        ScoreText.text = Game.Instance.Score.ToString();
    }
}
