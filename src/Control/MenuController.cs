using System.Collections.Generic;
using Main;
using UnityEngine;

namespace Control
{
    /// <summary>
    /// Shows one menu panel at a time. menus is indexed by (int)MenusList and may hold null where
    /// a menu has no panel. Each time a menu is shown a fresh copy of its panel is made under this
    /// object and the previous copy is destroyed, so the panel's scripts fill it again in Start.
    /// The menus passed through are remembered so that the back button can return along them.
    /// Asking for a menu without a panel logs a warning and keeps the current panel, menu and history.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        [SerializeField] private List<GameObject> menus;
        [SerializeField] private Camera menuCamera;

        private readonly List<MenusList> _history = new List<MenusList>();
        private MenusList _currentMenu = MenusList.Login;
        private GameObject _currentPanel;

        void Awake()
        {
            LocationPointer.menuController = this;
            ShowMenu(_currentMenu);
        }

        /// <summary>
        /// Going to a menu already passed through goes back to it, so the history never loops.
        /// </summary>
        public void ButtonNextMenu(MenusList nextMenu)
        {
            int index = _history.IndexOf(nextMenu);
            MenusList current = _currentMenu;
            if (!ShowMenu(nextMenu))
                return;
            if (index >= 0)
                _history.RemoveRange(index, _history.Count - index);
            else
                _history.Add(current);
        }

        /// <summary>
        /// true logs the clinician out, clears the current patient and the history and shows Login.
        /// </summary>
        public void ButtonPrevousMenu(bool resetSession)
        {
            if (resetSession)
            {
                DBManager.LogOut();
                LocationPointer.currentPatient = null;
                _history.Clear();
                ShowMenu(MenusList.Login);
                return;
            }
            if (_history.Count == 0)
                return;
            MenusList previous = _history[_history.Count - 1];
            _history.RemoveAt(_history.Count - 1);
            ShowMenu(previous);
        }

        public void EnableCamera(bool enable)
        {
            menuCamera.enabled = enable;
        }

        private bool ShowMenu(MenusList menu)
        {
            int index = (int)menu;
            if (index < 0 || index >= menus.Count || menus[index] == null)
            {
                Debug.LogWarning("MenuController: no panel for " + menu);
                return false;
            }
            if (_currentPanel != null)
                Destroy(_currentPanel);
            _currentMenu = menu;
            _currentPanel = Instantiate(menus[index], transform);
            _currentPanel.name = menus[index].name;
            return true;
        }
    }
}
