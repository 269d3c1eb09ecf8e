/*
 * Component whose single public method writes the given string to Unity's debug log.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class DebugLog : MonoBehaviour
    {
        public void Log(string log)
        {
            Debug.Log(log);
        }
    }
}
