// The engine stand-in's host: Unity's frame loop, lifecycle messages, coroutines, Destroy,
// Instantiate, scene loading and the placeholders that stand for scene and prefab content. The start
// (player/) registers scenes and asset folders here and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of game time per frame (Time.deltaTime at timeScale 1).</summary>
		public static float Step = 0.05f;
		/// <summary>Where PlayerPrefs and the game's files live (Application.dataPath / persistentDataPath).</summary>
		public static string SaveFolder = Path.Combine(Path.GetTempPath(), "game-save");
		/// <summary>The folder that Resources.Load reads (src/Resources, copied beside the build).</summary>
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Scene name → the code that creates the scene's objects and sets their inspector values.</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		/// <summary>Top folder under Resources → the kind of asset it holds (prefabs are GameObject).</summary>
		public static readonly Dictionary<string, Type> AssetFolders = new Dictionary<string, Type>();
		/// <summary>Prefab name → the code that sets what the prefab holds: its script's inspector values, its
		/// parts' tags and colliders (as a scene's builder does).</summary>
		public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();
		/// <summary>Where log lines go; errors are also kept in Errors.</summary>
		public static Action<LogType, string> LogHandler;
		public static readonly List<string> Errors = new List<string>();
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		/// <summary>The coroutines' yields so far, and how many there were when this frame began.</summary>
		static long yields, frameYields;
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
		static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		static List<Component> deferred;
		internal static string loadedLevelName = "";
		internal static int loadedLevel;

		class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

		/// <summary>Starts a new world: no objects, time at zero, PlayerPrefs read from the save folder.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.destroyed = true;
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear();
			loadedAssets.Clear(); pendingLoads.Clear(); Errors.Clear(); OpenedURLs.Clear();
			deferred = null; QuitRequested = false; loadedLevelName = ""; loadedLevel = 0;
			Time.Reset();
			Input.Reset();
			Directory.CreateDirectory(SaveFolder);
			PlayerPrefs.Load();
		}

		// ---------------------------------------------------------------- frames

		/// <summary>Runs one frame: scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, Destroy.</summary>
		public static void Frame()
		{
			Time.Advance(Step);
			frameYields = yields;
			Input.NextFrame();
			StepLoads();
			List<MonoBehaviour> list = new List<MonoBehaviour>(behaviours);
			foreach (MonoBehaviour b in list)
				if (Runs(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
			// frame on its own fixed timestep.
			foreach (MonoBehaviour b in list) if (Runs(b) && b.started) Run(b, ref b.fixedUpdate, "FixedUpdate");
			foreach (MonoBehaviour b in list) if (Runs(b) && b.started) Run(b, ref b.update, "Update");
			StepCoroutines();
			foreach (MonoBehaviour b in list) if (Runs(b) && b.started) Run(b, ref b.lateUpdate, "LateUpdate");
			StepDestroys();
		}

		/// <summary>Runs frames for this many seconds of game time at timeScale 1.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Step));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		static bool Runs(MonoBehaviour b)
		{
			// Only the object's own active flag is checked, so a script under an inactive parent
			// still runs here; Unity requires the whole hierarchy to be active.
			return !b.destroyed && b.enabled && b.awoken && b.go.activeSelf && !b.go.asset;
		}

		static readonly Action Nothing = () => { };

		static void Run(MonoBehaviour b, ref Action slot, string method)
		{
			if (slot == null)
			{
				MethodInfo m = FindMethod(b.GetType(), method);
				slot = m != null && m.GetParameters().Length == 0 && m.ReturnType == typeof(void)
					? (Action)Delegate.CreateDelegate(typeof(Action), b, m) : Nothing;
			}
			if (slot == Nothing) return;
			try { slot(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>A message method as Unity finds it: any visibility, the most derived class first.</summary>
		public static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> cache;
			if (!methodCache.TryGetValue(type, out cache)) methodCache[type] = cache = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (cache.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
				if (found != null) break;
			}
			cache[name] = found;
			return found;
		}

		/// <summary>Calls a message on one component; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(Component c, string method, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object result = m.Invoke(c, args);
				IEnumerator e = result as IEnumerator;
				if (e != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, e, method);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		/// <summary>SendMessage: every enabled-or-not script on an active object that has the method.</summary>
		internal static bool Send(GameObject go, string method, object value)
		{
			if (go.destroyed || !go.activeSelf) return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && c is MonoBehaviour && FindMethod(c.GetType(), method) != null) { any = true; Call(c, method, value); }
			return any;
		}

		// ---------------------------------------------------------------- objects and lifecycle

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.asset) yield return go;
		}

		/// <summary>Every live scene object (the start's "objects" command and tests use it).</summary>
		public static List<GameObject> AllObjects() { return SceneObjects().ToList(); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				// Objects under an inactive parent are still found here; Unity's object searches
				// skip them.
				if (!go.activeSelf) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.go.asset) return;
			behaviours.Add(b);
			if (deferred != null) deferred.Add(b);
			else if (c.go.activeSelf) Awaken(b);
		}

		static void Awaken(MonoBehaviour b)
		{
			if (b.destroyed || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null);
			if (!b.destroyed && b.enabled && b.go.activeSelf && !b.enableCalled)
			{
				b.enableCalled = true;
				Call(b, "OnEnable", null);
			}
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.asset || go.destroyed) return;
			// Only this object's own scripts get OnEnable or OnDisable; its children's scripts do
			// not, whereas Unity notifies every child whose hierarchy activity changes.
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || (deferred != null && deferred.Contains(b))) continue;
				if (go.activeSelf)
				{
					if (!b.awoken) Awaken(b);
					else if (b.enabled && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable", null); }
				}
				else
				{
					StopCoroutines(b, r => true);
					if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
				}
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || b.go == null || b.go.asset || !b.awoken || !b.go.activeSelf) return;
			if (b.enabled && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable", null); }
			else if (!b.enabled && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
		}

		internal static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.destroyed) return;
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void StepDestroys()
		{
			List<KeyValuePair<Object, float>> due = doomed.FindAll(d => d.Value <= Time.time);
			doomed.RemoveAll(d => d.Value <= Time.time);
			foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.SetParentKeepLocal(null);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.go); return; }
			if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					StopCoroutines(b, r => true);
					if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable", null); }
					if (b.awoken) Call(b, "OnDestroy", null);
					behaviours.Remove(b);
				}
				comp.go.components.Remove(comp);
			}
			obj.destroyed = true;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.go.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.methodName = name;
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>Resumes the coroutines as Unity does: after Update, each in the order of its last yield, and one
		/// that yielded in this frame's Start or Update in the next frame.</summary>
		static void StepCoroutines()
		{
			long frameStart = frameYields;
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed) { Finish(c); continue; }
				if (c.yieldIndex > frameStart || Waiting(c)) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			coroutines.Sort((a, b) => a.yieldIndex.CompareTo(b.yieldIndex));
		}

		static bool Waiting(Coroutine c)
		{
			object w = c.waitFor;
			if (w is WaitForSeconds) return Time.time < c.resumeTime;
			if (w is Coroutine) return !((Coroutine)w).done;
			if (w is AsyncOperation) return !((AsyncOperation)w).isDone;
			// Any other yield, WaitForEndOfFrame and WaitForFixedUpdate included, resumes at the
			// next coroutine step after Update; Unity resumes those at the end of the frame and
			// after FixedUpdate.
			return false;
		}

		/// <summary>Runs the coroutine until its next wait.</summary>
		static void Advance(Coroutine c)
		{
			c.waitFor = null;
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { c.stack.Push(nested); continue; }
				c.waitFor = y;
				c.yieldIndex = ++yields;
				if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			Finish(c);
		}

		static void Finish(Coroutine c) { c.done = true; c.stack.Clear(); }

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner && !c.done && which(c)) Finish(c);
		}

		// ---------------------------------------------------------------- Instantiate

		internal static Object Instantiate(Object original)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return original.CloneAsset();
			GameObject source = go ?? comp.go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			DeferAwake(delegate {
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			});
			return go != null ? (Object)clone : (Object)map[comp];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.placeholder = source.placeholder;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentKeepLocal(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = copy.AddComponent(c.GetType());
				if (c is Behaviour) ((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						yield return f;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
			return t.IsValueType ? (t.Namespace == "UnityEngine" || t.IsSerializable) : t.IsSerializable;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return b;
			}
			IList list = v as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (depth > 7 || t.GetConstructor(Type.EmptyTypes) == null) return v;
			object n = Activator.CreateInstance(t);
			// Every instance field of a nested object is copied, private and non-serialized ones
			// too; Unity's Instantiate carries over only the serialized fields.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
			return n;
		}

		// ---------------------------------------------------------------- scenes

		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (!Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			pendingLoads.Add(new PendingLoad { name = name, additive = additive, op = op });
			return op;
		}

		static void StepLoads()
		{
			while (pendingLoads.Count > 0)
			{
				PendingLoad p = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				// Every pending load finishes at the start of the next frame, before Start; Unity
				// can spread an asynchronous load over several frames.
				LoadScene(p.name, p.additive);
				p.op.isDone = true;
				p.op.progress = 1f;
			}
		}

		/// <summary>Loads a scene now: a non-additive load first destroys every object but the DontDestroyOnLoad ones.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			if (!additive)
			{
				foreach (GameObject go in SceneObjects().ToList())
					if (go.transform.parent == null && !Survives(go)) DestroyNow(go);
				// Delayed Destroy calls are dropped here, even for objects that survive the load;
				// in Unity they still run when their time comes.
				doomed.Clear();
			}
			loadedLevelName = name;
			loadedLevel = Scenes.Keys.ToList().IndexOf(name);
			Build(Scenes[name]);
		}

		static bool Survives(GameObject go)
		{
			if (go.dontDestroy) return true;
			foreach (Transform c in go.transform.children) if (Survives(c.gameObject)) return true;
			return false;
		}

		/// <summary>Runs a scene's builder: its objects are content, their scripts get Awake after their
		/// inspector values and placeholders are in.</summary>
		static void Build(Action builder)
		{
			List<GameObject> before = new List<GameObject>(objects);
			DeferAwake(delegate {
				try { builder(); }
				catch (Exception e) { Debug.LogException(e); }
				List<Component> scene = new List<Component>(deferred);
				foreach (GameObject go in objects.Except(before).ToList()) go.placeholder = true;
				foreach (Component c in scene.ToArray()) Fill(c, scene, 0, true);
			});
		}

		/// <summary>Scripts added in the body get Awake and OnEnable after it, as after a scene or prefab load.</summary>
		static void DeferAwake(Action body)
		{
			List<Component> outer = deferred;
			deferred = new List<Component>();
			try { body(); }
			finally
			{
				List<Component> created = deferred;
				deferred = outer;
				foreach (Component c in created)
					if (outer != null) outer.Add(c);
					else if (c.go.activeSelf && !c.go.asset) Awaken((MonoBehaviour)c);
			}
		}

		// ---------------------------------------------------------------- placeholders

		internal static bool IsLibraryType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		internal static bool CanStandIn(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) && t != typeof(Component);
		}

		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		/// <summary>The component class with this name in any loaded assembly (AddComponent("Name")).</summary>
		public static Type FindComponentType(string name)
		{
			Type found;
			if (componentTypes.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				foreach (Type t in types)
					if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
				if (found != null) break;
			}
			if (found != null) componentTypes[name] = found;
			return found;
		}

		internal static Transform BlankChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.placeholder = true;
			go.asset = parent.gameObject.asset;
			go.transform.SetParentKeepLocal(parent);
			return go.transform;
		}

		internal static Component BlankComponent(GameObject go, Type type)
		{
			Component c = null;
			DeferAwake(delegate { c = go.AddComponent(type); Fill(c, null, 1, false); });
			return c;
		}

		/// <summary>Gives a content script's null inspector fields what a scene or prefab would hold: a
		/// placeholder object for each object reference (the scene's own script of that class where
		/// there is one), "" for strings, empty arrays and lists, new serializable objects.</summary>
		static void Fill(Component c, List<Component> scene, int depth, bool reuse)
		{
			if (IsLibraryType(c.GetType()) || depth > 2) return;
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), true)) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (t == typeof(GameObject)) value = BlankChild(c.transform, f.Name).gameObject;
				else if (t == typeof(Transform)) value = BlankChild(c.transform, f.Name);
				else if (typeof(Component).IsAssignableFrom(t))
				{
					Component existing = null;
					if (reuse && !IsLibraryType(t))
						existing = (scene ?? new List<Component>()).Find(x => !x.destroyed && t.IsInstanceOfType(x)) ?? FindObjects(t).FirstOrDefault() as Component;
					if (existing == null && CanStandIn(t))
					{
						existing = BlankChild(c.transform, f.Name).gameObject.AddComponent(t);
						if (scene != null) scene.Add(existing);
						Fill(existing, scene, depth + 1, reuse);
					}
					value = existing;
				}
				else if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract)
				{
					Object asset = (Object)Activator.CreateInstance(t);
					asset.name = f.Name;
					value = asset;
				}
				else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					value = Activator.CreateInstance(t);
				if (value != null) f.SetValue(c, value);
			}
		}

		// ---------------------------------------------------------------- Resources

		internal static Object LoadAsset(string path)
		{
			Object asset;
			if (loadedAssets.TryGetValue(path, out asset) && asset) return asset;
			// The save folder stands for the project's Assets folder (Application.dataPath), whose
			// Resources the level editor writes: a text asset there comes before the game's own.
			string file = Path.Combine(SaveFolder, "Resources", path.Replace('\\', '/') + ".txt");
			// Only a .txt file becomes a text asset here; Unity also loads .json, .xml, .bytes and
			// other text files as TextAsset.
			if (!File.Exists(file)) file = Path.Combine(ResourcesFolder, path.Replace('\\', '/') + ".txt");
			string name = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			Type kind;
			if (File.Exists(file))
				asset = new TextAsset(File.ReadAllText(file));
			else if (AssetFolders.TryGetValue(path.Split('/', '\\')[0], out kind))
			{
				if (kind == typeof(GameObject))
				{
					// Resources.Load gives a generated placeholder prefab here: one object with
					// the script of the same name, shaped by its Prefabs entry and filled with
					// placeholders.
					GameObject go = new GameObject(name);
					go.asset = true;
					go.placeholder = true;
					Type script = FindComponentType(name);
					Component c = script != null && !IsLibraryType(script) ? go.AddComponent(script) : null;
					Action<GameObject> build;
					if (Prefabs.TryGetValue(name, out build)) build(go);
					if (c != null) Fill(c, null, 0, false);
					asset = go;
				}
				else asset = (Object)Activator.CreateInstance(kind);
			}
			else return null;
			asset.name = name;
			loadedAssets[path] = asset;
			return asset;
		}
	}
}
