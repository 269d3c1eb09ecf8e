/*
 * Fades an optional background in, then fades a logo in, holds it, fades it out, and then loads
 * the next scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

using Image = UnityEngine.UI.Image;
using Sequence = DG.Tweening.Sequence;


public class LogoInOut : MonoBehaviour {
    [SerializeField] Image image;
    [SerializeField] float inTime;
    [SerializeField] float outTime;
    [SerializeField] float showTime;

    [SerializeField] Image bg;
    [SerializeField] float bgTweenTime;

    void Start() {
        Sequence mySequence = DOTween.Sequence();
        if (bg != null) {
            // Both images start fully transparent, so each fade runs up from zero alpha.
            bg.color = new Color(1, 1, 1, 0);
            mySequence.Append(bg.DOFade(1, bgTweenTime));
        }
        image.color = new Color(1, 1, 1, 0);
        // Appended tweens play one after another, and SetDelay holds the logo visible for showTime
        // before it fades out.
        mySequence.Append(image.DOFade(1, inTime)).Append(image.DOFade(0, outTime).SetDelay(showTime)).OnComplete(NextScene);
    }

    public void NextScene() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
