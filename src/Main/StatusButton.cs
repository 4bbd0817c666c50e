/*
 * Toggles a status card above the button with an animation. Each click starts the StatusCard
 * coroutine by name, and _statusOpen picks the branch and flips at once. Opening instantiates the
 * card as a child at the button's anchor, then grows it from zero to 1.5 scale while moving it up
 * to local Y 130. Closing shrinks it to zero, moves it back to Y 0 and destroys it. Both branches
 * take 0.5 seconds of unscaled time with the button non-interactable, so a toggle cannot start
 * mid-animation.
 */
using System.Collections;
using System.Collections.Generic;
using Control;
using TMPro;
using UnityEngine;

namespace Main
{
    public class StatusButton : MonoBehaviour
    {
        [SerializeField] private GameObject statusCard;
        GameObject _statusInstance;
        bool _statusOpen;
        public void OpenStatusCard()
        {
            StartCoroutine("StatusCard");
        }

        IEnumerator StatusCard()
        {
            if (_statusOpen)
            {
                _statusOpen = false;
                _statusInstance.transform.LeanScale(Vector3.zero, 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                _statusInstance.transform.LeanMoveLocalY(0f, 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                GetComponent<UnityEngine.UI.Button>().interactable = false;
                yield return new WaitForSecondsRealtime(0.5f);
                // Destroyed only after the wait, so the shrink tween finishes on a live object.
                Destroy(_statusInstance);
                GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            else
            {
                _statusOpen = true;
                _statusInstance = Instantiate(statusCard, this.transform);
                _statusInstance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                _statusInstance.transform.localScale = Vector3.zero;
                _statusInstance.transform.LeanScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                _statusInstance.transform.LeanMoveLocalY(130f, 0.5f).setEaseOutQuart().setIgnoreTimeScale(true);
                GetComponent<UnityEngine.UI.Button>().interactable = false;
                yield return new WaitForSecondsRealtime(0.5f);
                GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }
    }
}
