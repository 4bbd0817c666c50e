/*
 * Static slot for the shared FruitPickerMain reference, appleMain, null until assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.FruitPicker
{
    public static class FruitPickerStatic
    {
        public static FruitPickerMain appleMain;
    }
}
