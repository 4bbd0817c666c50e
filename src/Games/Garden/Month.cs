/*
 * Names the twelve months in calendar order, January as 0 through December as 11.
 */
using Control;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Garden
{
    public enum Month
    {
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
