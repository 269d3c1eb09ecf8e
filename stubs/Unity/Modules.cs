// Stand-in for Unity's UI, Events, Networking, SceneManagement and Video modules, not Unity itself:
// only the members this project calls. UnityWebRequest does a real HTTP GET with HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToList()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
        public Graphic targetGraphic;
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary> Loads at the start of the next frame. </summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.PendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    /// <summary> Plays once from the start: time advances with the frames while it is enabled, up to the clip's end. </summary>
    public class VideoPlayer : MonoBehaviour
    {
        public VideoClip clip;
        public double time;

        void Update() => time = Math.Min(time + Time.deltaTime, clip.length);
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        string url;
        public bool isNetworkError, isHttpError;
        public string error;
        public readonly DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's UnityWebRequest.Dispose releases the
        /// request's native resources and aborts it if it is still in progress.
        /// </summary>
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        async Task Send()
        {
            try
            {
                using var client = new HttpClient();
                var response = await client.GetAsync(url);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                downloadHandler.text = Encoding.UTF8.GetString(downloadHandler.data);
                isHttpError = (int)response.StatusCode >= 400;
                if (isHttpError) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                downloadHandler.isDone = true;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        internal Task task;

        public bool isDone => task.IsCompleted;
    }

    public class DownloadHandler
    {
        public bool isDone;
        public string text;
        public byte[] data;
    }
}
