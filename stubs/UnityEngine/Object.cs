// A plain stand-in for Unity's engine: objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool destroyed { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here; passing a component throws
            // InvalidCastException. Unity copies the component's whole object and returns the
            // matching component.
            var copy = ((GameObject)(Object)original).Copy();
            return (T)(Object)copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            var transform = ((GameObject)(Object)copy).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        // As in the engine, the object leaves the world at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing here, while Unity removes it from its object.
            if (obj is GameObject gameObject) Engine.destroyQueue.Add(gameObject);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => _active;

        public bool activeInHierarchy =>
            _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            _active = value;
            if (!value) Physics.Forget(transform);
        }

        public bool CompareTag(string otherTag) => tag == otherTag;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();

        // A copy in the world: engine components with the same settings, scripts with their public fields.
        internal GameObject Copy()
        {
            // Only this object's own components are copied here: children are left behind, and the
            // copy is active with no parent. Unity copies the whole hierarchy and its active
            // state.
            var copy = new GameObject(name + "(Clone)") { tag = tag };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
            {
                Component added;
                if (component is MonoBehaviour)
                {
                    added = (Component)Activator.CreateInstance(component.GetType());
                    // Only public fields carry over here, and an array field is shared with the
                    // original rather than copied. Unity also copies serialized private fields and
                    // gives each copy its own arrays.
                    foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        object value = field.GetValue(component);
                        if (value is IList list && field.FieldType.IsGenericType)
                            value = Activator.CreateInstance(field.FieldType, list);
                        field.SetValue(added, value);
                    }
                }
                else
                {
                    added = (Component)component.MemberwiseCopy();
                }

                added.gameObject = copy;
                copy.components.Add(added);
            }

            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override bool destroyed => gameObject.destroyed;

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string otherTag) => gameObject.CompareTag(otherTag);

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null) return found;
            }

            return null;
        }

        internal object MemberwiseCopy() => MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in Engine.coroutines.Where(c => c.routine == routine)) coroutine.done = true;
        }
    }

    public class Transform : Component
    {
        private Vector3 _position;
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);
        /// <summary>
        /// Turning or scaling a parent does not move or turn its children here; only position
        /// changes carry over, unlike Unity.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        // Children keep their place beside their parent as it moves.
        public Vector3 position
        {
            get => _position;
            set
            {
                Vector3 delta = value - _position;
                _position = value;
                foreach (var child in children) child.position += delta;
            }
        }

        // The world position stays when the parent changes.
        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public Vector3 lossyScale =>
            parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }
}
