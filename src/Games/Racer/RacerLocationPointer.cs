/*
 * Static slot for the shared RacerMain reference, null until something assigns it.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Racer
{
    public static class RacerLocationPointer
    {
        public static RacerMain mainScript;
    }
}
