// Stand-in for 2D Toolkit's tile map: tk2dTileMap, its tk2dTileMapData, and the tk2dRuntime.TileMap
// types the tile map's mesh builder (src/tk2dRuntime/TileMap/RenderMeshBuilder.cs) reads: layers of
// sprite chunks, the colour channel and its chunks, and BuilderUtil's loop order. Nothing is drawn.
using System;
using UnityEngine;
using tk2dRuntime.TileMap;

/// <summary>The tile map's settings: tile size, a prefab per sprite id, draw order and layers.</summary>
public class tk2dTileMapData : UnityEngine.Object
{
	/// <summary>The corner the tiles are drawn from.</summary>
	public enum SortMethod
	{
		BottomLeft,
		TopLeft,
		BottomRight,
		TopRight,
	}

	public Vector3 tileSize = Vector3.one;
	/// <summary>Indexed by sprite id: the prefab placed instead of a mesh tile, or null.</summary>
	public UnityEngine.Object[] tilePrefabs = new UnityEngine.Object[0];
	public SortMethod sortMethod = SortMethod.TopLeft;
	public LayerInfo[] Layers = new LayerInfo[] { new LayerInfo() };

	public int NumLayers { get { return Layers.Length; } }
}

/// <summary>A map of width x height tiles of spriteCollection, kept in layers of chunks of
/// partitionSizeX x partitionSizeY tiles, each chunk with its own mesh.</summary>
public class tk2dTileMap : MonoBehaviour
{
	public tk2dTileMapData data;
	public tk2dSpriteCollectionData spriteCollection;
	public int width = 128;
	public int height = 128;
	public int partitionSizeX = 32;
	public int partitionSizeY = 32;
	/// <summary>Keeps the built meshes with the map (normals are then computed too).</summary>
	public bool serializeRenderData = false;

	[SerializeField] Layer[] layers;
	[SerializeField] ColorChannel colorChannel;

	/// <summary>The layers of tiles, one per layer of data, made empty when first asked for.</summary>
	public Layer[] Layers
	{
		get
		{
			if (layers == null)
			{
				layers = new Layer[data != null ? data.NumLayers : 0];
				for (int i = 0; i < layers.Length; ++i) layers[i] = new Layer(width, height, partitionSizeX, partitionSizeY);
			}
			return layers;
		}
	}

	/// <summary>The colours at the tiles' corners, empty (no colour) until set.</summary>
	public ColorChannel ColorChannel
	{
		get { return colorChannel ?? (colorChannel = new ColorChannel(width, height, partitionSizeX, partitionSizeY)); }
	}

	/// <summary>A new mesh for a chunk.</summary>
	public Mesh GetOrCreateMesh ()
	{
		return new Mesh();
	}

	/// <summary>Marks a rebuilt mesh as changed for the editor to save; a player has nothing to do.</summary>
	public void TouchMesh (Mesh mesh) { }
}

namespace tk2dRuntime.TileMap
{
	/// <summary>The settings of one layer of the map.</summary>
	[Serializable]
	public class LayerInfo
	{
		public string name = "";
		/// <summary>Tiles of this layer take the colour channel's colours.</summary>
		public bool useColor = true;
	}

	/// <summary>A block of tiles: a sprite id per tile, row by row (negative: no tile), and the object and
	/// mesh that show them.</summary>
	[Serializable]
	public class SpriteChunk
	{
		public int[] spriteIds = new int[0];
		public GameObject gameObject;
		public Mesh mesh;
		/// <summary>Its tiles changed since its mesh was built.</summary>
		public bool Dirty;

		public bool IsEmpty
		{
			get
			{
				foreach (int id in spriteIds) if (id >= 0) return false;
				return true;
			}
		}
	}

	/// <summary>One layer of the map, cut into numColumns x numRows chunks of divX x divY tiles.</summary>
	[Serializable]
	public class Layer
	{
		public int divX, divY;
		public int numColumns, numRows;
		public SpriteChunk[] chunks;

		public Layer (int width, int height, int divX, int divY)
		{
			this.divX = divX;
			this.divY = divY;
			numColumns = (width + divX - 1) / divX;
			numRows = (height + divY - 1) / divY;
			chunks = new SpriteChunk[numColumns * numRows];
			for (int i = 0; i < chunks.Length; ++i) chunks[i] = new SpriteChunk();
		}

		public bool IsEmpty
		{
			get
			{
				foreach (SpriteChunk chunk in chunks) if (!chunk.IsEmpty) return false;
				return true;
			}
		}

		public SpriteChunk GetChunk (int x, int y)
		{
			return chunks[y * numColumns + x];
		}
	}

	/// <summary>The colours of one chunk's tile corners: (divX + 1) x (divY + 1), row by row; none when
	/// the chunk takes the clear colour.</summary>
	[Serializable]
	public class ColorChunk
	{
		public Color32[] colors = new Color32[0];
		/// <summary>Its colours changed since its mesh was built.</summary>
		public bool Dirty;
	}

	/// <summary>The map's tile-corner colours, chunk by chunk; clearColor where there are none.</summary>
	[Serializable]
	public class ColorChannel
	{
		public Color clearColor = Color.white;
		public int numColumns, numRows;
		public ColorChunk[] chunks;

		public ColorChannel (int width, int height, int divX, int divY)
		{
			numColumns = (width + divX - 1) / divX;
			numRows = (height + divY - 1) / divY;
			chunks = new ColorChunk[numColumns * numRows];
			for (int i = 0; i < chunks.Length; ++i) chunks[i] = new ColorChunk();
		}

		public bool IsEmpty
		{
			get
			{
				foreach (ColorChunk chunk in chunks) if (chunk.colors.Length > 0) return false;
				return true;
			}
		}

		public ColorChunk GetChunk (int x, int y)
		{
			if (IsEmpty) return null;
			return chunks[y * numColumns + x];
		}
	}

	public static class BuilderUtil
	{
		/// <summary>The order tiles are visited in, from the corner sortMethod names: x from x0 while
		/// x != x1 by dx, y from y0 while y != y1 by dy.</summary>
		public static void GetLoopOrder (tk2dTileMapData.SortMethod sortMethod, int w, int h, out int x0, out int x1, out int dx, out int y0, out int y1, out int dy)
		{
			bool right = sortMethod == tk2dTileMapData.SortMethod.BottomRight || sortMethod == tk2dTileMapData.SortMethod.TopRight;
			bool top = sortMethod == tk2dTileMapData.SortMethod.TopLeft || sortMethod == tk2dTileMapData.SortMethod.TopRight;
			x0 = right ? w - 1 : 0;
			x1 = right ? -1 : w;
			dx = right ? -1 : 1;
			y0 = top ? h - 1 : 0;
			y1 = top ? -1 : h;
			dy = top ? -1 : 1;
		}
	}
}
