/*
 * Turns tilemap layers into Unity meshes. Build walks each non-empty layer's grid of chunks and
 * passes any chunk that needs rebuilding to BuildForChunk. BuildForChunk turns that chunk's sprite
 * ids into one mesh with a submesh for each material in use. It can tint vertices by blending the
 * colour chunk's corner colours.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tk2dRuntime.TileMap
{
	/// <summary>
	/// Mesh builder for the tilemap
	/// </summary>
	public static class RenderMeshBuilder
	{
		/// <summary>
		/// Vertex positions are local to the chunk: tile (x, y) sits at (tileSize.x * x, tileSize.y
		/// * y).
		/// </summary>
		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk, bool useColor, bool skipPrefabs, int baseX, int baseY)
		{
			var vertices = new List<Vector3>();
			var colors = new List<Color>();
			var uvs = new List<Vector2>();
	
			int[] spriteIds = chunk.spriteIds;
			Vector3 tileSize = tileMap.data.tileSize;
			int numDefinitions = tileMap.spriteCollection.spriteDefinitions.Length;
			int partitionSizeX = tileMap.partitionSizeX;
			int partitionSizeY = tileMap.partitionSizeY;
	
			Object[] tilePrefabsList = tileMap.data.tilePrefabs;
	
			// This reads the caller's useColor before the check below can clear it. Without
			// colour, every vertex gets the channel's clear colour, or opaque white.
			var tilemapClearColor = (useColor && tileMap.ColorChannel != null) ? (Color32)tileMap.ColorChannel.clearColor : new Color32(255, 255, 255, 255);
			if (colorChunk == null || colorChunk.colors.Length == 0) {
				useColor = false;
			}
	
			// Separate indices to go with the same vertices
			List<int>[] allIndices = new List<int>[tileMap.spriteCollection.materials.Length];
			// There is one index list per material, so list i always goes with materials[i].
			for (int i = 0; i < allIndices.Length; ++i) {
				allIndices[i] = new List<int>();
			}
	
			// Build arrays
			int loopX, loopY, dX, dY, startY, endY;
			// The sort method sets the loop directions. Each loop runs from its start to an end
			// that it never reaches, stepping by dX or dY.
			BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, partitionSizeX, partitionSizeY,
				out loopX, out loopY, out dX, out startY, out endY, out dY);
			// Colours sit on tile corners, so each row of the colour grid is one longer than a row
			// of tiles; a partition of 32 gives 33.
			int numVertsPerRow = partitionSizeX + 1;
	
			for (int y = startY; y != endY; y += dY)
			{
				int currOffset = y * partitionSizeX;
				for (int x = loopX; x != loopY; x += dX)
				{
					int spriteId = spriteIds[currOffset + x];
					Vector3 pos = new Vector3(tileSize.x * x, tileSize.y * y, 0.0f);
	
					// Ids outside the sprite collection, negative ones included, produce no
					// geometry.
					if (spriteId < 0 || spriteId >= numDefinitions)
					{
						continue;
					}
					if (skipPrefabs == true && tilePrefabsList[spriteId] != null)
					{
						continue;
					}
	
					tk2dSpriteDefinition def = tileMap.spriteCollection.spriteDefinitions[spriteId];
					int currVertexCount = vertices.Count;
	
					for (int idx = 0; idx < def.positions.Length; ++idx)
					{
						if (useColor)
						{
							// With partitionSizeX 4 (5 colours per row) and tile (2, 1), the four
							// corners are colours 7, 8, 12 and 13.
							var col00 = (Color)colorChunk.colors[y * numVertsPerRow + x];
							var col10 = (Color)colorChunk.colors[y * numVertsPerRow + x + 1];
							var col01 = (Color)colorChunk.colors[(y + 1) * numVertsPerRow + x];
							var col11 = (Color)colorChunk.colors[(y + 1) * numVertsPerRow + (x + 1)];
						
							// determine color by bilerping, no need to for individual vertices, as
							// they will always be inside of the tile
							var localPosFlipped = def.positions[idx] - def.untrimmedBoundsData[0];
							// shift virtual pos to local center, to match color lookups
							var localPos = localPosFlipped + tileMap.data.tileSize * 0.5f;
							// Clamping keeps u and v in 0..1, so vertices past the tile edge take
							// the edge colour; a localPos.x of 0.25 with tileSize.x 1 gives u =
							// 0.25.
							float u = Mathf.Clamp01(localPos.x / tileMap.data.tileSize.x);
							float v = Mathf.Clamp01(localPos.y   / tileMap.data.tileSize.y);
							var interpCol = Color.Lerp(Color.Lerp(col00, col10, u), Color.Lerp(col01, col11, u), v);
							colors.Add(interpCol);
						}
						else
						{
							colors.Add(tilemapClearColor);
						}
	
						vertices.Add(pos + def.positions[idx]);
						uvs.Add(def.uvs[idx]);
					}
	
					// Inefficient, but works for the time being
					List<int> currIndices = allIndices[def.materialId];
					for (int idx = 0; idx < def.indices.Length; ++idx)
					{
						// The sprite's local indices are shifted by the vertex count from before
						// it was added; for a second quad of 4 vertices, 0..3 become 4..7.
						currIndices.Add(currVertexCount + def.indices[idx]);
					}
				}
			}
	
	
			if (chunk.mesh == null) {
				chunk.mesh = tileMap.GetOrCreateMesh();
			}
	
			chunk.mesh.vertices = vertices.ToArray();
			chunk.mesh.uv = uvs.ToArray();
			chunk.mesh.colors = colors.ToArray();
	
			// Define materials and submeshes
			List<Material> materials = new List<Material>();
			int currentSubmesh = 0;
			int submeshCount = 0;
			// Only materials whose list is non-empty are collected, in material order, so submesh
			// i lines up with materials[i] even when some lists are skipped.
			foreach (List<int> indices in allIndices)
			{
				if (indices.Count > 0) {
					materials.Add(tileMap.spriteCollection.materials[currentSubmesh]);
					++submeshCount;
				}
				++currentSubmesh;
			}
			// If no tile produced geometry, the submesh count and renderer materials are left
			// unchanged.
			if (submeshCount > 0) {
				chunk.mesh.subMeshCount = submeshCount;
				chunk.gameObject.renderer.materials = materials.ToArray();
	
				int i = 0;
				foreach (List<int> indices in allIndices)
				{
					if (indices.Count > 0) {
						chunk.mesh.SetTriangles(indices.ToArray(), i);
						++i;
					}
				}
			}
			chunk.mesh.RecalculateBounds();
			if (tileMap.serializeRenderData) {
				chunk.mesh.RecalculateNormals();
			}
	
			MeshFilter meshFilter = chunk.gameObject.GetComponent<MeshFilter>();
			meshFilter.sharedMesh = chunk.mesh;
		}
	
		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild)
		{
			// Don't want to skip prefabs in editor, since user may be tweaking with static flags...
			bool skipPrefabs = editMode == true ? false : true;
			// Unless forceBuild is set, chunks are rebuilt only when they or their colour chunk
			// are dirty.
			bool rebuildIfNoMeshEnabled = !forceBuild;
	
			int numLayers = tileMap.data.NumLayers;
			for (int layer = 0; layer < numLayers; ++layer) {
				var layerData = tileMap.Layers[layer];
				if (layerData.IsEmpty) {
					continue;
				}
	
				// Colour is used only when the colour channel has data and this layer has its
				// useColor flag set.
				var useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layer].useColor;
	
				int numRows = layerData.numRows;
				int numColumns = layerData.numColumns;
	
				for (int y = 0; y < numRows; ++y) {
					int baseY = y * layerData.divY;
					for (int x = 0; x < numColumns; ++x) {
						int baseX = x * layerData.divX;
						var chunk = layerData.GetChunk(x, y);
						var colorChunk = tileMap.ColorChannel.GetChunk(x, y);
						bool colorChunkDirty = (colorChunk != null) && colorChunk.Dirty;
	
						if (rebuildIfNoMeshEnabled && !colorChunkDirty && !chunk.Dirty) {
							continue;
						}
	
						// clear mesh always
						if (chunk.mesh != null) {
							// The old mesh is cleared before the empty check, so a chunk that has
							// become empty loses its old geometry.
							chunk.mesh.Clear();
						}
	
						// this will clear the mesh, but the different code path will not have updated flags set
						// required for GameObject / mesh instantiation
						if (chunk.IsEmpty) {
							continue;
						}
	
						BuildForChunk(tileMap, chunk, colorChunk, useColor, skipPrefabs, baseX, baseY);
	
						if (chunk.mesh != null) {
							tileMap.TouchMesh(chunk.mesh);
						}
					}
				}
			}
		}
	}
}
