// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// no rendering; objects, components, activation, messages and lifecycle as Unity 3.x runs them, driven by
// the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.instanceId = ++nextId; return o; }

		// Unity's "fake null": a destroyed object compares equal to null.
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return instanceId; }
		/// <summary>
		/// The short type name is used, giving for example "Player (GameObject)", where Unity
		/// writes the full name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null) go.dontDestroy = true;
		}
		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool dontDestroy;
		/// <summary>Stands for content that isn't here (scene, prefab): asked for a child or a
		/// component it lacks, it gives a blank one.</summary>
		internal bool placeholder;
		/// <summary>A loaded prefab: not in the scene, never updated.</summary>
		internal bool asset;
		Transform trans;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			trans = new Transform();
			trans.go = this;
			components.Add(trans);
			Engine.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>Unity 3.x: the object's own flag; children keep theirs.</summary>
		public bool active { get { return activeSelf; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			Engine.ActiveChanged(this);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform child in new List<Transform>(trans.children)) child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = Engine.FindComponentType(className);
			if (t == null) { Debug.LogError("AddComponent: no script class named " + className); return null; }
			return AddComponent(t);
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in r.types)
					if (components.Find(x => !x.destroyed && needed.IsInstanceOfType(x)) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			if (placeholder && !destroyed && Engine.CanStandIn(type)) return Engine.BlankComponent(this, type);
			return null;
		}
		public Component GetComponent(string type)
		{
			Type t = Engine.FindComponentType(type);
			return t == null ? null : GetComponent(t);
		}
		public T[] GetComponents<T>() where T : Component
		{
			return components.FindAll(c => !c.destroyed && c is T).ConvertAll(c => (T)c).ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<Component> found = new List<Component>();
			Collect(this, typeof(T), found);
			return found.ConvertAll(c => (T)c).ToArray();
		}
		static void Collect(GameObject go, Type type, List<Component> found)
		{
			if (!go.activeSelf) return;
			foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in go.trans.children) Collect(child.gameObject, type, found);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>The active object with this name, or path of names ("a/b").</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeSelf || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == path[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that no active object carries gives null here, whether or not it is defined;
			// Unity throws a UnityException when the tag is not defined in its tag list.
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeSelf && go.tag == tag) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public Camera camera { get { return go.camera; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeTime;
		internal long yieldIndex;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;
		internal Action update, lateUpdate, fixedUpdate;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator e = m.Invoke(this, args) as IEnumerator;
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
	}
}
