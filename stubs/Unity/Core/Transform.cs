// Stand-in for the game engine's Transform and RectTransform (UnityEngine); see README.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, scale and place in the hierarchy; world position ignores rotation.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>The first direct child with the given name, or null.</summary>
        public Transform Find(string n) => children.Find(c => c.gameObject.name == n);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            EngineHost.Reparent(this, newParent);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>
        /// Unity exposes lossyScale publicly and folds rotation into it; here it is internal and is
        /// only the product of local scales up the parent chain, for example a parent scale of
        /// (2,2,2) over a child scale of (3,1,1) gives (6,2,2).
        /// </summary>
        internal Vector3 lossyScale => parentTransform is null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => parentTransform is null ? m_LocalPosition : parentTransform.position + Vector3.Scale(m_LocalPosition, parentTransform.lossyScale);
            set
            {
                if (parentTransform is null)
                {
                    m_LocalPosition = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                m_LocalPosition = new Vector3(Divide(d.x, s.x), Divide(d.y, s.y), Divide(d.z, s.z));
            }
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;
    }

    /// <summary>A transform with a size; anchoredPosition is the local x/y position (centred pivot and anchors).</summary>
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Rect rect => new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y);
    }
}
