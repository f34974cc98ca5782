/*
 * Models a puzzle of square tile grids on one to six cube faces, where colored paths are drawn
 * between pairs of same-colored dots. The constructor builds the faces and links tile neighbors,
 * both inside each face and across shared face edges. Initialize then creates one Path per dot
 * color and builds the pathfinding graph, which FindPathTo needs later. Play runs as Select, then
 * any number of MoveTo calls, then Deselect. That cycle extends or trims the selected path, counts
 * moves, cuts other paths that the selected one now covers, and raises GameWon once every path is
 * connected. State shared across calls: _paths keyed by color, each tile's Colors list,
 * SelectedColor, and the most-recently-selected color order.
 */
using GarleVia.Libraries.Utils;
using PelnoNor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarleVia.Libraries.Flow3D
{
	public class CubePuzzle
	{
		public int Size { get; private set; }
		public int Faces { get; private set; }

		/// <summary>
		/// Number of tiles holding at least one path color, recomputed by UpdateGameData.
		/// </summary>
		public int FilledSquares { get; private set; }
		public int FilledPaths { get; private set; }
		/// <summary>
		/// Count of non-block tiles; set only by UpdatePuzzleData, so it goes stale after editing
		/// until Initialize or an editing deselect.
		/// </summary>
		public int TotalTiles { get; private set; }
		public int TotalPaths { get { return _paths.Count; } }
		public int Moves { get; private set; }
		public int SelectedColor { get; private set; }

		public bool HasSelection { get { return SelectedColor > 0; } }
		public ICollection<Path> Paths { get { return _paths.Values; } }
		public IEnumerable<int> ColorsUsed { get { return _paths.Keys; } }
		public Path SelectedPath { get { return _paths.GetOrDefault(SelectedColor); } }
		public IEnumerable<Tile> AllTiles { get { return _allTiles; } }

		/// <summary>
		/// Colors here can no longer be selected in play mode; RevealLastSelectedPath can add to
		/// it.
		/// </summary>
		public readonly List<int> LockedColors = new List<int>();

		public bool EditingMode;
		public EditingTool EditingTool;
		public int EditingColor;
		public bool AllowMoveOverPipes;
		public bool CanSelectPathsFromEndingOnly;
		public int MaxPathfindingPathLength;

		public event Action GameWon;

		private readonly Tile[][][] _grid;
		private readonly List<Tile> _allTiles = new List<Tile>();
		/// <summary>
		/// One Path per color; colors are positive integers, and RevealLastSelectedPath and
		/// RandomizeColors expect them to be numbered 1..n without gaps.
		/// </summary>
		public readonly Dictionary<int, Path> _paths = new Dictionary<int, Path>();

		private DijkstraGraph<Tile> _dijkstraGraph;
		/// <summary>
		/// Selection history with the most recent color first; each color appears at most once
		/// because Select removes it before re-adding it.
		/// </summary>
		private readonly LinkedList<int> _lastSelectedColors = new LinkedList<int>();
		private int _lastSelectedColor;
		/// <summary>
		/// Length of the selected path when it was picked (at least 1); Deselect compares against
		/// it to decide whether a move happened.
		/// </summary>
		private int _basePathLength;
		/// <summary>
		/// Stays true from the first selection of a different color until a Deselect that counts a
		/// move.
		/// </summary>
		private bool _hasSelectedNewPath;

		public CubePuzzle(int size, int faces)
		{
			Size = size;
			Faces = faces;
			_grid = CreateTiles(size, faces);
		}

		/// <summary>
		/// Faces are indexed [x][y], with x growing to the Right and y growing to the Bottom. Every
		/// tile goes into _allTiles, and links to the four in-face neighbors are set in a second
		/// pass, once all tiles exist.
		/// </summary>
		private Tile[][] CreateFace(int faceNumber, int width, int height)
		{
			Tile[][] face = new Tile[width][];
			for (int i = 0; i < width; i++)
			{
				face[i] = new Tile[height];
				for (int j = 0; j < height; j++)
				{
					Tile tile = new Tile(new CubePoint(faceNumber, i, j));
					face[i][j] = tile;
					_allTiles.Add(tile);
				}
			}

			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					Tile tile = face[i][j];
					if (i > 0) tile.SetNeighbor(face[i - 1][j], Direction.Left);
					if (j > 0) tile.SetNeighbor(face[i][j - 1], Direction.Top);
					if (i < width - 1) tile.SetNeighbor(face[i + 1][j], Direction.Right);
					if (j < height - 1) tile.SetNeighbor(face[i][j + 1], Direction.Bottom);
				}
			}

			return face;
		}

		/// <summary>
		/// Pairs the i-th tile of one edge with the i-th tile of the other, and sets each tile as
		/// the other's neighbor in the direction of that tile's own edge. Reversing flips the order
		/// of face1's edge so that edges running in opposite directions line up, e.g. tile 0 meets
		/// tile size-1.
		/// </summary>
		private static void ConnectFaces(Tile[][] face1, Direction edgeOnFace1, Tile[][] face2, Direction edgeOnFace2, bool reversedConnection = false)
		{
			var edgeTiles1 = GetEdgeTiles(face1, edgeOnFace1);
			var edgeTiles2 = GetEdgeTiles(face2, edgeOnFace2);
			if (edgeTiles1.Count != edgeTiles2.Count)
			{
				throw new Exception("Can't connect faces on the specified edge: they do not have the same size");
			}

			if (reversedConnection)
				edgeTiles1 = edgeTiles1.Reverse().ToList();

			for (int i = 0; i < edgeTiles1.Count; i++)
			{
				Tile tile1 = edgeTiles1[i];
				Tile tile2 = edgeTiles2[i];
				tile1.SetNeighbor(tile2, edgeOnFace1);
				tile2.SetNeighbor(tile1, edgeOnFace2);
			}
		}

		/// <summary>
		/// Left and Right edges are whole columns ordered by y; Top and Bottom edges are collected
		/// across columns ordered by x.
		/// </summary>
		private static IList<Tile> GetEdgeTiles(Tile[][] face, Direction edge)
		{
			switch (edge)
			{
				case Direction.Left: return face[0];
				case Direction.Top: return face.Select(col => col[0]).ToList();
				case Direction.Right: return face[face.Length - 1];
				case Direction.Bottom: return face.Select(col => col[col.Length - 1]).ToList();
				default: throw new Exception("Unexpected edge: " + edge);
			}
		}

		/// <summary>
		/// Faces are added in a fixed order, and each extra face is stitched to the faces already
		/// present. With fewer than six faces, the unstitched border edges keep no neighbor, and
		/// GetNeighbor returns null there.
		/// </summary>
		private Tile[][][] CreateTiles(int size, int faceCount)
		{
			if (faceCount < 1 || faceCount > 6)
			{
				throw new ArgumentException("Invalid number of faces", "faceCount");
			}

			Tile[][][] faces = new Tile[faceCount][][];

			for (int i = 0; i < faceCount; i++)
			{
				faces[i] = CreateFace(i, size, size);
			}

			if (faceCount >= 2)
			{
				ConnectFaces(faces[0], Direction.Right, faces[1], Direction.Left);
			}

			if (faceCount >= 3)
			{
				ConnectFaces(faces[0], Direction.Bottom, faces[2], Direction.Left, true);
				ConnectFaces(faces[1], Direction.Bottom, faces[2], Direction.Top);
			}

			if (faceCount >= 4)
			{
				ConnectFaces(faces[0], Direction.Left, faces[3], Direction.Left, true);
				ConnectFaces(faces[2], Direction.Bottom, faces[3], Direction.Top);
			}

			if (faceCount >= 5)
			{
				ConnectFaces(faces[1], Direction.Right, faces[4], Direction.Top, true);
				ConnectFaces(faces[2], Direction.Right, faces[4], Direction.Left);
				ConnectFaces(faces[3], Direction.Right, faces[4], Direction.Bottom);
			}

			if (faceCount == 6)
			{
				ConnectFaces(faces[0], Direction.Top, faces[5], Direction.Right, true);
				ConnectFaces(faces[1], Direction.Top, faces[5], Direction.Top, true);
				ConnectFaces(faces[3], Direction.Bottom, faces[5], Direction.Bottom, true);
				ConnectFaces(faces[4], Direction.Right, faces[5], Direction.Left);
			}

			return faces;
		}

		/// <summary>
		/// Must run after dots are placed. Paths are created only for positive dot colors, because
		/// GetOrCreatePath returns null for 0.
		/// </summary>
		public void Initialize()
		{
			foreach (var path in _paths.Values)
				path.Clear();
			SelectedColor = 0;

			foreach (var tile in _allTiles)
			{
				GetOrCreatePath(tile.DotColor); // -> Pre-creates a path for the dot color of this tile if it doesn't exist
			}

			UpdatePuzzleData();
			UpdateDijkstraGraph();
		}

		/// <summary>
		/// To be called when final changes have been made to the puzzle. Updates properties that take more computation time to
		/// calculate.
		/// </summary>
		private void UpdatePuzzleData()
		{
			TotalTiles = _allTiles.Count(tile => tile.Type != TileType.Block);
		}

		/// <summary>
		/// To be called when final changes have been made to the puzzle. Rebuilds the pathfinding graph from the tiles,
		/// skipping bridge tiles.
		/// </summary>
		private void UpdateDijkstraGraph()
		{
			// Only non-bridge tiles become nodes; a bridge is crossed inside an edge instead.
			_dijkstraGraph = new DijkstraGraph<Tile>();

			foreach (Tile tile in _allTiles)
			{
				if (tile.IsBridge) continue;

				var edges = new Dictionary<Tile, DijkstraGraph<Tile>.Edge>();
				AddDijkstraNodeEdge(edges, tile, Direction.Top);
				AddDijkstraNodeEdge(edges, tile, Direction.Right);
				AddDijkstraNodeEdge(edges, tile, Direction.Bottom);
				AddDijkstraNodeEdge(edges, tile, Direction.Left);

				_dijkstraGraph.AddNode(tile, edges);
			}
		}

		/// <summary>
		/// Starting at the specified tile, move towards a specified direction until we reach a valid node to pass through
		/// (not a bridge tile). Takes bridges into account.
		/// </summary>
		private static void AddDijkstraNodeEdge(Dictionary<Tile, DijkstraGraph<Tile>.Edge> edges, Tile fromTile, Direction toDirection)
		{
			// Walks straight in a direction; at each bridge it turns to follow that bridge's link.
			// Example: A, then bridge B, then C gives an edge A→C with length 2 and intermediate
			// nodes [B]. If the walk runs off an open face border, no edge is added.
			var length = 0;
			var currentTile = fromTile;
			var intermediateNodes = new List<Tile>();
			var direction = toDirection;

			while (true)
			{
				if (length > 0) intermediateNodes.Add(currentTile); // Only intermediate nodes count
				length++;

				var previousTile = currentTile;
				currentTile = currentTile.GetNeighbor(direction);

				if (currentTile == null) return;

				if (currentTile.IsBridge)
				{
					var fromDir = currentTile.GetDirectionTo(previousTile);
					var link = currentTile.GetLink(fromDir, Direction.Unknown);
					// Takes the end of the link that is not the side the walk entered from, so the
					// walk leaves through the link's other end.
					direction = link.fromDirection != fromDir ? link.fromDirection : link.toDirection;
				}

				if (!currentTile.IsBridge) break;
			}

			edges.Add(currentTile, new DijkstraGraph<Tile>.Edge(length, intermediateNodes));
		}

		public Tile GetTile(CubePoint pt)
		{
			return _grid[pt.Face][pt.X][pt.Y];
		}

		public Tile GetTile(int face, int x, int y)
		{
			return _grid[face][x][y];
		}

		/// <summary>
		/// Reassigns random colors to all the paths and associated dots. UP TO YOU to not call this at a timing that would
		/// be bad for the user experience.
		/// </summary>
		public void RandomizeColors(System.Random random = null)
		{
			// The colorMap lookups assume the path colors are exactly 1..n, since its keys are the
			// counter values 1..n. Example: colors {1,2,3} shuffled to [3,1,2] give the map 1→3,
			// 2→1, 3→2.
			List<int> keys = _paths.Keys.ToList();
			Dictionary<int, int> colorMap = new Dictionary<int, int>();
			int colorCounter = 1; // This is the first color that will be assigned

			// Generate the new color map from shuffled colors
			keys.Shuffle(random);
			foreach (int originalColor in keys)
				colorMap[colorCounter++] = originalColor;

			// Update all the tile dot colors
			foreach (Tile tile in _allTiles)
			{
				if (tile.DotColor > 0)
					tile.DotColor = colorMap[tile.DotColor]; // Map the value to its corresponding new color
			}

			// Update the paths with the new color and rebuild the dictionary in the correct same order
			var copiedPaths = _paths.ToDictionary(p => p.Key, p => p.Value);
			foreach (var originalColor in keys)
			{
				var newColor = colorMap[originalColor];
				_paths[newColor] = copiedPaths[originalColor];
				_paths[newColor].Color = newColor;
			}

			RefreshCubeColors();
		}

		/// <summary>
		/// Do not call this while a game is in progress
		/// </summary>
		public void RotateClockwise()
		{
			if (Faces != 3)
				throw new NotImplementedException("Rotation is currently supported only for cubes with 3 faces");

			// Moving faces around
			Tile[][][] newGrid = new Tile[Faces][][];
			for (int face = 0; face < Faces; face++)
			{
				int newFaceNumber = (face + 1) % Faces;
				newGrid[newFaceNumber] = CreateFaceRotatedClockwise(newFaceNumber, _grid[face]);

				// The following is a quick fix: the last face normally needs to be rotated twice
				if (newFaceNumber == 0)
					newGrid[newFaceNumber] = CreateFaceRotatedClockwise(newFaceNumber, newGrid[newFaceNumber]);
			}

			for (int face = 0; face < Faces; face++)
			{
				_grid[face] = newGrid[face];
			}

			// Updating neighbors
			foreach (Tile tile in _allTiles)
			{
				tile.RotateNeighborsClockwise();

				if (tile.Point.Face == 0)
					tile.RotateNeighborsClockwise();
			}
		}

		/// <summary>
		/// Creates a 2D array holding the tiles of the given face rotated clockwise.
		/// It also sets the new face number and new coordinates of every tile of the new face.
		/// </summary>
		private static Tile[][] CreateFaceRotatedClockwise(int newFaceNumber, Tile[][] face)
		{
			int width = face.Length;
			int height = face[0].Length;
			int newWidth = height;
			int newHeight = width;
			Tile[][] newFace = new Tile[newWidth][];
			for (int i = 0; i < newWidth; i++)
			{
				newFace[i] = new Tile[newHeight];
			}

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					Tile tile = face[x][y];
					var pt = new CubePoint(newFaceNumber, height - 1 - y, x);

					tile.Point = pt;
					newFace[pt.X][pt.Y] = tile;
				}
			}

			return newFace;
		}

		/// <summary>
		/// Deselect runs first, so the previous selection is scored and cleaned up before another
		/// is made. A negative result from the mode handler means nothing is selected.
		/// </summary>
		public bool Select(Tile tile)
		{
			Deselect();

			var result = !EditingMode ? Select_Playing(tile) : Select_Editing(tile);
			if (result < 0)
				return false;

			SelectedColor = result;

			_lastSelectedColors.Remove(result);
			_lastSelectedColors.AddFirst(result);

			UpdateGameData();
			return true;
		}

		/// <summary>
		/// Prefers the most recently selected color among the colors on the tile, then falls back
		/// to the tile's dot color. Returns -1 when there is none, when the color is locked, or
		/// when only path ends may be grabbed and the tile is an inner non-dot tile of the path.
		/// </summary>
		public int FindColorToSelect_Playing(Tile tile)
		{
			int colorToSelect = GetLastSelectedColor(tile.Colors);
			if (colorToSelect == 0)
			{
				colorToSelect = tile.DotColor;
				if (colorToSelect == 0)
					return -1;
			}
			if (LockedColors.Contains(colorToSelect))
				return -1;

			var selectedPath = _paths[colorToSelect];
			if (CanSelectPathsFromEndingOnly && tile.Type != TileType.Dot && selectedPath.Length > 0 && tile != selectedPath.LastTile)
				return -1;

			return colorToSelect;
		}

		private int Select_Playing(Tile tile)
		{
			var colorToSelect = FindColorToSelect_Playing(tile);
			if (colorToSelect <= 0)
				return -1;

			var selectedPath = _paths[colorToSelect];
			_basePathLength = Math.Max(1, selectedPath.Length);
			// Grabbing a dot restarts the path from that dot. Grabbing another tile cuts the path
			// at it, and AddTile puts it back as the new end.
			if (tile.Type == TileType.Dot)
			{
				selectedPath.Clear();
			}
			else
			{
				selectedPath.ClearFromTile(tile);
			}

			selectedPath.AddTile(tile);

			_hasSelectedNewPath = _hasSelectedNewPath || colorToSelect != _lastSelectedColor;
			_lastSelectedColor = colorToSelect;

			return colorToSelect;
		}

		/// <summary>
		/// Picking a path end resumes that path, and picking its first tile reverses the path so
		/// drawing continues from there. On an uncolored tile, the block and bridge tools toggle
		/// the tile and select nothing. Otherwise the path's old end dots are cleared and the tile
		/// becomes the single starting dot of EditingColor.
		/// </summary>
		private int Select_Editing(Tile tile)
		{
			int colorToSelect = GetLastSelectedColor(tile.Colors);
			if (colorToSelect <= 0)
			{
				colorToSelect = EditingColor;
			}

			Path path = GetOrCreatePath(colorToSelect);
			if (path != null)
			{
				if (path.Length >= 2 && path.FirstTile == tile)
				{
					path.ReversePath();
					return colorToSelect;	
				}
				if (path.Length >= 1 && path.LastTile == tile)
				{
					return colorToSelect;
				}
			}

			if (tile.ColorCount > 0) return -1;

			if (EditingTool == EditingTool.Block)
			{
				if (!tile.IsBridge)
					tile.Type = tile.Type == TileType.Block ? TileType.Empty : TileType.Block;
				return -1;
			}
			else if (EditingTool == EditingTool.Bridge)
			{
				if (tile.Type == TileType.Empty && tile.ColorCount == 0)
				{
					if (tile.IsBridge)
						tile.RemoveLinks();
					else
						tile.SetupCrossingBridge();
				}
				return -1;
			}

			// GetOrCreatePath returns null only for a color ≤ 0, i.e. when EditingColor is not a
			// valid color here.
			if (path == null) throw new Exception("path is null. Should not happen");

			if (path.Length > 1)
			{
				path[path.Length - 1].Type = TileType.Empty;
				path[path.Length - 1].DotColor = 0;
			}
			if (path.Length > 0)
			{
				path[0].Type = TileType.Empty;
				path[0].DotColor = 0;
				path.Clear();
			}

			tile.Type = TileType.Dot;
			tile.DotColor = EditingColor;
			path.AddTile(tile);

			return colorToSelect;
		}

		public bool MoveTo(Tile toTile, bool usePathfinding = true)
		{
			// Rejects moves with nothing selected and moves onto blocks. Unless moving over pipes
			// is allowed, it also rejects non-bridge tiles that carry other colors but not the
			// selected one.
			if (!HasSelection || toTile.Type == TileType.Block
				|| (!AllowMoveOverPipes
					&& !toTile.IsBridge && toTile.ColorCount > 0 && !toTile.Colors.Contains(SelectedColor)))
				return false;

			Path path = _paths[SelectedColor];
			if (path.LastTile == toTile)
				return false;

			return !EditingMode ? MoveTo_Playing(path, toTile) : MoveTo_Editing(path, toTile);
		}

		private bool MoveTo_Playing(Path path, Tile toTile)
		{
			// The target is already on this path, so the path is cut back to it. Tile colors are
			// then rebuilt from all paths, so that cut-off tiles lose this color.
			if (toTile.Colors.Contains(path.Color))
			{
				path.ClearFromTile(toTile);
				path.AddTile(toTile);

				RefreshCubeColors();
				UpdateGameData();
			}
			else
			{
				// We do not allow adding tiles to a connected path 
				// unless we're moving back along the path as defined above
				if (path.IsConnected) return false;

				// Tiles taken from other paths are not removed from those paths here; Deselect
				// does that through ClearPathsOverriddenBy.
				List<Tile> pathToTile = FindPathTo(path, toTile);

				if (pathToTile == null || pathToTile.Count == 0) return false;

				foreach (var tile in pathToTile)
				{
					path.AddTile(tile);
				}

				UpdateGameData();
			}

			return true;
		}

		private bool MoveTo_Editing(Path path, Tile toTile)
		{
			List<Tile> pathToTile;

			Tile tileToClearFrom;

			// Check if we're moving back along the path
			if (path.Length >= 2 && path.Tiles[path.Length - 2] == toTile)
			{
				tileToClearFrom = toTile;
				pathToTile = new List<Tile> { toTile };

				RefreshCubeColors();
			}
			else
			{
				pathToTile = FindPathTo(path, toTile);

				if (pathToTile == null)
					return false;

				tileToClearFrom = pathToTile.FirstOrDefault(t => t.ColorCount > 0 || t.Type == TileType.Dot && t.DotColor > 0);
			}

			// With two or more tiles, the current end is a dot placed by an earlier move; it
			// becomes empty because toTile becomes the new end dot.
			if (path.Length >= 2)
			{
				path.LastTile.Type = TileType.Empty;
				path.LastTile.DotColor = 0;
			}

			if (tileToClearFrom != null)
				path.ClearFromTile(tileToClearFrom);

			foreach (var tile in pathToTile)
			{
				path.AddTile(tile);
			}

			// In editing mode the drawn path is itself the stored solution.
			path.Solution = path.Tiles.ToList();

			toTile.Type = TileType.Dot;
			toTile.DotColor = SelectedColor;
			UpdateGameData();

			return true;
		}

		public void Deselect()
		{
			if (SelectedColor == 0) return;

			// A move counts only once per new color, and only if the path length differs from when
			// it was picked.
			if (_hasSelectedNewPath && _basePathLength != _paths[SelectedColor].Length)
			{
				_hasSelectedNewPath = false;
				Moves++;
			}

			ClearPathsOverriddenBy(SelectedColor);

			if (EditingMode)
				Unselect_Editing();

			SelectedColor = 0;

			UpdateGameData();
			TestGameWon();
		}

		private void Unselect_Editing()
		{
			Path path = _paths[SelectedColor];

			// Special case to allow creating paths of one tile
			if (path.Length == 1)
			{
				path[0].DotColor = 0;
				path[0].Type = TileType.Empty;
				path.Clear();
				path.ClearSolution();
			}

			UpdatePuzzleData();
		}

		private void ClearPathsOverriddenBy(int color)
		{
			// Bridge tiles are skipped so that two colors can cross there. Every other tile of
			// this path cuts each other path at that tile.
			foreach (Tile tile in _paths[color])
			{
				if (tile.IsBridge)
					continue; // A tile that's part of a bridge never erases tile links in other paths

				foreach (var kvPair in _paths)
				{
					if (kvPair.Key != color)
						kvPair.Value.ClearFromTile(tile);
				}
			}
		}

		/// <summary>
		/// Leaves the pathfinding graph, TotalTiles and block/bridge tiles as they are.
		/// </summary>
		public void DeleteAllPaths()
		{
			foreach (Tile tile in AllTiles)
			{
				if (tile.Type == TileType.Dot)
				{
					tile.Type = TileType.Empty;
					tile.DotColor = 0;
				}

				tile.Colors.Clear();
			}

			_paths.Clear();
			LockedColors.Clear();
		}

		private void RefreshCubeColors()
		{
			foreach (Tile tile in _allTiles)
			{
				tile.Colors.Clear();
			}

			foreach (Path path in _paths.Values)
			{
				foreach (Tile tile in path)
				{
					tile.AddColor(path.Color);
				}
			}
		}

		/// <summary>
		/// Returns the tile color that sits earliest in the selection history; the running index
		/// lets later colors stop scanning early. Example: colors [2,5] with history [5,7,2] give
		/// 5. If no color is in the history it returns colors[0], and for an empty list it returns
		/// 0.
		/// </summary>
		private int GetLastSelectedColor(IList<int> colors)
		{
			int index = int.MaxValue;
			int resultColor = 0;

			foreach (var color in colors)
			{
				int colorIndex = 0;
				foreach (var lastColor in _lastSelectedColors)
				{
					if (colorIndex >= index) break;

					if (lastColor == color)
					{
						index = colorIndex;
						resultColor = color;
						break;
					}

					colorIndex++;
				}
			}

			if (resultColor <= 0 && colors.Count != 0)
				return colors[0];

			return resultColor;
		}

		private void UpdateGameData()
		{
			FilledSquares = 0;
			foreach (Tile tile in _allTiles)
			{
				if (tile.ColorCount > 0)
					FilledSquares++;
			}

			FilledPaths = _paths.Values.Count(path => path.IsConnected);
		}

		/// <summary>
		/// Requires only connected paths, not full coverage. With zero paths, 0 == 0 also raises
		/// the event.
		/// </summary>
		private void TestGameWon()
		{
			if (FilledPaths == TotalPaths)
			{
				if (GameWon != null) GameWon();
			}
		}

		/// <summary>
		/// Returns the tiles to append after the path's end, or null. A single adjacent step is
		/// used when pathfinding is off (max &lt; 2), when the tiles touch, or when either end is a
		/// bridge; that step must not land on another color's dot and must follow any bridge link.
		/// </summary>
		private List<Tile> FindPathTo(Path path, Tile toTile)
		{
			Tile fromTile = path.LastTile;

			if (fromTile == toTile)
				return null;

			var colorToChange = SelectedColor;

			bool tilesAreAdjacent = fromTile.IsAdjacentTo(toTile);

			if (MaxPathfindingPathLength < 2 || tilesAreAdjacent || fromTile.IsBridge || toTile.IsBridge)
			{
				if (!tilesAreAdjacent || (toTile.Type == TileType.Dot && toTile.DotColor != colorToChange)) return null;

				if (fromTile.IsBridge && path.Length >= 2)
				{
					var prevTile = path[path.Length - 2];
					if (fromTile.GetLink(prevTile, toTile) == null) return null;
				}

				if (toTile.IsBridge && toTile.GetLink(fromTile, toTile) == null) return null;

				return new List<Tile> { toTile };
			}

			// The long route may only end on an uncolored tile or on a dot of this color.
			// Passability is marked on every tile before each search, because it depends on the
			// selected color.
			if (toTile.ColorCount > 0 || (toTile.Type == TileType.Dot && toTile.DotColor != colorToChange)) return null;

			foreach (Tile tile in _allTiles)
			{
				tile.DijkstraNode_CanPass = tile == fromTile
					|| (tile.ColorCount == 0 && tile.Type != TileType.Block
						&& (tile.Type != TileType.Dot || tile.DotColor == colorToChange));
			}

			var resultTiles = _dijkstraGraph.FindShortestPath(fromTile, toTile, MaxPathfindingPathLength);
			if (resultTiles == null || resultTiles.Count == 0)
				return null;

			// The route is cut right after the first dot of this color, so it stops on the path's
			// own dot.
			for (int i = 0; i < resultTiles.Count - 1; i++)
			{
				var tile = resultTiles[i];
				if (tile.Type == TileType.Dot && tile.DotColor == colorToChange)
				{
					resultTiles.RemoveRange(i + 1, resultTiles.Count - (i + 1));
					break;
				}
			}

			// fromTile is put in front for a while, so that its hop to the first result tile is
			// also checked; each non-adjacent pair is a bridge edge, and its intermediate bridge
			// tiles are spliced in and skipped over.
			resultTiles.Insert(0, fromTile);
			for (int i = 0; i < resultTiles.Count - 1; i++)
			{
				Tile a = resultTiles[i];
				Tile b = resultTiles[i + 1];
				if (!a.IsAdjacentTo(b))
				{
					DijkstraGraph<Tile>.Edge edge = _dijkstraGraph.GetEdge(a, b);
					resultTiles.InsertRange(i + 1, edge.IntermediateNodes);
					i += edge.IntermediateNodes.Count;
				}
			}
			resultTiles.RemoveAt(0);

			var futurePath = path.Tiles.Concat(resultTiles).ToList();
			// Any tile that would appear twice in the combined path rejects the route.
			if (futurePath.Distinct().Count() != futurePath.Count)
				return null;

			return resultTiles;
		}

		public bool RevealLastSelectedPath(bool lockColor = false)
		{
			// Prefers the last selected color if it is unfinished, otherwise the lowest
			// unconnected color. It throws if any color in 1..TotalPaths has no path.
			int colorToSolve = _lastSelectedColor;
			if (colorToSolve <= 0 || _paths[colorToSolve].IsConnected)
			{
				colorToSolve = 0;
				for (int color = 1; color <= TotalPaths; color++)
				{
					if (!_paths.ContainsKey(color))
						throw new Exception("No path with color " + color);
					
					if (!_paths[color].IsConnected)
					{
						colorToSolve = color;
						break;
					}
				}
			}

			if (colorToSolve <= 0) return false;

			bool found = _paths[colorToSolve].RevealSolution();

			if (!found) return false;

			// Paths overlapping the revealed solution are cut, and the reveal counts as a move.
			ClearPathsOverriddenBy(colorToSolve);
			Moves++;
			UpdateGameData();
			TestGameWon();

			if (lockColor)
				LockedColors.Add(colorToSolve);

			return true;
		}

		/// <summary>
		/// Marks both ends as dots of the color and stores the full tile list as that path's
		/// solution; the drawn path itself is left unchanged.
		/// </summary>
		public void SetPath(int color, IList<Tile> path)
		{
			Tile start = path[0];
			Tile end = path[path.Count - 1];

			start.Type = TileType.Dot;
			end.Type = TileType.Dot;
			start.DotColor = color;
			end.DotColor = color;

			GetOrCreatePath(color).Solution = path.ToArray();

			for (int i = 0; i < path.Count - 1; i++)
			{
				if (!path[i].IsAdjacentTo(path[i + 1]))
				{
					UnityEngine.Debug.Log("Test");
				}
			}
		}

		private Path GetOrCreatePath(int color)
		{
			if (color <= 0) return null;

			Path path;
			if (_paths.ContainsKey(color))
			{
				path = _paths[color];
			}
			else
			{
				path = _paths[color] = new Path(color);
			}
			return path;
		}

		public Path GetPath(int color)
		{
			return _paths.ContainsKey(color) ? _paths[color] : null;
		}

		/// <summary>
		/// Prints each face row by row: y is the outer loop and x the inner, each tile appended
		/// through its ToString.
		/// </summary>
		public string Debug_GetTextGrid()
		{
			var sb = new StringBuilder();
			for (int face = 0; face < _grid.Length; face++)
			{
				var faceTiles = _grid[face];
				sb.Append("Face " + face + ":\n");
				for (int j = 0; j < faceTiles[0].Length; j++)
				{
					for (int i = 0; i < faceTiles.Length; i++)
					{
						sb.Append(faceTiles[i][j]);
					}
					sb.Append("\n");
				}
			}
			return sb.ToString();
		}
	}
}
