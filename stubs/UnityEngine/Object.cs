// A stand-in for the Unity engine: not Unity, only the members that this game, its example and its
// tests call, each doing its plain work. Here: objects, components, the hierarchy and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool alive => !destroyed;

        /// <summary>
        /// As in Unity, a destroyed object counts as null.
        /// </summary>
        public static implicit operator bool(Object _object) => _object is not null && _object.alive;

        public static bool operator ==(Object _a, Object _b) => _a ? ReferenceEquals(_a, _b) : !_b;

        public static bool operator !=(Object _a, Object _b) => !(_a == _b);

        /// <summary>
        /// Copies the GameObject with its components, their field values, and its children.
        /// </summary>
        public static GameObject Instantiate(GameObject _original)
        {
            GameObject copy = Copy(_original);
            copy.name = _original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Field values are copied as they are, so a copied component that referred to an object
        /// inside the original still refers to that original object; Unity points such references
        /// at the copy. The copy also has no parent and takes the original's localPosition as its
        /// position, where Unity keeps the original's world position.
        /// </summary>
        static GameObject Copy(GameObject _original)
        {
            var copy = new GameObject(_original.name) { tag = _original.tag, layer = _original.layer };
            copy.SetActive(_original.activeSelf);
            copy.transform.localPosition = _original.transform.localPosition;
            copy.transform.rotation = _original.transform.rotation;
            copy.transform.localScale = _original.transform.localScale;
            foreach (Component component in _original.components.Where(c => c != _original.transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                for (Type type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(clone, field.GetValue(component));
                    }
                }
                copy.Attach(clone);
            }
            foreach (Transform child in _original.transform.children)
            {
                Copy(child.gameObject).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Destroys the GameObject at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject _gameObject)
        {
            PlayerLoop.toDestroy.Add(_gameObject);
        }

        public static void DestroyImmediate(GameObject _gameObject)
        {
            if (!_gameObject)
            {
                return;
            }
            while (_gameObject.transform.children.Count > 0)
            {
                DestroyImmediate(_gameObject.transform.children[0].gameObject);
            }
            _gameObject.transform.SetParent(null);
            foreach (MonoBehaviour behaviour in _gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                behaviour.Call("OnDestroy");
            }
            _gameObject.destroyed = true;
            GameObject.all.Remove(_gameObject);
        }

        /// <summary>
        /// The live GameObjects and components of type T whose GameObject is active.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public int layer;

        public GameObject(string _name)
        {
            name = _name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool _value)
        {
            // Only sets the flag; unlike Unity, no OnEnable or OnDisable is called.
            activeSelf = _value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is not called here but in the next RunFrame, whereas Unity calls it inside
            // AddComponent on an active GameObject.
            return (T)Attach(new T());
        }

        internal Component Attach(Component _component)
        {
            _component.gameObject = this;
            components.Add(_component);
            return _component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This GameObject's components of type T and its descendants', inactive ones only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool _includeInactive)
        {
            if (!_includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(_includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool alive => gameObject;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// Position only: a child's position is its parent's plus its localPosition.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parent;

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Parent rotation and scale are ignored, unlike Unity.
        /// </summary>
        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public int childCount => children.Count;

        public Transform GetChild(int _index)
        {
            return children[_index];
        }

        /// <summary>
        /// localPosition is kept, so the world position moves with the new parent; Unity's
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform _parent)
        {
            parent?.children.Remove(this);
            parent = _parent;
            _parent?.children.Add(this);
        }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Fields here, so a part such as anchoredPosition.y can be assigned directly; in Unity
        /// these are properties and that assignment does not compile.
        /// </summary>
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>
        /// Runs the named IEnumerator method up to its first yield now, and the rest in later frames.
        /// </summary>
        public void StartCoroutine(string _methodName)
        {
            PlayerLoop.Resume(new PlayerLoop.Routine { owner = this, steps = (IEnumerator)Method(_methodName).Invoke(this, null) });
        }

        public static void print(object _message)
        {
            Debug.Log(_message);
        }

        MethodInfo Method(string _name)
        {
            return GetType().GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        internal void Call(string _name, params object[] _arguments)
        {
            Method(_name)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, _arguments, null);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float _seconds)
        {
            seconds = _seconds;
        }
    }

    /// <summary>
    /// What Unity's player loop does, one frame a call: new components' Awake then Start, every
    /// Update, the coroutines, the triggers that have just begun, and the destroys of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resumeAt;
            public int frame;
        }

        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double time;
        static int frame;

        public static void RunFrame(float _deltaTime)
        {
            frame++;
            time += _deltaTime;
            Time.deltaTime = _deltaTime;

            MonoBehaviour[] waking = Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.awoken).ToArray();
            foreach (MonoBehaviour behaviour in waking)
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            foreach (MonoBehaviour behaviour in waking.Where(b => b))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started))
            {
                if (behaviour)
                {
                    behaviour.Call("Update");
                }
            }
            foreach (Routine routine in routines.Where(r => r.frame < frame && time >= r.resumeAt - 1e-4).ToArray())
            {
                Resume(routine);
            }
            Triggers();
            foreach (GameObject gameObject in toDestroy.ToArray())
            {
                Object.DestroyImmediate(gameObject);
            }
            toDestroy.Clear();
            Input.heldLastFrame = Input.mouseHeld;
        }

        internal static void Resume(Routine _routine)
        {
            routines.Remove(_routine);
            if (!_routine.owner || !_routine.steps.MoveNext())
            {
                return;
            }
            _routine.frame = frame;
            _routine.resumeAt = time + ((_routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
            routines.Add(_routine);
        }

        /// <summary>
        /// Calls OnTriggerEnter on both sides of each overlap of enabled colliders that has just begun.
        /// </summary>
        static void Triggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    // Any overlap of enabled colliders counts and no OnTriggerExit is ever called,
                    // whereas Unity needs a trigger collider and a Rigidbody on one side and calls
                    // OnTriggerExit when they part.
                    if (colliders[i].Overlaps(colliders[j]) && now.Add((colliders[i], colliders[j])) && !touching.Contains((colliders[i], colliders[j])))
                    {
                        Enter(colliders[i], colliders[j]);
                        Enter(colliders[j], colliders[i]);
                    }
                }
            }
            touching = now;
        }

        static void Enter(Collider _self, Collider _other)
        {
            foreach (MonoBehaviour behaviour in _self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Call("OnTriggerEnter", _other);
            }
        }
    }
}
