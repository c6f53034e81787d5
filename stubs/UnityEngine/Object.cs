// Plain stand-in for the Unity engine: objects, components and the scene they live in.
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
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object obj) => (object)obj != null && obj.Alive;

        public static void Destroy(Object obj)
        {
            // Marks the object dead at once, whereas Unity destroys it only after the current
            // frame's updates.
            if ((object)obj != null)
                obj.destroyed = true;
        }

        /// <summary>
        /// The rotation argument is ignored here, whereas Unity applies it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject root = Copy((original as Component)?.gameObject ?? (GameObject)original, copies);
            root.isPrefab = false;
            foreach (Component copy in copies.Values.OfType<Component>())
            {
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    object value = field.GetValue(copy);
                    if (value is Material material)
                        field.SetValue(copy, new Material { mainTexture = material.mainTexture });
                    else if (value is Object obj && copies.ContainsKey(obj))
                        field.SetValue(copy, copies[obj]);
                }
            }
            root.transform.position = position;
            return copies[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)source.MemberwiseClone();
            copy.components = source.components.Select(c => (Component)(copies[c] = (Component)c.MemberwiseClone())).ToList();
            copies[source] = copy;
            GameObject.objects.Add(copy);
            foreach (GameObject child in GameObject.objects.Where(o => o.transform.parent == source.transform).ToList())
                Copy(child, copies);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public string tag = "Untagged";
        public bool isPrefab;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        internal override bool Alive => !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.Alive);

        public static GameObject Find(string name) => objects.FirstOrDefault(o => o && ("/" + o.path).EndsWith("/" + name));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)))
                field.SetValue(component, "");
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool Alive => !destroyed && gameObject.Alive;

        public Transform transform => gameObject.transform;

        public Renderer renderer => GetComponent(typeof(Renderer)) as Renderer;

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public Component GetComponent(string type) => gameObject.components.FirstOrDefault(c => c.GetType().Name == type);
    }

    public class Transform : Component
    {
        /// <summary>
        /// Assigning parent keeps the local offset, so the world position moves; Unity's parent
        /// setter keeps the world position instead.
        /// </summary>
        public Transform parent;
        Vector3 localPosition;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            // Uses only the parent's position, whereas Unity also applies the parent's rotation
            // and scale.
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// Matches only a direct child's name, whereas Unity's Transform.Find also takes a path.
        /// </summary>
        public Transform Find(string name) => GameObject.objects.Select(o => o.transform).FirstOrDefault(t => t.parent == this && t.gameObject.name == name);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(routine);
    }
}
