/*
 * Opens the settings card with a grow-in animation. OpenSettingsCard starts the SettingsCard
 * coroutine by its string name, so the two names must match. The coroutine places a new card under
 * the button's grandparent and scales it from zero to full size over 0.4 seconds of unscaled time.
 * The button stays disabled for the same span.
 */
using Control;
using UnityEngine;

namespace Main
{
    public class SettingsButton : MonoBehaviour
    {
        [SerializeField] private GameObject _settingsCard;
        GameObject _settingsInstance;
        public void OpenSettingsCard()
        {
            StartCoroutine("SettingsCard");
        }

        System.Collections.IEnumerator SettingsCard()
        {
            _settingsInstance = Instantiate(_settingsCard, transform.parent.transform.parent);
            _settingsInstance.transform.localScale = Vector3.zero;
            _settingsInstance.transform.LeanScale(new Vector3(1f, 1f, 1f), 0.4f).setEaseOutQuart().setIgnoreTimeScale(true);
            GetComponent<UnityEngine.UI.Button>().interactable = false;
            yield return new WaitForSecondsRealtime(0.4f);
            GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }
}
