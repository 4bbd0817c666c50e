/*
 * Enumerates the reaching stages in declared order, from Start (0) to End (5).
 */
using Games.BlockBreaker;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.Reaching
{
    public enum ReachingStages
    {
        Start,
        BimanualPad,
        UnimanualPad,
        BimanualVertical,
        UnimanualVertical,
        End,
    }
}
