// Stand-in for the Unity engine (UnityEngine.dll): objects, components and the scene graph that the app's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool alive { get { return !destroyed; } }

        // As in Unity: a destroyed object, or a component never attached to a GameObject, equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.alive;
            bool bNull = (object)b == null || !b.alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)((GameObject)(Object)original).Clone(null);
        }

        /// <summary>
        /// Removes the GameObject at once and accepts only GameObjects, unlike Unity, which
        /// destroys at the end of the frame and can also destroy a lone component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).Remove();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Awake waits for the next PlayerLoop.Frame, unlike Unity, which calls it inside
        /// AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                PlayerLoop.Call(behaviour, methodName);
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localScale = transform.localScale;
            copy.transform.position = transform.position;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                // A memberwise copy keeps references into the original and its awoken and started
                // flags, unlike Unity, which remaps references and wakes the copy anew.
                Component clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }

        internal void Remove()
        {
            destroyed = true;
            transform.parent = null;
            PlayerLoop.objects.Remove(this);
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Remove();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal override bool alive { get { return !destroyed && (object)gameObject != null && !gameObject.destroyed; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Stored as is and not moved with the parent, unlike Unity, where position follows the
        /// parent chain.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Ignored here, unlike Unity, which adds the required component.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class ExecuteInEditMode : Attribute { }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
