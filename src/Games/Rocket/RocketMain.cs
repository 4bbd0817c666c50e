using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Game script that only the game's pointer class names; no member of it is called.
    /// </summary>
    public class RocketMain : MonoBehaviour
    {
    }
}
