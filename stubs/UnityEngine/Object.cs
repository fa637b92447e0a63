// Stand-in for the Unity engine, not Unity: objects, game objects and components, only as far as the game calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string name_;
        internal bool destroyed_;

        public virtual string name { get { return name_; } set { name_ = value; } }

        // As in Unity, a destroyed object compares equal to null
        public static bool operator ==(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null || lhs.destroyed_;
            bool rhsNull = (object)rhs == null || rhs.destroyed_;
            return lhsNull || rhsNull ? lhsNull && rhsNull : ReferenceEquals(lhs, rhs);
        }

        public static bool operator !=(Object lhs, Object rhs)
        {
            return !(lhs == rhs);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = source.Clone(copies);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    // Only public instance fields are copied, so private fields, even ones Unity
                    // would serialize, keep their constructor values in the copy.
                    foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                    }
                }
            }
            copy.Wake();
            return (T)copies[original];
        }

        /// <summary>
        /// The rotation argument is ignored in this stub, where Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            (copy as GameObject ?? ((Component)(Object)copy).gameObject).transform.position = position;
            return copy;
        }

        // References inside the copied hierarchy point at the copies; lists and arrays are copied
        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Array arrayCopy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, copies));
                }
                return listCopy;
            }
            return value;
        }

        /// <summary>
        /// Destroys at once, where Unity waits until the end of the frame; a component passed here
        /// fails the cast, where Unity removes only that component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).DestroyHierarchy();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in GameObject.all)
            {
                if (gameObject.live && gameObject.activeInHierarchy)
                {
                    T found = gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            if (gameObject.transform.parent == null)
            {
                gameObject.scene_ = SceneManager.persistent;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal Scene scene_;

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        // Made while no scene is loaded, an object is an asset such as a prefab: never updated nor found
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            scene_ = SceneManager.sceneForNewObjects;
            SetTransform(new Transform());
            all.Add(this);
        }

        internal Scene scene { get { return transform.parent != null ? transform.parent.gameObject.scene : scene_; } }
        internal bool live { get { return !destroyed_ && scene != null; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return all.Find(o => o.tag == tag && o.live && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            // Only Awake can follow here; Unity also sends OnEnable and OnDisable when activity
            // changes.
            activeSelf = value;
            Wake();
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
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
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (components.Find(c => required.type.IsInstanceOfType(c)) == null)
                {
                    AddComponent(required.type);
                }
            }
            if (type == typeof(RectTransform))
            {
                SetTransform(new RectTransform());
                return transform;
            }
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            Wake();
            return component;
        }

        private Component Attach(Component component)
        {
            component.gameObject_ = this;
            components.Add(component);
            return component;
        }

        private void SetTransform(Transform newTransform)
        {
            if (transform != null)
            {
                transform.MoveTo(newTransform);
                components.Remove(transform);
            }
            transform = newTransform;
            Attach(newTransform);
        }

        // A copy of the hierarchy, each object and component recorded beside its original
        internal GameObject Clone(Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.activeSelf = activeSelf;
            if (transform is RectTransform rect)
            {
                copy.SetTransform(new RectTransform { sizeDelta = rect.sizeDelta });
            }
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component component in components)
            {
                if (!(component is Transform))
                {
                    copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
                }
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Awake, once, for each behaviour of an active object in a loaded scene
        internal void Wake()
        {
            if (!live || !activeInHierarchy || SceneManager.loading != null)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.awoken_ && !destroyed_)
                {
                    behaviour.awoken_ = true;
                    behaviour.Send("Awake");
                }
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Wake();
            }
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyHierarchy();
            }
            foreach (Component component in components)
            {
                component.destroyed_ = true;
            }
            transform.SetParent(null, false);
            destroyed_ = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject_.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken_;
        internal bool started_;

        /// <summary>
        /// Starts even on an inactive object, where Unity logs an error and does not run the
        /// coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return new Coroutine(this, routine);
        }

        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.CreateDelegate<Action>(this)();
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance, unlike Unity.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }
}
