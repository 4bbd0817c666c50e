// Stand-in for the game engine's 2D colliders (UnityEngine); see README.
namespace UnityEngine
{
    /// <summary>A 2D trigger shape; EngineHost checks overlaps after each frame's updates.</summary>
    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }
    }
}
