using UnityEngine;
using UnityEngine.SceneManagement;


namespace Control
{
    public class Controller : MonoBehaviour
    {
        void Awake()
        {
            // Keeps this object across scene loads, including the MainMenu load in Start.
            DontDestroyOnLoad(this);
        }
        // Start is called before the first frame update
        void Start()
        {
            SceneManager.LoadScene("MainMenu");
            Screen.fullScreen = true;
        }
    }
}
