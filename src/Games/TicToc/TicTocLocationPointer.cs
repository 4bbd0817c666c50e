/*
 * Static slot for the shared TicTocMain reference, MainScript, null until assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.TicToc
{
    public static class TicTocLocationPointer
    {
        public static TicTocMain MainScript;
    }
}
