using UnityEngine;

namespace Games.Tilt_Table
{
    /// <summary>
    /// Game script that only the game's pointer class names; no member of it is called.
    /// </summary>
    public class TiltController : MonoBehaviour
    {
    }
}
