/*
 * Lists fourteen produce kinds in alphabetical order, Avocado as 0 to Zucchin as 13.
 */
using Control;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Games.Marketplace
{
    /// <summary>
    /// Inserting or reordering members shifts the integer value of every later member.
    /// </summary>
    public enum ProduceType
    {
        Avocado,
        Carrot,
        Eggplant,
        GreenApple,
        Kaki,
        Paprika,
        Peach,
        Pear,
        Potatoe,
        RedApple,
        Tangerine,
        Tomatoe,
        Watermelon,
        Zucchin,
    }
}
