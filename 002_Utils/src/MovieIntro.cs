/*
 * Each frame, loads the next scene in build order once the video's playback time reaches the clip
 * length.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

using Image = UnityEngine.UI.Image;


public class MovieIntro : MonoBehaviour {
    [SerializeField] VideoPlayer player;



    void Update() {
        if (player.time >= player.clip.length) {
            NextScene();
        }
    }

    public void NextScene() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
