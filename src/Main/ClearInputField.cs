/*
 * Shows the clear button only while the linked input field has text, checking every frame, and
 * empties the field when ClearInput runs.
 */
using UnityEngine;
using TMPro;

namespace Main
{
    public class ClearInputField : MonoBehaviour
    {
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private GameObject clear;

        private void Update()
        {
            if (inputField.text != "") clear.SetActive(true);
            else clear.SetActive(false);
        }

        public void ClearInput()
        {
            inputField.text = "";
        }
    }
}
