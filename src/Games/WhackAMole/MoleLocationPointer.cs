/*
 * Static slot for the shared GameManager reference, null until something assigns it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Games.WhackAMole
{
    public static class MoleLocationPointer
    {
        public static GameManager mainScript;
    }
}
