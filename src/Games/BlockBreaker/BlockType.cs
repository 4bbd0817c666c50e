/*
 * Lists the five block kinds; NormalBlock is the default value 0.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Games.BlockBreaker
{
    public enum BlockType
    {
        NormalBlock,
        ExplosiveBlock,
        BallBlock,
        SingleArmoredBlock,
        DoubleArmoredBlock,
    }
}
