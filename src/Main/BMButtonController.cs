using UnityEngine;

namespace Main
{
    /// <summary>
    /// Scene component that LocationPointer can hold; no member of it is called.
    /// </summary>
    public class BMButtonController : MonoBehaviour
    {
    }
}
