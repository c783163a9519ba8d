// Stand-in for Unity's Input and Physics: the start's touch commands (tap, hold, drag, pinch) and key presses
// become frames of fingers (the first finger is also the mouse) that the scripts read. Physics.Raycast hits the
// collider under the first finger as the ray's camera sees it: NGUI's camera (Camera.main) sees what stands
// under a UIRoot, and behind that the "Map" backdrop; the map's camera sees everything else.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		class Finger { public GameObject target; public Vector2 position; public TouchPhase phase; public int button; }

		static readonly Queue<Finger[]> queued = new Queue<Finger[]>();
		static readonly Queue<KeyCode> keys = new Queue<KeyCode>();
		static Finger[] current;
		static KeyCode key;

		internal static void Reset() { queued.Clear(); keys.Clear(); current = null; key = KeyCode.None; }

		internal static void NextFrame()
		{
			current = queued.Count > 0 ? queued.Dequeue() : null;
			key = keys.Count > 0 ? keys.Dequeue() : KeyCode.None;
		}

		static void Frame(params Finger[] fingers) { queued.Enqueue(fingers); }

		static Finger At(GameObject target, Vector2 position, TouchPhase phase)
		{
			return new Finger { target = target, position = position, phase = phase };
		}

		/// <summary>Whether NGUI's camera draws the object: it stands under a UIRoot (one it has, not a
		/// placeholder's blank).</summary>
		internal static bool IsUI(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.GetComponents<Component>())
					if (c.GetType().Name == "UIRoot") return true;
			return false;
		}

		/// <summary>The camera that shows the map: an enabled camera other than Camera.main.</summary>
		static Camera MapCamera()
		{
			Camera main = Camera.main;
			foreach (Object o in Engine.FindObjects(typeof(Camera)))
			{
				Camera c = (Camera)o;
				if (c != main && c.enabled && c.gameObject.activeSelf) return c;
			}
			return main;
		}

		/// <summary>Where the object shows on the screen, through the camera that draws it.</summary>
		public static Vector2 ScreenPoint(GameObject target)
		{
			Camera cam = target == null ? null : IsUI(target) ? Camera.main : MapCamera();
			if (cam == null) return new Vector2(Screen.width / 2f, Screen.height / 2f);
			return cam.WorldToScreenPoint(target.transform.position);
		}

		/// <summary>A finger down on the target, held for the given frames, then lifted.</summary>
		public static void Touch(GameObject target, int heldFrames)
		{
			Vector2 pos = ScreenPoint(target);
			Frame(At(target, pos, TouchPhase.Began));
			for (int i = 0; i < heldFrames; i++) Frame(At(target, pos, TouchPhase.Stationary));
			Frame(At(target, pos, TouchPhase.Ended));
		}

		/// <summary>A click of the mouse's right button on the target (no finger touches).</summary>
		public static void RightClick(GameObject target)
		{
			Finger down = At(target, ScreenPoint(target), TouchPhase.Began), up = At(target, ScreenPoint(target), TouchPhase.Ended);
			down.button = up.button = 1;
			Frame(down);
			Frame(up);
		}

		/// <summary>A finger down on the target that slides in the given frames to a screen point and lifts
		/// there; on the way it is over `over` (the object at the end, or the target itself).</summary>
		public static void Drag(GameObject target, Vector2 to, GameObject over, int frames)
		{
			Vector2 from = ScreenPoint(target);
			Frame(At(target, from, TouchPhase.Began));
			for (int i = 1; i <= frames; i++) Frame(At(over, Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved));
			Frame(At(over, to, TouchPhase.Ended));
		}

		/// <summary>Two fingers on the middle of the screen that spread to factor times their distance
		/// (a factor below 1 pinches them together) in the given frames.</summary>
		public static void Pinch(float factor, int frames)
		{
			Vector2 mid = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 half = new Vector2(Screen.height / 8f, 0);
			Frame(At(null, mid - half, TouchPhase.Began), At(null, mid + half, TouchPhase.Began));
			for (int i = 1; i <= frames; i++)
			{
				Vector2 h = half * Mathf.Lerp(1f, factor, (float)i / frames);
				Frame(At(null, mid - h, TouchPhase.Moved), At(null, mid + h, TouchPhase.Moved));
			}
			Vector2 end = half * factor;
			Frame(At(null, mid - end, TouchPhase.Ended), At(null, mid + end, TouchPhase.Ended));
		}

		/// <summary>A key pressed for one frame.</summary>
		public static void Press(KeyCode code) { keys.Enqueue(code); }

		/// <summary>Frames of input still to come.</summary>
		public static int Pending { get { return queued.Count + keys.Count; } }

		internal static bool Touching { get { return current != null; } }
		internal static GameObject Target { get { return current != null ? current[0].target : null; } }

		public static int touchCount { get { return current != null && current[0].button == 0 ? current.Length : 0; } }
		public static Touch GetTouch(int index)
		{
			if (current == null || index < 0 || index >= current.Length) throw new System.ArgumentException("Index out of bounds.");
			return new Touch { position = current[index].position, phase = current[index].phase };
		}
		public static Vector3 mousePosition { get { return current != null ? (Vector3)current[0].position : Vector3.zero; } }
		public static bool GetMouseButtonUp(int button) { return current != null && current[0].button == button && current[0].phase == TouchPhase.Ended; }
		public static bool GetKeyDown(KeyCode code) { return key == code && code != KeyCode.None; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		/// <summary>Hits the collider under the first finger as the ray's camera sees it (see the top of this
		/// file), when its object is active and the collider enabled.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			if (!Input.Touching) return false;
			GameObject target = Input.Target;
			bool fromUI = ray.camera != null && ray.camera == Camera.main;
			GameObject seen;
			if (fromUI) seen = target != null && Input.IsUI(target) ? target : Backdrop();
			else seen = target != null && !Input.IsUI(target) ? target : null;
			if (seen == null || !seen.activeSelf) return false;
			Collider c = seen.GetComponent<Collider>();
			if (c == null || !c.enabled) return false;
			hit.collider = c;
			hit.point = seen.transform.position;
			hit.distance = Vector3.Distance(ray.origin, hit.point);
			return true;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit hit; return Raycast(ray, out hit, distance, -1); }

		/// <summary>The map's backdrop collider behind NGUI's panels: the active UI object named "Map".</summary>
		static GameObject Backdrop()
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == "Map" && go.activeSelf && Input.IsUI(go)) return go;
			return null;
		}
	}
}
