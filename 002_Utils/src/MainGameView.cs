using UnityEngine;

/// <summary>
/// Root of the game view: main menu, HUD, mini games and summary. Hidden while the intro shows.
/// </summary>
public class MainGameView : MonoBehaviour, SingletonObject
{
    public static MainGameView Instance;

    public void Initialize()
    {
        Instance = this;
    }
}
