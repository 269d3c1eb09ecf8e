/// <summary>
/// Base panel component: Show activates its GameObject, first calling BlockingScreen.Instance.Show
/// when WithBlockingScree is set, and Hide deactivates it, then calls BlockingScreen.Instance.Hide
/// whatever that flag is.
/// </summary>
public class UIPanel : UnityEngine.MonoBehaviour
{
    public bool WithBlockingScree;

    public UIPanel()
    {
    }

    public virtual void Initialize()
    {
    }

    public virtual void Show()
    {
        if (this.WithBlockingScree)
            BlockingScreen.Instance.Show(this.gameObject);
        this.gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        this.gameObject.SetActive(false);
        BlockingScreen.Instance.Hide(this.gameObject);
    }
}
