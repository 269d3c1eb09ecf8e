using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen blocking what lies under the panels that asked for it. Active while any of them is open.
/// </summary>
public class BlockingScreen : MonoBehaviour, SingletonObject
{
    public static BlockingScreen Instance;

    /// <summary> Panels that asked for the screen and are still open </summary>
    readonly HashSet<GameObject> Requesters = new HashSet<GameObject>();

    public void Initialize()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show(GameObject requester)
    {
        Requesters.Add(requester);
        gameObject.SetActive(true);
    }

    public void Hide(GameObject requester)
    {
        Requesters.Remove(requester);
        gameObject.SetActive(Requesters.Count > 0);
    }
}
