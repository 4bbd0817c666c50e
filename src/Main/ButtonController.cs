using UnityEngine;
using System.Collections;
using Control;

namespace Main
{
    public class ButtonController : MonoBehaviour
    {
        public MenusList nextMenu;
        private bool _buttonStatus = true;

        /// <summary>
        /// The offline redirect overwrites nextMenu, so later clicks keep going to TherapyScenarios
        /// even after offline mode ends. Clicks within 1 second of an accepted click are ignored.
        /// </summary>
        public void NextMenu()
        {
            // In offline mode the therapy programs button leads to the therapy scenarios instead
            if (nextMenu == MenusList.TherapyPrograms && DBManager.IsOfflineModeActive)
            {
                nextMenu = MenusList.TherapyScenarios;
            }

            if (_buttonStatus)
            {
                Control.LocationPointer.menuController.ButtonNextMenu(nextMenu);
                StartCoroutine(DisableButton());
            }
        }

        IEnumerator DisableButton()
        {
            _buttonStatus = false;
            yield return new WaitForSeconds(1f);
            _buttonStatus = true;
        }

        /// <summary>
        /// Passing false keeps the session. ClinicianOverview.LogOut passes true instead.
        /// </summary>
        public void ChangePatient()
        {
            // We pass 'false' to tell the system NOT to reset the user session.
            Control.LocationPointer.menuController.ButtonPrevousMenu(false);
        }
    }
}
