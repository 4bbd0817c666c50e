// Stand-in for the game engine's UI Image, RawImage and ScrollRect (UnityEngine.UI); see README.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class RawImage : MonoBehaviour
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    /// <summary>Nothing scrolls here; the position is kept as set (0 = left, 1 = right).</summary>
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float m_HorizontalNormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get => m_HorizontalNormalizedPosition;
            set => m_HorizontalNormalizedPosition = value;
        }
    }
}
