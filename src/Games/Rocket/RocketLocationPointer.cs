/*
 * Static slot for the shared RocketMain reference, null until something assigns it.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Games.Rocket
{
    public static class RocketLocationPointer
    {
        public static RocketMain mainScript;
    }
}
