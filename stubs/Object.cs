// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the messages (Awake, OnEnable, OnDisable) sent by reflection. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>
        /// Only this conversion sees destruction: the class defines no == operator, so a destroyed
        /// object still compares unequal to null, unlike Unity, where obj == null becomes true once
        /// it is destroyed.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be copied here; passing a component throws
            // InvalidCastException, where Unity would clone the component's object.
            return ((GameObject)original).Clone(position, rotation);
        }

        public static void Destroy(Object obj, float t = 0.0f)
        {
            Engine.doomed.Add((obj, Time.time + t));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            foreach (Type type in components.Where(c => c != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => !isAsset && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Propagate(this, !was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Wake();
            return c;
        }

        /// <summary>Calls the method on every script of an active object; private methods too.</summary>
        public void SendMessage(string methodName, object value)
        {
            // An object with no script that has the method gets nothing and raises no error,
            // unlike Unity, whose default SendMessage logs an error when nothing receives it.
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Send(methodName, value);
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
        }

        internal GameObject Clone(Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(name + "(Clone)", transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = false;
            copy.tag = tag;
            copy.layer = layer;
            Dictionary<object, object> map = new Dictionary<object, object> { [this] = copy, [transform] = copy.transform };
            // Only this object's own components are copied, not its children, unlike Unity, which
            // clones the whole hierarchy.
            foreach (Component c in components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
                    }
                }
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            copy.transform.localScale = transform.localScale;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(active || isAsset);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        private bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                on = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy)
                {
                    if (on) b.Wake(); else b.Sleep();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the object is inactive, unlike Unity, which refuses
            // to start it and logs an error.
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            Engine.Advance(c);
            return c;
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !isOn && gameObject.activeInHierarchy)
            {
                isOn = true;
                Send("OnEnable");
            }
        }

        internal void Sleep()
        {
            if (!isOn) return;
            isOn = false;
            Send("OnDisable");
        }

        internal void Send(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
        internal int frame;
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
