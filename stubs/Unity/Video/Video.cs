// Stand-in for the game engine's VideoPlayer and VideoClip (UnityEngine.Video); nothing plays; see README.
namespace UnityEngine.Video
{
    /// <summary>A video asset; only its name matters here.</summary>
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        [SerializeField] private VideoClip m_Clip;

        public VideoClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }
    }
}
