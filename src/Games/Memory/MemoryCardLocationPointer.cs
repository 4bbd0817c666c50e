/*
 * Static slot for the shared MemoryMain reference, null until something assigns it.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Memory
{
    public static class MemoryCardLocationPointer
    {
        public static MemoryMain mainScript;
    }
}
