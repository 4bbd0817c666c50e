/*
 * Fills a header on Start with the clinician's full name, institution and first initial from
 * DBManager, and logs out by returning to the previous menu with a session reset and destroying
 * itself.
 */
using Control;
using TMPro;
using UnityEngine;

namespace Main
{
    public class ClinicianOverview : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameSurname;
        [SerializeField] private TextMeshProUGUI institution;
        [SerializeField] private TextMeshProUGUI anagram;

        void Start()
        {
            nameSurname.text = DBManager.name + " " + DBManager.surname;
            institution.text = DBManager.institution;
            if (DBManager.name != "")
                anagram.text = DBManager.name.Substring(0, 1);
        }

        public void LogOut()
        {
            Control.LocationPointer.menuController.ButtonPrevousMenu(true);
            Destroy(gameObject);
        }
    }
}
