/*
 * Drives the game scenes end to end through Host text commands such as wait, key, click, press,
 * call and type, and checks which panels are shown, the texts, the score and the saved data.
 * Scenes are loaded by build index: 0 is the logo, 1 the movie and 2 the main scene. The Menu and
 * Play helpers skip the intro and jump straight into a chosen mini game. The leaderboard test
 * points HttpClient's default proxy at a local fake server, so requests meant for dreamlo.com are
 * answered there.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : Frames
{
    /// <summary>
    /// Commands run in the given order, and each waits for Host to finish before the next starts.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
    }

    /// <summary>
    /// An object counts only while it is active in the hierarchy, so a panel under an inactive
    /// parent counts as hidden.
    /// </summary>
    static bool Shown(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);

    static string Text(string name) => Host.Find<Text>(name).text;

    static int Score => Game.Instance.Score;

    /// <summary> The main scene without its intro </summary>
    static void Menu()
    {
        // The intro duration is set to zero after the scene loads, and a 0.02 s wait then lets the
        // main menu appear.
        Engine.Load(2);
        Game.Instance.IntroDuration = 0;
        Run("wait 0.02");
    }

    /// <summary> From the main menu, a run started with Space, then that mini game </summary>
    static void Play(Game.EPlayState miniGame)
    {
        Menu();
        Run("key Space");
        // Space starts a run in its Basic state, and StartMiniGame then goes straight to the
        // chosen mini game.
        Game.Instance.StartMiniGame(miniGame);
    }

    [Fact]
    public void LogoFadesInHoldsFadesOutThenTheMovieLoads()
    {
        Engine.Load(0);
        // Expected timeline: at 0.26 s the background is half faded in, at 1.26 s the logo image
        // is fully opaque, at 2.36 s it is fading out, and by 2.66 s scene 1 is active.
        Run("wait 0.26");
        Assert.InRange(Host.Find<Image>("bg").color.a, 0.3f, 0.7f);
        Run("wait 1");
        Assert.Equal(1, Host.Find<Image>("image").color.a);
        Run("wait 1.1");
        Assert.InRange(Host.Find<Image>("image").color.a, 0.01f, 0.99f);
        Run("wait 0.3");
        Assert.Equal(1, Engine.ActiveScene);
    }

    [Fact]
    public void MovieLoadsTheMainSceneOncePlayed()
    {
        Engine.Load(1);
        // At 1.9 s the movie scene is still active, and by 2.1 s the main scene has been loaded.
        Run("wait 1.9");
        Assert.Equal(1, Engine.ActiveScene);
        Run("wait 0.2");
        Assert.Equal(2, Engine.ActiveScene);
    }

    [Fact]
    public void IntroGivesWayToTheMainMenu()
    {
        Engine.Load(2);
        Run("wait 1.9");
        Assert.True(Shown("IntroUIPanel"));
        Assert.False(Shown("MainGameView"));
        Run("wait 0.2");
        Assert.False(Shown("IntroUIPanel"));
        Assert.True(Shown("MainMenuUIPanel"));

        // Menu reloads scene 2 and shows the menu at once, without waiting out the intro.
        Menu();
        Assert.True(Shown("MainMenuUIPanel"));
    }

    [Fact]
    public void SpaceStartsARunThatStartsAMiniGameWithTheClock()
    {
        Play(Game.EPlayState.Basic);
        Assert.False(Shown("MainMenuUIPanel"));
        Assert.Equal("0", Text("ScoreText"));
        Run("wait 0.5");
        // Half a second after Basic starts, the run has moved to another mini game, and that
        // game's panel, named after its state followed by "UIPanel", is shown.
        Assert.NotEqual(Game.EPlayState.Basic, Game.Instance.CurrentPlayState);
        Assert.True(Shown(Game.Instance.CurrentPlayState + "UIPanel"));
        Run("wait 1.5");
        Assert.True(Host.Find<Image>("ClockFiller").fillAmount < 0.9f);
    }

    [Fact]
    public void GreenDialogueOptionWinsAndTheRunGoesOn()
    {
        Play(Game.EPlayState.Dialogue);
        // Single requires exactly one green button, the winning option, and fails on zero or on
        // several.
        var green = DialogueUIPanel.Instance.Buttons.Single(b => b.targetGraphic.color.Equals(Color.green));
        Run("press " + green.gameObject.name, "wait 2.6");
        Assert.Equal("1", Text("ScoreText"));
        // Half a second after the win a new mini game is running, and the score is still 1.
        Run("wait 0.5");
        Assert.NotEqual(Game.EPlayState.Basic, Game.Instance.CurrentPlayState);
        Assert.Equal("1", Text("ScoreText"));
    }

    [Fact]
    public void WrongOrNoDialogueOptionLoses()
    {
        Play(Game.EPlayState.Dialogue);
        // A white button is a wrong option. The second run presses nothing, and running out of
        // time also ends at the summary.
        Run("press " + DialogueUIPanel.Instance.Buttons.First(b => b.targetGraphic.color.Equals(Color.white)).gameObject.name, "wait 2.6");
        Assert.True(Shown("SummaryUIPanel"));

        Play(Game.EPlayState.Dialogue);
        Run("wait 2.6");
        Assert.True(Shown("SummaryUIPanel"));
    }

    /// <summary> Dog: 25 taps within 4 s. Selfie: a tap while safe. Skateboard: a tap in the action window. </summary>
    [Theory]
    [InlineData(Game.EPlayState.Dog, "click 25|wait 0.6", "click 24|wait 4.2")]
    [InlineData(Game.EPlayState.Selfie, "wait 0.4|call SetSafe|click|wait 2.2", "wait 0.4|call SetUnsafe|click|wait 2.2")]
    [InlineData(Game.EPlayState.Skateboard, "wait 0.4|call OnCanActionWindow|click|wait 2", "wait 0.4|call OnCantActionWindow|click|wait 2")]
    public void TapMiniGameWinsAPointOrLosesTheRun(Game.EPlayState miniGame, string win, string lose)
    {
        // Each InlineData string is split on '|' into commands. For example, the Dog game wins
        // with 25 clicks and a 0.6 s wait, and loses with 24 clicks and a 4.2 s wait, which runs
        // past its 4 s limit. Selfie and Skateboard force their state with a call before the tap.
        Play(miniGame);
        Run(win.Split('|'));
        Assert.Equal(1, Score);

        Play(miniGame);
        Run(lose.Split('|'));
        Assert.True(Shown("SummaryUIPanel"));
    }

    [Fact]
    public void PauseStopsTheTimersAndShowsTheBlockingScreen()
    {
        Play(Game.EPlayState.Dog);
        Run("wait 1", "press PauseButton");
        // The clock filler is read after 1 s of play and must keep the same value through 5 s of
        // pause.
        float fill = Host.Find<Image>("ClockFiller").fillAmount;
        Run("wait 5");
        Assert.True(Shown("PauseUIPanel") && Shown("BlockingScreen") && Shown("DogUIPanel"));
        Assert.Equal(fill, Host.Find<Image>("ClockFiller").fillAmount);

        // After resuming, 25 clicks still win, so the Dog game carried on from where it was
        // paused.
        Run("press ResumeButton", "click 25", "wait 0.6");
        Assert.False(Shown("PauseUIPanel") || Shown("BlockingScreen"));
        Assert.Equal(1, Score);

        // Restart from the pause screen resets the score to 0 and the state to Basic.
        Run("press PauseButton", "press RestartButton");
        Assert.False(Shown("PauseUIPanel"));
        Assert.Equal(0, Score);
        Assert.Equal(Game.EPlayState.Basic, Game.Instance.CurrentPlayState);
    }

    [Fact]
    public void SummaryShowsANewRecordAndKeepsTheBest()
    {
        Play(Game.EPlayState.Dog);
        Run("click 25", "wait 0.6");
        // Dog is started again and left untapped, so 4.6 s runs past its limit and the run ends
        // with 1. That score is a new record, shown in green and written to PlayerPrefs.json in
        // this test's data folder.
        Game.Instance.StartMiniGame(Game.EPlayState.Dog);
        Run("wait 4.6");
        Assert.Equal("NEW RECORD! 1", Text("ScoreText"));
        Assert.Equal(Color.green, Host.Find<Text>("ScoreText").color);
        Assert.Equal("Best: 1", Text("BestText"));
        Assert.True(Shown("BlockingScreen"));
        Assert.Contains("\"Score\":\"1\"", File.ReadAllText(Path.Combine(Application.dataPath, "PlayerPrefs.json")));

        Run("press MainMenuButton");
        Assert.True(Shown("SummaryUIPanel"));
        // The first MainMenuButton press leaves the summary shown; a second press after 0.3 s
        // returns to the menu.
        Run("wait 0.3", "press MainMenuButton");
        Assert.True(Shown("MainMenuUIPanel"));
        Assert.False(Shown("SummaryUIPanel") || Shown("BlockingScreen"));

        Run("key Space");
        Game.Instance.StartMiniGame(Game.EPlayState.Dog);
        Run("wait 4.6");
        // A run that ends with 0 shows the plain score text, and the best score stays 1.
        Assert.Equal("Score:0", Text("ScoreText"));
        Assert.Equal("Best: 1", Text("BestText"));
    }

    [Fact]
    public async Task LossPutsThePlayerOnBothBoards()
    {
        int port = FreePort();
        // DefaultProxy is static and shared by later tests, so the old value is kept here and
        // restored in finally.
        var server = DreamloServer.Start(port, new[] { "DAILY_PRIVATE_CODE=DAILY_PUBLIC_CODE", "GLOBAL_PRIVATE_CODE=GLOBAL_PUBLIC_CODE" });
        var proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");
        try
        {
            // Bob's score of 5 is added to the daily board before the menu loads, so he is in the
            // first daily row.
            await new HttpClient().GetStringAsync("http://dreamlo.com/lb/DAILY_PRIVATE_CODE/add/Bob/5");
            PlayerPrefs.SetString("Nick", "Ace");
            Menu();
            var lines = Object.FindObjectsOfType<Text>(true);
            string Line(string name) => lines.Single(t => t.gameObject.name == name).text;
            var leaderboards = Object.FindObjectsOfType<Leaderboards>(true).Single();
            // Reflection reads the private globalResults field to wait until the global board has
            // loaded. Empty rows read "-----".
            Until(() => typeof(Leaderboards).GetField("globalResults", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(leaderboards) != null);
            Until(() => Line("daily1") == "1. Bob - 5");
            Assert.Equal("-----", Line("global1"));

            Run("key Space");
            Game.Instance.StartMiniGame(Game.EPlayState.Skateboard);
            // The untapped Skateboard game ends the run within 2.2 s with a score of 0, which is
            // sent for Ace to both boards. Ace ranks below Bob on the daily board and first on the
            // empty global one.
            Run("wait 2.2");
            Until(() => Line("daily2") == "2. Ace - 0" && Line("global1") == "1. Ace - 0");
            Assert.Equal("-----", Line("global2"));
            Run("call ShowGlobal");
            // ShowGlobal shows the global scroll and hides the daily one.
            Assert.True(Shown("globalScroll") && !Shown("dailyScroll"));
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
            server.Stop();
        }
    }

    [Fact]
    public void NicknameIsValidatedAndSaved()
    {
        Menu();
        // The default nickname is "Player" followed by four digits.
        Assert.Matches("^Player [0-9]{4}$", Text("nickanemePreview"));

        Run("call OpenDialog");
        // The cases are 2 characters (too short), 11 characters (too long) and angle brackets
        // (invalid characters); each must leave its message in errorText.
        foreach (var (name, error) in new[] { ("ab", "Nickname too short"), ("abcdefghijk", "Nickname too long"), ("a<b>", "Nickname has invalid characters") })
        {
            Run("type textfield " + name, "call CloseDialog");
            Assert.Equal(error, Text("errorText"));
        }
        // A valid name closes the dialog, updates the preview and is saved under the "Nick" key.
        Run("type textfield Ace", "call CloseDialog");
        Assert.False(Shown("Dialog"));
        Assert.Equal("Ace", Text("nickanemePreview"));
        Assert.Equal("Ace", PlayerPrefs.GetString("Nick"));
    }

    [Fact]
    public void DebugLogWritesToTheLog()
    {
        Engine.Load(2);
        var log = new StringWriter();
        var console = System.Console.Out;
        // The console is redirected only around the command and is restored before the check, so
        // the captured text holds just the logged line.
        System.Console.SetOut(log);
        Run("call Log hello");
        System.Console.SetOut(console);
        Assert.Equal("hello", log.ToString().Trim());
    }
}
