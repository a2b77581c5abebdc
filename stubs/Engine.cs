// Stand-in for the Unity engine's player loop. Engine is stand-in only: the start and the tests
// call Engine.Step to run one frame, and Engine.Reset before building a new scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        private static int frame;

        /// <summary>Empties the scene and sets the clock back to 0.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            Resources.prefabs.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
        }

        /// <summary>
        /// Runs one frame of dt seconds: Start and Update, coroutines, falling rigid bodies, the
        /// cameras' OnRenderImage, then the objects whose Destroy time has come.
        /// </summary>
        public static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            List<MonoBehaviour> scripts = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isOn).ToList();
            foreach (MonoBehaviour b in scripts.Where(b => !b.started).ToList())
            {
                if (!b.isOn) continue;
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in scripts.Where(b => b.isOn && b.started)) b.Send("Update");
            foreach (Coroutine c in routines.ToList())
            {
                if (routines.Contains(c) && c.frame < frame && Time.time >= c.resumeTime) Advance(c);
            }
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy).ToList())
            {
                Rigidbody2D body = o.GetComponent<Rigidbody2D>();
                if (body != null && !body.isKinematic)
                {
                    // Gravity is applied once per Step with the frame's dt, unlike Unity, which
                    // moves bodies in fixed physics steps that are separate from frames.
                    body.velocity += Physics2D.gravity * body.gravityScale * dt;
                    o.transform.position += (Vector3)(body.velocity * dt);
                }
                Camera camera = o.GetComponent<Camera>();
                if (camera != null && camera.enabled)
                {
                    foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => b.isOn).ToList())
                    {
                        // The source is a new, blank texture of screen size on each call, unlike
                        // Unity, which passes the camera's rendered image.
                        b.Send("OnRenderImage", new RenderTexture(Screen.width, Screen.height, 24), camera.targetTexture);
                    }
                }
            }
            foreach ((Object obj, float time) d in doomed.Where(d => d.time <= Time.time).ToList())
            {
                doomed.Remove(d);
                if (d.obj is GameObject go)
                {
                    // A destroyed object is only deactivated and taken off the list, and OnDestroy
                    // is never sent, unlike Unity, which sends it and destroys the children too;
                    // here the children stay, inactive under their parent.
                    go.SetActive(false);
                    objects.Remove(go);
                }
                else if (d.obj is Component c)
                {
                    (c as MonoBehaviour)?.Sleep();
                    c.gameObject.components.Remove(c);
                }
                d.obj.destroyed = true;
            }
        }

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                routines.Remove(c);
                return;
            }
            c.frame = frame;
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
        }

        /// <summary>Sends Awake/OnEnable or OnDisable down an object and its children.</summary>
        internal static void Propagate(GameObject go, bool on)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy != on) return;
                if (on) b.Wake(); else b.Sleep();
            }
            if (!on) routines.RemoveAll(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Propagate(child.gameObject, on);
            }
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // The stand-in's hierarchy only translates and adds rotation angles: a parent's scale does
        // not reach its children.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            // Subtracting Euler angles is exact only for rotations about one axis, unlike Unity,
            // which undoes the parent's full quaternion.
            set => localRotation = parent == null ? value : Quaternion.Euler(value.eulerAngles - parent.rotation.eulerAngles);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Engine.Propagate(gameObject, !was);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }
    }

    public class RectTransform : Transform
    {
        // Anchors sit at the parent's centre, so the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
