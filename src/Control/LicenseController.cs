using UnityEngine;

namespace Control
{
    /// <summary>
    /// Scene component that LocationPointer can hold; no member of it is called.
    /// </summary>
    public class LicenseController : MonoBehaviour
    {
    }
}
