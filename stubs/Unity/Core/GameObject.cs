// Stand-in for the game engine's GameObject (UnityEngine); see README.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An object in a scene: a name, an active flag, a RectTransform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isPrefab;
        internal int sceneHandle;

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform in this stub, unlike Unity, whose constructor
            // gives a plain Transform.
            var rect = new RectTransform();
            rect.go = this;
            transform = rect;
            components.Add(rect);
            EngineHost.Register(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy =>
            !destroyed && !isPrefab && activeFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => EngineHost.SetActive(this, value);

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            // This stub walks up the parents without checking whether they are active, unlike
            // Unity, whose default call skips inactive objects.
            for (var t = transform; t is not null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }
    }
}
