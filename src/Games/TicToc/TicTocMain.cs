using UnityEngine;

namespace Games.TicToc
{
    /// <summary>
    /// Game script that only the game's pointer class names; no member of it is called.
    /// </summary>
    public class TicTocMain : MonoBehaviour
    {
    }
}
