/*
 * Static holder for one shared TremorMain reference; null until something assigns it.
 */
using Main;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.Tremor
{
    public static class TremorLocationPointer
    {
        public static TremorMain tremorScript;
    }
}
