// A stand-in for Unity, written for this project: objects, game objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity
        public static bool operator ==(Object a, Object b) => IsAlive(a) ? ReferenceEquals(a, b) : !IsAlive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        static bool IsAlive(Object o) => !(o is null) && !o.destroyed;

        // Copies a game object with its children, components and their fields; references inside the copy point to the copy
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a game object can be copied in this stub, and passing a component fails on the
            // cast; Unity copies that component's game object and returns the matching component.
            // Non-serialized fields are copied too, where Unity leaves them at their defaults.
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = (original as GameObject).Copy(copies);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
            {
                foreach (FieldInfo field in Fields(component.GetType()))
                {
                    if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object mine))
                    {
                        field.SetValue(component, mine);
                    }
                }
            }
            foreach (Component component in copies.Values.OfType<Component>())
            {
                Host.Send(component, "Awake");
            }
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            (copy as GameObject).transform.position = position;
            (copy as GameObject).transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Removes a game object at once and ignores anything else, while Unity also destroys
        /// components and waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.Remove();
        }

        // The fields a copy takes: those of the component's own classes, not the bookkeeping of Component and Object
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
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
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal NetworkInstanceId netId;
        internal bool isLocalPlayer;
        internal bool hasAuthority;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Host.scene.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity would also send OnEnable or OnDisable.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Host.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Active objects only, as Unity does by default
        public T[] GetComponentsInChildren<T>()
        {
            return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Any tag is accepted, whereas Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        // The object and all below it
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children)
            {
                foreach (GameObject g in child.gameObject.Tree())
                {
                    yield return g;
                }
            }
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            // A UI object is laid out by a RectTransform in place of its Transform
            if (component is Graphic && !(transform is RectTransform))
            {
                Transform old = transform;
                transform = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
                components[components.IndexOf(old)] = transform;
                Transform parent = old.parentTransform;
                old.Link(null);
                transform.Link(parent);
                foreach (Transform child in old.children.ToList())
                {
                    child.Link(transform);
                }
            }
            return component;
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copies[this] = copy;
            foreach (Component component in components)
            {
                if (component is Transform t)
                {
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localRotation = t.localRotation;
                    copy.transform.localScale = t.localScale;
                    copies[t] = copy.transform;
                    continue;
                }
                Component mine = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                foreach (FieldInfo field in Fields(component.GetType()))
                {
                    field.SetValue(mine, field.GetValue(component));
                }
                copies[component] = mine;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies).transform.Link(copy.transform);
            }
            return copy;
        }

        internal void Remove()
        {
            foreach (GameObject g in Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                Host.scene.Remove(g);
            }
            transform.Link(null);
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only a field here: the host still sends Start, Update and the other messages to a
        /// disabled script, which Unity does not.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(this, routine);
        }
    }

    public class Camera : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
