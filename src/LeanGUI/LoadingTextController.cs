using System.Collections;
using TMPro;
using UnityEngine;

namespace LeanGUI
{
    /// <summary>
    /// Animates the TextMeshProUGUI on the same object: its base text followed by "", ".", ".."
    /// and "...". The base text is the text it had when the first sequence began.
    /// </summary>
    public class LoadingTextController : MonoBehaviour
    {
        [SerializeField] private float _stepSeconds = 0.4f;

        private TextMeshProUGUI _text;
        private string _baseText;

        /// <summary>
        /// loop repeats the dots while the object is active; false runs them once.
        /// </summary>
        public void BeginSequence(bool loop)
        {
            if (_text == null)
            {
                _text = GetComponent<TextMeshProUGUI>();
                _baseText = _text.text;
            }
            StartCoroutine(Sequence(loop));
        }

        private IEnumerator Sequence(bool loop)
        {
            do
            {
                for (int dots = 0; dots < 4; dots++)
                {
                    _text.text = _baseText + new string('.', dots);
                    yield return new WaitForSecondsRealtime(_stepSeconds);
                }
            }
            while (loop);
        }
    }
}
