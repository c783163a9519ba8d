// Stand-in for Unity's Input and Physics: the start's tap, hold and key commands make one touch (and the
// matching mouse button) or key press; Physics.Raycast hits the collider that the touch is on.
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
		class Gesture { public GameObject target; public Vector2 position; public TouchPhase phase; }

		static readonly Queue<Gesture> queued = new Queue<Gesture>();
		static readonly Queue<KeyCode> keys = new Queue<KeyCode>();
		static Gesture current;
		static KeyCode key;

		internal static void Reset() { queued.Clear(); keys.Clear(); current = null; key = KeyCode.None; }

		internal static void NextFrame()
		{
			current = queued.Count > 0 ? queued.Dequeue() : null;
			key = keys.Count > 0 ? keys.Dequeue() : KeyCode.None;
		}

		/// <summary>A finger down on the target's collider, held for the given frames, then lifted.</summary>
		public static void Touch(GameObject target, int heldFrames)
		{
			Vector2 pos = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Camera cam = Camera.main;
			if (cam != null && target != null) pos = cam.WorldToScreenPoint(target.transform.position);
			queued.Enqueue(new Gesture { target = target, position = pos, phase = TouchPhase.Began });
			for (int i = 0; i < heldFrames; i++) queued.Enqueue(new Gesture { target = target, position = pos, phase = TouchPhase.Stationary });
			queued.Enqueue(new Gesture { target = target, position = pos, phase = TouchPhase.Ended });
		}

		/// <summary>A key pressed for one frame.</summary>
		public static void Press(KeyCode code) { keys.Enqueue(code); }

		/// <summary>Frames of input still to come.</summary>
		public static int Pending { get { return queued.Count + keys.Count; } }

		internal static GameObject Target { get { return current != null ? current.target : null; } }

		public static int touchCount { get { return current != null ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (current == null || index != 0) throw new System.ArgumentException("Index out of bounds.");
			return new Touch { position = current.position, phase = current.phase };
		}
		public static Vector3 mousePosition { get { return current != null ? (Vector3)current.position : Vector3.zero; } }
		public static bool GetMouseButtonUp(int button) { return button == 0 && current != null && current.phase == TouchPhase.Ended; }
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
		/// <summary>Hits the collider under the current touch, when its object is active and the collider enabled.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			GameObject target = Input.Target;
			if (target == null || !target.activeSelf) return false;
			Collider c = target.GetComponent<Collider>();
			if (c == null || !c.enabled) return false;
			hit.collider = c;
			hit.point = target.transform.position;
			hit.distance = Vector3.Distance(ray.origin, hit.point);
			return true;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit hit; return Raycast(ray, out hit, distance, -1); }
	}
}
