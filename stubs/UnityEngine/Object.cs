// Stand-in for the Unity engine (UnityEngine): objects, components and transforms as the game's
// scripts use them. Host.cs runs them frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Scene objects here are plain C# objects held in Host's lists. Components get Awake and Start
    /// through Host, but never OnEnable or OnDisable, whether they change through SetActive or
    /// through the enabled property.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// Any non-null reference counts as true. Unity also gives false for an object that has
        /// been destroyed.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The components of that type on active objects, parents before children.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in Host.Components())
            {
                if (c is T found && c.gameObject.activeInHierarchy)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Clones the object with its children and components; references to objects inside the
        /// cloned tree are pointed at their clones.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, map);
            foreach (Object copy in map.Values)
            {
                if (copy is Component component && !(copy is Transform))
                {
                    foreach (FieldInfo field in Fields(component.GetType()))
                    {
                        // Only fields that hold an Object directly are pointed at the clones.
                        // Objects held inside lists or arrays still refer to the originals,
                        // whereas Unity remaps those too.
                        if (field.GetValue(component) is Object target && map.TryGetValue(target, out Object mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.position = original.transform.position;
            clone.transform.rotation = original.transform.rotation;
            Host.Awaken(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.tag = original.tag;
            clone.active = original.active;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component component in original.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and the copy shares lists and arrays with the original. Unity's Instantiate
                // copies only serialized fields and gives the clone its own collections.
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                copy.awoken = false;
                copy.started = false;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, map).transform.parent = clone.transform;
            }
            return clone;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            Transform t = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            Host.roots.Add(this);
            foreach (Type type in types)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            Transform found = FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
            return found != null ? found.gameObject : null;
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool before = activeInHierarchy;
            active = value;
            if (before && !activeInHierarchy)
            {
                Host.StopInactiveCoroutines();
            }
            else if (!before && activeInHierarchy)
            {
                Host.Awaken(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (Host.loaded && activeInHierarchy)
            {
                Host.Awaken(this);
            }
            return c;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// A name that no component defines does nothing. Unity's SendMessage logs an error by
        /// default when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Host.Call(c, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            T found = gameObject.activeInHierarchy ? GetComponent<T>() : default(T);
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject.SendMessage(methodName, value);
        }

        internal virtual void OnActivated()
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.coroutines.RemoveAll(c => c.owner == this);
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Pending { owner = this, method = methodName, due = Time.time + time });
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // World position and rotation are kept across the reparenting, but localScale is
                // left unchanged. Unity keeps the world scale as well.
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                else
                {
                    Host.roots.Remove(gameObject);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                else
                {
                    Host.roots.Add(gameObject);
                }
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            // A parent's scale plays no part in the world position here, whereas Unity applies it.
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition and sizeDelta are separate from position here. In Unity, setting
        /// anchoredPosition also moves the transform.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
