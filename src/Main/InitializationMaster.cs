using Control;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class InitializationMaster : MonoBehaviour
    {
        [SerializeField] private Button initializationButton;

        public void InitializeButtonClick()
        {
            StartCoroutine(InitializationCoroutine());
        }

        /// <summary>
        /// Writes status 1, waits 3 seconds, then writes 2 and moves to Main. The button stays
        /// non-interactable afterwards. If this object is disabled during the wait, the coroutine
        /// stops, leaving the status at 1 and the menu unchanged.
        /// </summary>
        IEnumerator InitializationCoroutine()
        {
            // Disable the button to prevent multiple clicks
            initializationButton.interactable = false;

            // Set initialization status to 'beginInitialization' (1)
            Control.LocationPointer.dataToMatlab.initializationStatus = 1f;

            // Wait for 3 seconds
            yield return new WaitForSeconds(3f);

            // Set initialization status to 'initialized' (2)
            Control.LocationPointer.dataToMatlab.initializationStatus = 2f;

            // Disable the button after initialization is complete
            initializationButton.interactable = false;

            // Trigger the next menu
            Control.LocationPointer.menuController.ButtonNextMenu(MenusList.Main);
        }
    }
}
