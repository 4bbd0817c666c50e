// Stand-in for the game engine's UI controls Selectable, Button and Toggle (UnityEngine.UI); see README.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the clickable controls; the host checks <see cref="interactable"/> before it clicks.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }
    }

    public class Button : Selectable
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        /// <summary>Raised with the new state when <see cref="isOn"/> changes.</summary>
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
