/*
 * Builds lists of resource names for four music genres and six image categories when the component
 * wakes, and stores itself on LocationPointer so other code can read the lists. Only the name
 * strings are generated here; nothing is loaded.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Control
{ 
    public class ResourceLoader : MonoBehaviour
    {
        [System.NonSerialized] public List<string> FolkSongNames = new List<string>();
        [System.NonSerialized] public List<string> JazzSongNames = new List<string>();
        [System.NonSerialized] public List<string> LatinSongNames = new List<string>();
        [System.NonSerialized] public List<string> RockSongNames = new List<string>();
        [System.NonSerialized] public List<string> FoodImages = new List<string>();
        [System.NonSerialized] public List<string> PlacesImages = new List<string>();
        [System.NonSerialized] public List<string> MachineImages = new List<string>();
        [System.NonSerialized] public List<string> NatureImages = new List<string>();
        [System.NonSerialized] public List<string> PeopleImages = new List<string>();
        [System.NonSerialized] public List<string> SportsImages = new List<string>();

        void Awake()
        {
            LocationPointer.resourceLoader = this;
            PrepareMusic();
            PrepareImages();
        }

        /// <summary>
        /// The upper bounds are inclusive and numbering starts at 0, giving 10 folk, 12 jazz, 8
        /// latin and 9 rock names, for example Folk_0 to Folk_9.
        /// </summary>
        void PrepareMusic()
        {
            for (int i = 0; i <= 9; i++)
            {
                FolkSongNames.Add("Folk_" + i);
            }
            for (int i = 0; i <= 11; i++)
            {
                JazzSongNames.Add("Jazz_" + i);
            }
            for (int i = 0; i <= 7; i++)
            {
                LatinSongNames.Add("Latin_" + i);
            }
            for (int i = 0; i <= 8; i++)
            {
                RockSongNames.Add("Rock_" + i);
            }
        }
        /// <summary>
        /// Numbering runs from 1 to 25 with a literal "_0" before the number. So i = 3 yields
        /// Food_03 and i = 12 yields Food_012.
        /// </summary>
        void PrepareImages()
        {
            for (int i = 1; i <= 25; i++)
            {
                FoodImages.Add("Food_0" + i);
                PlacesImages.Add("Places_0" + i);
                MachineImages.Add("Machines_0" + i);
                NatureImages.Add("Nature_0" + i);
                PeopleImages.Add("People_0" + i);
                SportsImages.Add("Sports_0" + i);
            }
        }
    }
}
