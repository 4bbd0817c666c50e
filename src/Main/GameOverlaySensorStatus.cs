/*
 * Registers this object's transform as the popup parent with ConnectionMonitor on wake, but only
 * if the monitor instance already exists.
 */
using UnityEngine;

namespace Main
{
    public class GameOverlaySensorStatus : MonoBehaviour
    {
        private void Awake()
        {
            if (ConnectionMonitor.Instance != null)
            {
                ConnectionMonitor.Instance.RegisterUiCanvas(transform);
            }
        }
    }
}
