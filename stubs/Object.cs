// Stand-in for the Unity engine (UnityEngine): objects, components, the hierarchy and the messages.
// Not Unity: only the members the scripts and the example call, behaving as the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    internal bool destroyed;

    public virtual string name { get; set; }

    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = Gone(a), bNull = Gone(b);
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    static bool Gone(Object o) => o is null || o.destroyed || o is Component c && c.gameObject.destroyed;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => base.Equals(other);
    public override int GetHashCode() => base.GetHashCode();

    // Destruction happens at the end of the frame, as in Unity.
    public static void Destroy(GameObject obj) => Host.doomed.Add(obj);
    /// <summary>
    /// Does nothing here, while Unity keeps the target alive across a scene load.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Host.Objects.SelectMany(g => g.components).OfType<T>().ToArray();

    // Copies the object with its children and components, and points the copy's references to its own parts.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var copies = new Dictionary<Object, Object>();
        GameObject copy = (original as GameObject ?? (original as Component).gameObject).Copy(copies);
        foreach (var component in copies.Values.OfType<Component>())
            for (var type = component.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(Members))
                    if (field.GetValue(component) is Object target && copies.TryGetValue(target, out var own))
                        field.SetValue(component, own);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.Wake();
        return (T)copies[original];
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();

    public GameObject(string name = "New Game Object", params Type[] components)
    {
        this.name = name;
        Host.objects.Add(this);
        transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        foreach (var type in components.Where(t => t != typeof(RectTransform)))
            AddComponent(type);
    }

    public string tag { get; set; } = "Untagged";
    public Transform transform { get; private set; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only wakes the tree on becoming active in the hierarchy; Unity also sends OnEnable and
    /// OnDisable, which no script receives here.
    /// </summary>
    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        activeSelf = value;
        if (!was && activeInHierarchy)
            Wake();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        var component = Attach((Component)Activator.CreateInstance(type));
        if (activeInHierarchy)
            component.Wake();
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    // Finds an active object by name or by path ("Decor/Flammes"): the path's last names, up the parents.
    public static GameObject Find(string path) => Host.Objects.FirstOrDefault(g => g.IsAt(path.Split('/')));

    /// <summary>
    /// Scripts without the method are skipped silently, while Unity's default logs an error when no
    /// component receives the message.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var script in components.OfType<MonoBehaviour>().ToList())
            script.Send(methodName, value);
    }

    bool IsAt(string[] path)
    {
        var at = transform;
        for (int i = path.Length - 1; i >= 0; i--, at = at.parent)
            if (at is null || at.name != path[i])
                return false;
        return true;
    }

    Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

    // Awake for every script of this tree that is active in the hierarchy and not awake yet.
    internal void Wake()
    {
        foreach (var go in Tree().ToList())
            foreach (var component in go.components.ToList())
                if (go.activeInHierarchy)
                    component.Wake();
    }

    internal GameObject Copy(Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copies[this] = copy;
        copy.components.Clear();
        // Each component is a shallow MemberwiseClone, so every field, private or not, is copied
        // and lists are shared with the original; Unity copies only serialized fields and gives
        // each list its own copy.
        foreach (var component in components)
            copies[component] = copy.Attach(component.Clone());
        copy.transform = (Transform)copies[transform];
        foreach (var child in transform.children)
            child.gameObject.Copy(copies).transform.SetParent(copy.transform, false);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    internal virtual void Wake() { }
    internal virtual Component Clone() => (Component)MemberwiseClone();
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain flag: changing it sends no OnEnable or OnDisable, as Unity would.
    /// </summary>
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    internal bool awake, started;

    /// <summary>
    /// Returns nothing, where Unity returns a Coroutine handle.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);

    internal override void Wake()
    {
        if (awake)
            return;
        awake = true;
        Send("Awake");
    }

    // Calls the script's method of that name, private ones and those of its base classes too.
    internal void Send(string message, object value = null)
    {
        if (!messages.TryGetValue((GetType(), message), out var method))
        {
            for (var type = GetType(); method == null && type != null; type = type.BaseType)
                method = type.GetMethod(message, Members);
            messages[(GetType(), message)] = method;
        }
        method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
    }
}

public class Transform : Component
{
    internal List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get; private set; }

    public Vector3 position
    {
        get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent is null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;

    public void SetParent(Transform newParent, bool worldPositionStays = true)
    {
        var (oldPosition, oldRotation) = (position, rotation);
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays)
            (position, rotation) = (oldPosition, oldRotation);
    }

    public Transform FindChild(string path)
    {
        var at = this;
        foreach (var childName in path.Split('/'))
            at = at?.children.Find(c => c.name == childName);
        return at;
    }

    public void LookAt(Transform target)
    {
        var toTarget = target.position - position;
        if (toTarget.magnitude > 0)
            rotation = Quaternion.LookRotation(toTarget);
    }

    internal override Component Clone()
    {
        var copy = (Transform)base.Clone();
        copy.children = new();
        copy.parent = null;
        return copy;
    }
}

public class RectTransform : Transform
{
    public Vector2 pivot;
    public Vector2 sizeDelta;
}
