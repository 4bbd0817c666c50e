/*
 * Holds a static slide-puzzle player reference and names four puzzle states.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Games.SlidePuzzle
{
    public static class SlidePuzzleLocationPointer
    {
        public static SlidePuzzlePlayer player;
    }

    /// <summary>
    /// Runs from NoPuzzle, the default 0, through setup and ready to scoring.
    /// </summary>
    public enum SlidePuzzleState
    {
        NoPuzzle,
        PuzzleBeingSetup,
        PuzzleReady,
        PuzzleBeingScored
    }
}
