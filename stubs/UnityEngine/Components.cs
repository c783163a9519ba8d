// Stand-in for Unity's built-in components and assets: Camera (orthographic screen/world mapping),
// colliders, renderers, audio, and blank assets (TextAsset holds its text). Nothing is drawn or played.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// This stub ignores camera rotation and always maps orthographically; Unity applies
			// the camera's rotation and perspective projection when set.
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
		/// <summary>
		/// The ray always points along world forward here; in Unity it follows the camera.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { Ray ray = new Ray(ScreenToWorldPoint(p), Vector3.forward); ray.camera = this; return ray; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled = true;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		/// <summary>
		/// Only one material is kept here; Unity keeps one per submesh.
		/// </summary>
		public Material[] materials { get { return new Material[] { material }; } set { mat = value.Length > 0 ? value[0] : null; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh;
	}

	public class Light : Behaviour { public Color color = Color.white; }

	public class AudioListener : Behaviour { }

	/// <summary>Keeps what it is asked to play; no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Vector3[] normals = new Vector3[0];
		public int subMeshCount = 1;
		public Bounds bounds;
		readonly System.Collections.Generic.List<int[]> triangles = new System.Collections.Generic.List<int[]>();
		public void SetTriangles(int[] indices, int submesh)
		{
			while (triangles.Count <= submesh) triangles.Add(new int[0]);
			triangles[submesh] = indices;
		}
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0]; triangles.Clear(); }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			normals = new Vector3[vertices.Length];
			// Every normal is set to (0, 0, -1) here; Unity computes them from the triangles.
			for (int i = 0; i < normals.Length; i++) normals[i] = new Vector3(0, 0, -1);
		}
	}
}
