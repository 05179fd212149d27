// Stand-in for the Unity engine API: objects, game objects, components, transforms and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return NameHolder.m_Name; }
			set { NameHolder.m_Name = value; }
		}

		internal virtual Object NameHolder { get { return this; } }

		static bool IsNull(Object o) { return o is null || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>
		/// Destroys at once, so OnDisable runs and the object compares equal to null before this
		/// call returns, unlike Unity, which defers destruction to the end of the current frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject g)
				Engine.Destroy(g);
			else if (obj is Component c)
				Engine.Destroy(c);
			else
				obj.m_Destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject go = original is Component c ? c.gameObject : original as GameObject;
			if (go is null) {
				Object copy = (Object)((Object)original).MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.Instantiate(go, map);
			return (T)map[original];
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Engine.s_Objects) {
				Component c = g.activeInHierarchy ? g.GetComponent(type) : null;
				if (c != null)
					return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when a tag not defined
		/// in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept here, unlike Unity, which only accepts layers 0 to 31.
		/// </summary>
		public int layer;

		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Engine.Attach(this, transform);
			Engine.s_Objects.Add(this);
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.FillFields(c);
			Engine.Attach(this, c);
			if (c is Behaviour b)
				Engine.Sync(b);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> list)
		{
			if (!g.activeInHierarchy)
				return;
			foreach (Component c in g.m_Components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in g.transform.m_Children)
				Collect(child.gameObject, list);
		}

		/// <summary>
		/// A method name that no behaviour declares is silently ignored, unlike Unity's default
		/// SendMessage, which logs an error when there is no receiver.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour)
					Engine.Call(c, methodName);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		internal override Object NameHolder { get { return m_GameObject; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		internal bool m_Awake, m_Live, m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Awake)
					Engine.Sync(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		/// <summary>
		/// The routine starts even when the object is inactive, unlike Unity, which refuses to
		/// start a coroutine on an inactive GameObject and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			m_Coroutines.Add(c);
			Engine.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines)
				c.m_Done = true;
			m_Coroutines.Clear();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		/// <summary>
		/// Neither Awake nor OnEnable is called here, unlike Unity's
		/// ScriptableObject.CreateInstance, which calls both.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.FillFields(o);
			return o;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 position
		{
			get { return m_Parent is null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition; }
			set { localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			m_Parent?.m_Children.Remove(this);
			m_Parent = p;
			m_Parent?.m_Children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
			Engine.Refresh(gameObject);
		}

		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>
		/// Matches only direct children with exactly this name, unlike Unity's Transform.Find,
		/// which also accepts slash-separated paths to deeper children.
		/// </summary>
		public Transform Find(string n)
		{
			foreach (Transform t in m_Children)
				if (t.name == n)
					return t;
			return null;
		}

		public void SetAsLastSibling()
		{
			if (m_Parent is null)
				return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Add(this);
		}

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}

	// The engine's bookkeeping: live objects, lifecycle calls by name, serialised fields and cloning.
	internal static class Engine
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static int s_Frame;
		internal static bool s_InFrame, s_EndOfFrame;

		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		const BindingFlags c_Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static int Hash(string s)
		{
			uint h = 2166136261;
			foreach (char c in s)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		// The most derived parameterless declaration of that name, public or not.
		internal static MethodInfo Find(Type type, string name)
		{
			if (!s_Methods.TryGetValue((type, name), out MethodInfo m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethod(name, c_Declared, null, Type.EmptyTypes, null);
				s_Methods[(type, name)] = m;
			}
			return m;
		}

		internal static void Call(object target, string name)
		{
			Find(target.GetType(), name)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void Attach(GameObject g, Component c)
		{
			c.m_GameObject = g;
			g.m_Components.Add(c);
			if (c is Behaviour b)
				s_Behaviours.Add(b);
		}

		// Brings one behaviour in line with its object: Awake once when active, OnEnable/OnDisable as it goes live or not.
		internal static void Sync(Behaviour b)
		{
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.m_Awake) {
				b.m_Awake = true;
				Call(b, "Awake");
			}
			if (!active && b is MonoBehaviour mb)
				mb.StopAllCoroutines();
			bool live = b.m_Awake && b.enabled && b.gameObject.activeInHierarchy;
			if (live == b.m_Live)
				return;
			b.m_Live = live;
			Call(b, live ? "OnEnable" : "OnDisable");
		}

		// Walks a hierarchy in order (object, its components, then its children) after its activity may have changed.
		internal static void Refresh(GameObject g)
		{
			foreach (Component c in g.m_Components.ToArray())
				if (c is Behaviour b && !b.m_Destroyed)
					Sync(b);
			foreach (Transform t in g.transform.m_Children.ToArray())
				Refresh(t.gameObject);
		}

		internal static void Destroy(GameObject g)
		{
			g.m_ActiveSelf = false;
			Refresh(g);
			MarkDestroyed(g);
			g.transform.m_Parent?.m_Children.Remove(g.transform);
			g.transform.m_Parent = null;
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(o => o.m_Destroyed);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.m_Destroyed = true;
			foreach (Component c in g.m_Components)
				c.m_Destroyed = true;
			foreach (Transform t in g.transform.m_Children)
				MarkDestroyed(t.gameObject);
		}

		internal static void Destroy(Component c)
		{
			if (c is Behaviour b && b.m_Live) {
				b.m_Live = false;
				Call(b, "OnDisable");
			}
			(c as MonoBehaviour)?.StopAllCoroutines();
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
			s_Behaviours.Remove(c as Behaviour);
		}

		// Instance fields, whole type chain, that are public or [SerializeField], as Unity's serialiser sees them.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			if (!s_Fields.TryGetValue(type, out List<FieldInfo> list)) {
				list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(c_Declared))
						if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
							list.Add(f);
				s_Fields[type] = list;
			}
			return list;
		}

		internal static void FillFields(object o)
		{
			foreach (FieldInfo f in SerializedFields(o.GetType())) {
				Type t = f.FieldType;
				if (f.GetValue(o) != null)
					continue;
				if (t == typeof(string))
					f.SetValue(o, "");
				else if (t.IsArray)
					f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(o, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
						&& t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t))
					f.SetValue(o, Activator.CreateInstance(t, true));
			}
		}

		internal static GameObject Instantiate(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject g = CloneTree(original, null, map);
			g.name = original.name + "(Clone)";
			g.transform.localPosition = original.transform.position;
			g.transform.localRotation = original.transform.rotation;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c)
					foreach (FieldInfo f in SerializedFields(c.GetType()))
						f.SetValue(kv.Value, Remap(f.GetValue(c), map));
			Refresh(g);
			return g;
		}

		static GameObject CloneTree(GameObject o, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(o.name) { tag = o.tag, layer = o.layer, m_ActiveSelf = o.m_ActiveSelf };
			map[o] = g;
			map[o.transform] = g.transform;
			g.transform.m_Parent = parent;
			parent?.m_Children.Add(g.transform);
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localRotation = o.transform.localRotation;
			for (int i = 1; i < o.m_Components.Count; i++) {
				Component c = (Component)Activator.CreateInstance(o.m_Components[i].GetType(), true);
				map[o.m_Components[i]] = c;
				Attach(g, c);
			}
			foreach (Transform t in o.transform.m_Children)
				CloneTree(t.gameObject, g.transform, map);
			return g;
		}

		// References into the cloned hierarchy point at the clones; lists and arrays are copied.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			// Only top-level lists and arrays are copied; any other reference, including an
			// instance of a nested [Serializable] class, stays shared with the original, unlike
			// Unity, which deep-copies serialised values into the clone.
			if (v is Object o)
				return map.TryGetValue(o, out Object clone) ? clone : o;
			bool array = v is Array;
			if (!array && !(v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)))
				return v;
			IList list = (IList)v;
			IList copy = array ? (IList)((Array)v).Clone() : (IList)Activator.CreateInstance(v.GetType());
			for (int i = 0; i < list.Count; i++) {
				if (array)
					copy[i] = Remap(list[i], map);
				else
					copy.Add(Remap(list[i], map));
			}
			return copy;
		}
	}
}
