// Stand-in for the game engine's Canvas, Camera, AudioSource and AudioListener components (UnityEngine); see README.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>The top-most Canvas among this object and its parents.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t is not null; t = t.parent)
                {
                    root = t.gameObject.GetComponent<Canvas>() ?? root;
                }
                return root;
            }
        }
    }

    public class Camera : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>Plays nothing (no sound here); counts the plays so callers can be checked.</summary>
    public class AudioSource : Behaviour
    {
        internal int playCount;

        public void Play() => playCount++;
    }
}
