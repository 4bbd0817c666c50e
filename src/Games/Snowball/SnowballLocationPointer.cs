/*
 * Exposes two static references, the Snowball main script and the player script; each stays null
 * until assigned.
 */
using QuestPDF.Fluent;
using UnityEngine;
using UnityEngine.UI;
using Control;
using Games.Rocket;
using Games.SlidePuzzle;
using Random = UnityEngine.Random;

namespace Games.Snowball
{
    public static class SnowballLocationPointer
    {
        public static SnowballMain mainScript;
        public static PlayerScript playerScript;
    }
}
