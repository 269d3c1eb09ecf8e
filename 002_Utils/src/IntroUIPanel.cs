/*
 * Panel that only registers itself as the static instance on Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroUIPanel : UIPanel, SingletonObject {



    public static IntroUIPanel Instance;

    public override void Initialize()
    {
        Instance = this;
    }


}
