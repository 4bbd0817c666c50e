/*
 * Static slot for the shared TiltController reference, null until something assigns it.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Games.Tilt_Table
{
    public static class TiltTableLocationPointer
    {
        public static TiltController controller;
    }
}
