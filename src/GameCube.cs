/*
 * Builds the Unity tile objects for a CubePuzzle, either as one flat board or as up to six faces
 * of a cube, then orients and scales the result to fit the camera. Input events from
 * inputController go to PerformSelect, PerformMove and PerformUnselect, which call the puzzle's
 * Select, MoveTo and Deselect. After each change, RefreshCube redraws every tile from the puzzle's
 * state. A short, timestamped history of recently entered tiles drives two autocorrections:
 * replacing quick detours in a path, and snapping to a neighbouring ending dot. ShowPuzzle has to
 * run before any input arrives, because the handlers read _puzzle and _tileGrid.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using PelnoNor.ScreenSystem;
using PelnoNor.UnityComponents;
using Assets.Scripts.Game;
using UnityEngine;
using Object = UnityEngine.Object;
using Path = GarleVia.Libraries.Flow3D.Path;

#endregion

public class GameCube : MonoBehaviour
{
    #region public fields

          public bool   showPaths                                   = true;
    /// <summary>
    /// Used as the selection circle's QuadFixedDipSize width and height in ShowPuzzle when rotation
    /// is off; the next field is used when rotation is on.
    /// </summary>
    public int    selectionCircleDip                          = 100;
    public int    selectionCircleDipIfRotationEnabled         = 100;
    public bool   useSelectionCircle                          = true;
    public bool   increaseEdgeCollidersSize                   = true;
    public bool   lockRevealedHints                           = true;
    public bool   allowEndingDotAutoCorrection                = true;
    /// <summary>
    /// Seconds after the last history entry within which releasing the pointer still snaps the path
    /// onto an adjacent matching dot.
    /// </summary>
    public float  endingDotAutoCorrectionMaxTime              = 0.2f;
    /// <summary>
    /// Time window for TryAutocorrectLastMove, measured from the history entry that starts the
    /// detour being checked.
    /// </summary>
    public float  pathAutoCorrectionMaxTime                   = 0.3f;
    /// <summary>
    /// Copied into _puzzle.MaxPathfindingPathLength before every non-first move; the next field
    /// replaces it when rotation is enabled.
    /// </summary>
    public int    maxPathfindingPathLength                    = 5;
    public int    maxPathfindingPathLengthWithRotation        = 2;
    /// <summary>
    /// Degrees the cube is tilted about Vector3.left after its 315° yaw in ShowPuzzle.
    /// </summary>
    public int    rotationAngle                               = 30;
    /// <summary>
    /// Density-independent units per grid cell, turned into pixels by multiplying with screenDpi /
    /// 160; for example 200 at 320 dpi gives 400 pixels per cell.
    /// </summary>
    public int    maxDipPerSizeUnit                           = 200;
    public int    maxDipPerSizeUnit6Sides                     = 250;
    public float  scaleMultiplier6Sides                       = 1f;
    /// <summary>
    /// Percent margin on each side, so 5 removes 10% of the available width or height in total.
    /// </summary>
    public Vector2 cameraMarginPercent                        = new Vector2(5f, 5f);
    /// <summary>
    /// On release the pitch is baseSoundPitch + FilledPaths * pitchIncrease; with 1, 0.1 and 3
    /// filled paths that gives 1.3.
    /// </summary>
    public float  baseSoundPitch                              = 1f;
    public float  pitchIncrease                               = 0.1f;
    #endregion

    #region inspector fields

    [Header("Configuration")] public bool displayLabels;
    public bool useSelectionCircleIfRotationEnabled;
    public bool useLongClickIfRotationEnabled;
    public bool selectFromEndingsOnlyIfRotationEnabled;
    public bool reduceFpsWhenIdle;
    public bool allowMoveOverPipes;
    public Color emptyColor;

    [Header("Objects")] public SelectionCircle selectionCircle;
    public Transform           tilePrefab;
    public Transform           labelPrefab;
    public Transform           baseTileParent;
    public CubeRotationController  rotationController;
    public CubeInputController     inputController;
    public AudioClip               selectionSound;
    
    /// <summary>
    /// Added to the release pitch only when the released path does not end on a dot.
    /// </summary>
    public float pitchIncreaseIfNotConnected;

    #endregion

    #region private fields

    /// <summary>
    /// Indexed with DotColor - 1, so dot color 1 is labelled with the first character.
    /// </summary>
    private const string CharLabels = "ABCDEFGHJKLMNOPQRSTUVWXYZ";
    private readonly List<Transform> _labelTransforms = new List<Transform>();

    /// <summary>
    /// Oldest entry first; AddHistoryEntry trims it to the four most recent tiles.
    /// </summary>
    private readonly LinkedList<HistoryEntry> _historyEntries = new LinkedList<HistoryEntry>();
    /// <summary>
    /// Raised at the end of PerformUnselect, after the puzzle has been deselected and redrawn.
    /// </summary>
    public event Action MovePlayed;

    private List<CubeTile>        _allTiles;
    /// <summary>
    /// Indexed [face][x][y] and sized Faces × Size × Size in ShowPuzzle, so every CubePoint of the
    /// puzzle maps to one CubeTile.
    /// </summary>
    private CubeTile[][][]        _tileGrid;
    /// <summary>
    /// Captured once in Awake and restored at the start of ShowPuzzle, so tiles are laid out in the
    /// unrotated frame.
    /// </summary>
    private Quaternion            _baseRotation;
    /// <summary>
    /// Read from the current theme on each access. Path colors start at 1 (0 means no color), hence
    /// the "- 1" wherever this is indexed.
    /// </summary>
    private static Color[]        pathColors => PuzzleThemeManager.current.currentTheme.PathColors;
    private CubePuzzle _puzzle;
    private static Camera         gameCamera => CameraManager.current.gameCamera;
    private AudioSource           _audioSource;
    /// <summary>
    /// Lets PerformMove ignore repeated events for the tile the pointer is already on. It is reset
    /// on selection and release so the first tile is never skipped.
    /// </summary>
    private CubeTile              _lastSelectedTile;
    /// <summary>
    /// Counts successful MoveTo calls since the last selection; a nonzero value on release triggers
    /// the sound and the connected-dot count.
    /// </summary>
    private int                   _validTouches;
    /// <summary>
    /// Connected paths counted during this puzzle; added to DataManager's total and zeroed when the
    /// next puzzle is shown.
    /// </summary>
    private int                   _dotsConnected;
    /// <summary>
    /// Set when a long click starts. 0 means none, in which case DisplaySelectionCircle falls back
    /// to the puzzle's selected color.
    /// </summary>
    private int                   _longClickColor;
    private CubeTile              _longClickTile;

    #endregion

    #region public properties

    /// <summary>
    /// Computed in ShowPuzzle as scale * Size.
    /// </summary>
    public float faceWorldWidth { get; private set; }

    public CubePuzzle displayedPuzzle => _puzzle;

    /// <summary>
    /// Only puzzles with four or more faces are rotatable; one to three faces keep a fixed view.
    /// </summary>
    private bool rotationEnabled => _puzzle != null && _puzzle.Faces > 3;

    #endregion

    #region unity methods

    private void Awake()
    {
        // Turns off Unity's OnGUI layout pass for this behaviour.
        useGUILayout = false;
        _baseRotation = transform.localRotation;
        _audioSource = GetComponent<AudioSource>();
        // Handlers are subscribed here, in Awake, which runs once, so re-enabling the object never
        // subscribes them a second time.
        gameObject.SetActive(false);

        inputController.PerformSelect      += PerformSelect;
        inputController.PerformMove        += PerformMove;
        inputController.PerformUnselect    += PerformUnselect;
        // Records the tile under the pointer and the color the puzzle would select there, so the
        // circle can be tinted before the selection actually happens.
        inputController.LongClickStarted   += delegate(Vector2 mousePos)
        {
            var tileTransform = GetTileTransformAtScreenPosition(mousePos);
            _longClickTile  = tileTransform == null ?     null                                  : tileTransform.GetComponent<CubeTile>();
            _longClickColor = tileTransform == null ? 0 :                  _puzzle.FindColorToSelect_Playing(_longClickTile.puzzleTile);

        UpdateFPS();
        };
        // progress goes from the input controller straight into the circle's fill amount.
        inputController.LongClickPending   += delegate(Vector2 mousePos, float progress) { DisplaySelectionCircle(mousePos, progress); };
        // Clears the long-click state so DisplaySelectionCircle goes back to the selected path's
        // color. The isCancelled argument is not read.
        inputController.LongClickCancelled += delegate(bool isCancelled)
        {
            _longClickColor = 0;
            _longClickTile  = null;
            selectionCircle.gameObject.SetActive(false);

            UpdateFPS();
        };
    }

    private void Start()
    {
        selectionCircle.gameObject.SetActive(false);
    }
    
	private void OnDisable()
	{
        UpdateFPS();
    }

	/// <summary>
	/// Uses App's full frame rate while the cube is busy and 30 fps while idle. It returns without
	/// changes if the option is off or either manager is missing.
	/// </summary>
	public void UpdateFPS()
    {
        if (!reduceFpsWhenIdle || ScreenManager.current == null || App.current == null)
            return;

	    var gameScreen = ScreenManager.current.displayedScreen as ScreenGame;
        // Busy means any of the following: the object is inactive, input is active, no ScreenGame
        // is displayed, or that screen is animating in or out.
        bool isBusy = !gameObject.activeInHierarchy || inputController.hasActiveInput || gameScreen == null || gameScreen.isAppearing || gameScreen.isDisappearing;
        Application.targetFrameRate = isBusy
                                          ? App.current.frameRate
                                          : 30;
    }

    #endregion

    #region private methods

    /// <summary>
    /// A null _allTiles means no cube has been built yet. ClearContent runs before Destroy because
    /// Unity destroys objects only at the end of the frame.
    /// </summary>
    private void DestroyCubeObjects()
    {
        if (_allTiles == null)
            return;

        foreach (CubeTile tile in _allTiles)
        {
            tile.ClearContent();
            Destroy(tile.gameObject);
        }

        foreach (Transform label in _labelTransforms)
        {
            Destroy(label.gameObject);
        }

        _labelTransforms.Clear();
        _allTiles = null;
    }

    /// <summary>
    /// Adds the connected count to the persistent total only when it is positive, then zeroes it so
    /// the same paths are never counted twice.
    /// </summary>
    private void AddDotsConnectedToTotal()
    {
        if (_dotsConnected <= 0)
            return;

        DataManager.current.dotsConnected.Value += _dotsConnected;
        _dotsConnected = 0;
    }

    #endregion

    #region public methods

    /// <summary>
    /// The order of steps matters: stats for the old puzzle are flushed first, the old objects are
    /// destroyed, and scale and rotation are reset so new tiles are placed in unit space. The grid
    /// is then filled, RefreshCube draws it, and only then is the cube oriented, scaled and the
    /// controllers configured.
    /// </summary>
    public void ShowPuzzle(CubePuzzle puzzle)
    {
        AddDotsConnectedToTotal();

        _puzzle = puzzle;
        _puzzle.AllowMoveOverPipes = allowMoveOverPipes;
        DestroyCubeObjects();

        transform.localScale    = Vector3.one;
        transform.localRotation = _baseRotation;

        var size = _puzzle.Size;
        _allTiles = new List<CubeTile>();
        // The whole jagged array is allocated before any tile is created.
        _tileGrid = new CubeTile[_puzzle.Faces][][];
        for (int i = 0; i < _puzzle.Faces; i++)
        {
            _tileGrid[i] = new CubeTile[size][];
            for (int j = 0; j < size; j++)
            {
                _tileGrid[i][j] = new CubeTile[size];
            }
        }

        for (int i = 0; i < _puzzle.Faces; i++)
        {
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    var tile = _puzzle.GetTile(i, x, y);
                    // Centers the board on the origin. With size 5, halfSize is 2.5, so x = 0
                    // lands at -2 and x = 4 at 2.
                    var halfSize = size / 2f;
                    Vector3 position;
                    Quaternion rotation;
                    // A single face is a flat board in the XY plane; y is negated so row 0 is at
                    // the top.
                    if (_puzzle.Faces == 1)
                    {
                        position = new Vector3(-halfSize + x + 0.5f, halfSize - y - 0.5f);
                        rotation = Quaternion.identity;
                    }
                    else
                    {
                        // Each face lies on one plane at ±halfSize: faces 0 and 4 at x =
                        // ∓halfSize, 1 and 3 at y = ±halfSize, 2 and 5 at z = ∓halfSize. For
                        // example, with size 3, face 1 and tile (0,0) sit at (-1, 1.5, 1).
                        switch (i)
                    {
                        case 0:
                            position = new Vector3(-halfSize, x + 0.5f - halfSize, size - y - 0.5f - halfSize);
                            rotation = Quaternion.Euler(0f, 90f, 90f);
                            break;
                        case 1:
                            position = new Vector3(x + 0.5f - halfSize, halfSize, size - y - 0.5f - halfSize);
                            rotation = Quaternion.Euler(90f, 0f, 0f);
                            break;
                        case 2:
                            position = new Vector3(x + 0.5f - halfSize, size - y - 0.5f - halfSize, -halfSize);
                            rotation = Quaternion.Euler(0f, 0f, 0f);
                            break;
                        case 3:
                            position = new Vector3(x + 0.5f - halfSize, -halfSize, y + 0.5f - halfSize);
                            rotation = Quaternion.Euler(-90f, 0f, 0f);
                            break;
                        case 4:
                            position = new Vector3(halfSize, size - y - 0.5f - halfSize, x + 0.5f - halfSize);
                            rotation = Quaternion.Euler(0f, -90f, 0f);
                            break;
                        case 5:
                            position = new Vector3(size - x - 0.5f - halfSize, size - y - 0.5f - halfSize, halfSize);
                            rotation = Quaternion.Euler(180f, 0f, 180f);
                            break;
                        default:
                            // Only face indices 0 to 5 exist, so a puzzle with more than six faces
                            // stops here.
                            throw new Exception("Can't create cube: Too many faces (" + _puzzle.Faces + ")");
                    }
                }

                    var tileObject  = Instantiate(tilePrefab);
                    var cubeTile    = tileObject.GetComponent <CubeTile>();
                    tileObject.parent         = baseTileParent;
                    tileObject.localPosition  = position;
                    tileObject.localRotation  = rotation;

                    cubeTile.Initialize(tile);
                    _tileGrid[i][x][y] = cubeTile;
                    _allTiles.Add(cubeTile);

                    if (displayLabels && tile.Type == TileType.Dot)
                    {
                        var labelTransform = Instantiate(labelPrefab);
                        var text           = labelTransform.GetComponent<TMPro.TextMeshPro>();
                        var textColor      = pathColors[tile.DotColor - 1];
                        // Bright theme colors, where R+G+B > 1.5, get black text; all other labels
                        // keep the prefab's text color.
                        if (textColor.r + textColor.g + textColor.b > 1.5f)
                            text.color = Color.black;
                        Debug.Log(labelTransform.name);
						text.text = string.Empty + CharLabels[tile.DotColor - 1];
                        text.sortingOrder = 10;
                        labelTransform.transform.SetParent(tileObject.transform, false);
                        labelTransform.transform.localPosition = labelPrefab.transform.localPosition;
                        // Face 0 tiles carry an extra 90° roll about z in their rotation, so their
                        // labels get -90° about z.
                        labelTransform.transform.localRotation = i == 0
                                                               ? Quaternion.Euler(0f, 0f, -90f)
                                                               : Quaternion.identity;
                        labelTransform.transform.localScale    = Vector3.one;

                        _labelTransforms.Add(labelTransform);
                    }
                }
            }
        }

        // Runs only after every grid cell is filled, because RefreshCube calls GetTile for every
        // puzzle point.
        RefreshCube();

        _puzzle.CanSelectPathsFromEndingOnly = rotationEnabled && selectFromEndingsOnlyIfRotationEnabled;

        if (_puzzle.Faces == 1)
        {
            transform.localRotation = Quaternion.identity;
        }
        else {
        // RotateAround changes position as well as rotation, so the position is saved and restored
        // and only the orientation is kept.
        var position = transform.position;
        transform.localRotation = Quaternion.Euler(0f, 315f, 0f);

        transform.RotateAround(new Vector3(0.5f, 0.5f, 0.5f), Vector3.left, rotationAngle);

        transform.position = position;
        }

        // Undoes any rotation the tile parent may hold, such as one from the rotation controller.
        baseTileParent.transform.localRotation = Quaternion.identity;

        // Pixel budget per grid cell: for example, 250 dp at 480 dpi gives 250 * 3 = 750 pixels.
        var maxDip = (rotationEnabled ? maxDipPerSizeUnit6Sides : maxDipPerSizeUnit) * (App.current.screenDpi / 160f);
        var allowedWidth = System.Math.Min(Screen.width, maxDip * size);
        var cameraWidth = gameCamera.orthographicSize * 2;

        // cameraWidth is actually the camera's visible world height. Dividing the allowed pixels
        // by the camera's pixel height and multiplying by that height converts pixels to world
        // units. For example, 1000 px / 2000 px * 10 gives 5, and with 5% margins that becomes
        // 4.5.
        var cubeMaxWidth = (cameraWidth * allowedWidth) / (Screen.height * gameCamera.rect.height) * (1f - (cameraMarginPercent.x / 100) * 2);
        var cubeMaxHeight = cameraWidth * (1f - (cameraMarginPercent.y / 100) * 2);
        var scaleWidth = cubeMaxWidth / (size * 1.4f);
        var scaleHeight = cubeMaxHeight / (size * 1.57f);
        // The smaller scale wins, so the cube fits both horizontally and vertically.
        var scale = System.Math.Min(scaleWidth, scaleHeight);
        if (rotationEnabled)
        {
            scale *= scaleMultiplier6Sides;
        }
        // In the editor the cube keeps unit scale, while faceWorldWidth below still uses the
        // computed scale.
        if (Application.isEditor)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }
        faceWorldWidth = scale * puzzle.Size;

        // With rotation on, a selection may be set to start only after a long click.
        inputController.selectAfterLongClickOnly = rotationEnabled && useLongClickIfRotationEnabled;
        rotationController.enabled        = rotationEnabled;
        rotationController.isSlowdown     = false;
        rotationController.gameCube       = this;
        rotationController.gameCamera     = gameCamera;
        // Called after the scale, gameCube and camera are set, so the controller measures the
        // final layout.
        rotationController.UpdateMeasurements();

        var quadFixedDipSize = selectionCircle.GetComponent<QuadFixedDipSize>();
        var dip = !rotationEnabled
                          ? selectionCircleDip
                          : selectionCircleDipIfRotationEnabled;
        quadFixedDipSize.dipWidth  = dip;
        quadFixedDipSize.dipHeight = dip;
        quadFixedDipSize.UpdateSize();

        // Forces a collection right after the previous puzzle's objects have been released.
        GC.Collect();
    }

    #endregion

    #region private methods

    /// <summary>
    /// Clears _lastSelectedTile first so the same-tile check in PerformMove cannot swallow the
    /// first tile. A tile captured by a long click is preferred over the release position.
    /// </summary>
    private void PerformSelect(Vector2 position)
    {
        _lastSelectedTile = null;
        if (_longClickTile != null)
        {
            PerformMove(_longClickTile, true);
            _longClickTile = null;
        }
        else
        {
            PerformMove(position, true);
        }

        UpdateFPS();
    }

    /// <summary>
    /// Drag handler: the circle follows the pointer, then the tile under it, if any, is added as a
    /// non-first move.
    /// </summary>
    private void PerformMove(Vector2 position)
    {
        DisplaySelectionCircle(position);
        PerformMove(position, false);
    }

    private void PerformMove(Vector2 position, bool isFirst)
    {
        var tileTransform = GetTileTransformAtScreenPosition(position);
        if (tileTransform != null)
            PerformMove(tileTransform.GetComponent<CubeTile>(), isFirst);
    }

    /// <summary>
    /// A first move starts a selection via Select. Later moves extend it via MoveTo, which may
    /// pathfind up to MaxPathfindingPathLength, and record every added tile in the history for
    /// autocorrection.
    /// </summary>
    private void PerformMove(CubeTile selectedTile, bool isFirst = false)
    {
        if (_lastSelectedTile == selectedTile)
            return;

        _lastSelectedTile = selectedTile;

        if (isFirst)
        {
            _validTouches = 0;
            // Only a successful selection seeds the history, enlarges the colliders and slows the
            // rotation controller.
            if (_puzzle.Select(selectedTile.puzzleTile))
            {
                AddHistoryEntry(selectedTile.puzzleTile);
                ExtendColliders(true);
                rotationController.isSlowdown = true;
            }
        }
        else
        {
            _puzzle.MaxPathfindingPathLength = !rotationEnabled
                                                   ? maxPathfindingPathLength
                                                   : maxPathfindingPathLengthWithRotation;

            // The length before the move; the difference tells how many tiles MoveTo added or
            // removed.
            var oldLength = _puzzle.SelectedPath == null ? 0 : _puzzle.SelectedPath.Length;
            if (_puzzle.MoveTo(selectedTile.puzzleTile, true))
            {
                _validTouches++;
                Path selectedPath = _puzzle.SelectedPath;
                var newLength = selectedPath.Length;
                var diff = newLength - oldLength;
                // A negative diff means the path was cut back. The history restarts from the new
                // end, so old 6 and new 4 leave only path[3] in it.
                if (diff < 0)
                {
                    _historyEntries.Clear();
                    AddHistoryEntry(selectedPath[newLength - 1]);
                }
                else
                {
                    // Each tile MoveTo added is recorded in order. With old 3 and new 5, path[3]
                    // is recorded with offset 1, then path[4] with offset 0. The loop stops after
                    // a correction because the path has changed.
                    for (int i = 0; i < diff; i++)
                    {
                        AddHistoryEntry(selectedPath[newLength - diff + i]);

                        if (TryAutocorrectLastMove(diff - 1 - i))
                            break;
                    }
                }
            }
            else if (allowEndingDotAutoCorrection)
            {
                // When MoveTo refuses the tile, the path can still finish on the matching dot.
                // This requires that the path ends on a normal tile next to that dot and that the
                // pointer's tile touches the dot.
                var selectedPath = _puzzle.SelectedPath;
                if (selectedPath == null || selectedPath.Length == 0)
                    return;

                var lastTile = selectedPath.LastTile;
                if (lastTile.Type != TileType.Normal)
                    return;

                var possibleDot = lastTile.Neighbors.FirstOrDefault(n =>
                                                                    n.Type == TileType.Dot &&
                                                                    n.DotColor == selectedPath.Color &&
                                                                    n.ColorCount == 0);
                if (possibleDot != null)
                {
                    if (selectedTile.puzzleTile.IsAdjacentTo(possibleDot))
                        PerformMove(GetTile(possibleDot.Point));
                }
            }
        }

        RefreshCube();
    }

    /// <summary>
    /// The ending-dot snap runs first, while the path is still selected. Sound and stats are
    /// handled before Deselect clears the selection.
    /// </summary>
    private void PerformUnselect(Vector2 position)
    {
        TryAutocorrectEndingDot();
        ExtendColliders(false);
        rotationController.isSlowdown = false;
        if (_validTouches > 0)
        {
            var path                 = _puzzle.SelectedPath;
            // A released path that ends on a dot counts as one connection.
            var pathConnectsTwoDots  = path != null && path.Length > 0 && path[path.Length - 1].Type == TileType.Dot;
            if (pathConnectsTwoDots)
                _dotsConnected++;
            _audioSource.pitch = baseSoundPitch + _puzzle.FilledPaths * pitchIncrease + (pathConnectsTwoDots ? 0 : pitchIncreaseIfNotConnected);
             _audioSource.PlayOneShot(selectionSound);
            _validTouches      = 0;
        }

        _historyEntries.Clear();
        selectionCircle.gameObject.SetActive(false);
        _puzzle.Deselect();
        _lastSelectedTile = null;
        RefreshCube();

        if (MovePlayed != null) MovePlayed();

        UpdateFPS();
    }

    /// <summary>
    /// Enlarged colliders are used only in the fixed, non-rotating view; extend = false restores
    /// the normal size.
    /// </summary>
    private void ExtendColliders(bool extend)
    {
        if (!increaseEdgeCollidersSize || rotationEnabled || _allTiles == null)
            return;

        foreach (CubeTile tile in _allTiles)
        {
            if (extend)
                tile.UpdateColliderSize();
            else
                tile.ResetColliderSize();
        }
    }

    /// <summary>
    /// Keeps at most four entries; adding a fifth drops the oldest.
    /// </summary>
    private void AddHistoryEntry(Tile tile)
    {
        _historyEntries.AddLast(new HistoryEntry(Time.time, tile));
        if (_historyEntries.Count > 4)
            _historyEntries.RemoveFirst();
    }

    /// <summary>
    /// Returns true when it rewrote the path. It needs at least three history entries and gives up
    /// if any recorded tile is a bridge. offsetFromEnd is passed to ClearTilesFromEnd and
    /// InsertTileFromEnd so the edit targets the right place when more tiles follow.
    /// </summary>
    private bool TryAutocorrectLastMove(int offsetFromEnd)
    {
        if (_historyEntries.Count < 3)
            return false;

        HistoryEntry[] historyArray =
        {
            _historyEntries.First.Value,
            _historyEntries.First.Next.Value,
            _historyEntries.First.Next.Next.Value,
            _historyEntries.Count < 4 ? null : _historyEntries.First.Next.Next.Next.Value
        };

        foreach (HistoryEntry historyEntry in historyArray)
        {
            if (historyEntry != null && historyEntry.SelectedTile.IsBridge)
                return false;
        }

        // Detour rule: four distinct tiles entered quickly, where the first is adjacent to the
        // fourth. ClearTilesFromEnd is called with count 3 and tile4 is inserted at the same
        // offset.
        if (_historyEntries.Count == 4 && Time.time - historyArray[1].Time < pathAutoCorrectionMaxTime)
        {
            var tile1 = historyArray[0].SelectedTile;
            var tile2 = historyArray[1].SelectedTile;
            var tile3 = historyArray[2].SelectedTile;
            var tile4 = historyArray[3].SelectedTile;
            if (tile1 != tile2 && tile1 != tile3 && tile1 != tile4 && tile2 != tile3 && tile2 != tile4 && tile3 != tile4
                && tile1.IsAdjacentTo(tile4))
            {
                _puzzle.SelectedPath.ClearTilesFromEnd(offsetFromEnd, 3);
                _puzzle.SelectedPath.InsertTileFromEnd(offsetFromEnd, tile4);
                _historyEntries.Clear();
                return true;
            }
        }
        // Selects the three newest entries: starting at index 1 when there are four, and at 0 when
        // there are three.
        int index = historyArray[3] == null ? 0 : 1;

        // Corner rule: the three newest entries lie on three different faces within the time
        // window. ClearTilesFromEnd is called with count 2 and the newest tile is reinserted. The
        // history is cleared so the same entries cannot trigger a second time.
        if (_historyEntries.Count >= 3 && Time.time - historyArray[index].Time < pathAutoCorrectionMaxTime)
        {
            var face1 = historyArray[index    ].SelectedTile.Point.Face;
            var face2 = historyArray[index + 1].SelectedTile.Point.Face;
            var face3 = historyArray[index + 2].SelectedTile.Point.Face;
            if (face1 != face2 && face1 != face3 && face2 != face3)
            {
                _puzzle.SelectedPath.ClearTilesFromEnd(offsetFromEnd, 2);
                _puzzle.SelectedPath.InsertTileFromEnd(offsetFromEnd, historyArray[index + 2].SelectedTile);
                _historyEntries.Clear();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Snaps to an adjacent matching dot with ColorCount 0, but only if the pointer is released
    /// soon after the last move and the path still ends on that move's tile.
    /// </summary>
    private void TryAutocorrectEndingDot()
    {
        if (!allowEndingDotAutoCorrection || _historyEntries.Count == 0)
            return;

        var lastHistory = _historyEntries.Last.Value;
        if (Time.time - lastHistory.Time >= endingDotAutoCorrectionMaxTime)
            return;

        var lastTile = lastHistory.SelectedTile;
        var selectedPath = _puzzle.SelectedPath;
        if (selectedPath == null || selectedPath.LastTile != lastTile)
            return;

        var possibleDot = lastTile.Neighbors.FirstOrDefault(n =>
                                                            n.Type == TileType.Dot &&
                                                            n.DotColor == selectedPath.Color &&
                                                            n.ColorCount == 0);
        if (possibleDot != null)
            PerformMove(GetTile(possibleDot.Point));
    }

    /// <summary>
    /// Hides the circle when it is disabled for this mode. It leaves the circle unchanged when
    /// neither a long click nor a selection supplies a color.
    /// </summary>
    private void DisplaySelectionCircle(Vector2 screenPosition, float progress = 1f)
    {
        if (!useSelectionCircle || _puzzle == null || (rotationEnabled && !useSelectionCircleIfRotationEnabled))
        {
            selectionCircle.gameObject.SetActive(false);
            return;
        }

        var color = _longClickColor > 0 ? _longClickColor : _puzzle.SelectedColor;
        if (color <= 0)
            return;

        var displayColor = pathColors[color - 1];
        var displayPosition = gameCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0));

        selectionCircle.gameObject.SetActive(true);
        // The circle is kept at a fixed z of -9 with no rotation, independent of the cube's
        // orientation.
        selectionCircle.transform.position = new Vector3(displayPosition.x, displayPosition.y, -9);
        selectionCircle.transform.rotation = Quaternion.identity;
        selectionCircle.SetFillAmountAndUpdate(progress, displayColor);
    }

    /// <summary>
    /// An immutable pair of a tile and the Time.time at which it entered the path.
    /// </summary>
    private sealed class HistoryEntry
    {
        public readonly float Time;
        public readonly Tile SelectedTile;

        public HistoryEntry(float time, Tile selectedTile)
        {
            Time         = time;
            SelectedTile = selectedTile;
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Works in three passes: base state for every tile, then pipes for every path, then a display
    /// update for every CubeTile.
    /// </summary>
    public void RefreshCube()
    {
        foreach (var tile in _puzzle.AllTiles)
        {
            var pipeType = tile.Type == TileType.Block
                               ? CubePipeMesh.Type.Block
                               : tile.Type == TileType.Dot ? CubePipeMesh.Type.Dot : CubePipeMesh.Type.Empty;
            var tileColor = tile.Type == TileType.Dot
                                ? pathColors[tile.DotColor - 1]
                                : tile.Type == TileType.Block ? Color.white : emptyColor;

            GetTile(tile.Point).SetBaseState(pipeType, tileColor);
        }

        var selectedPath = _puzzle.SelectedPath;
        foreach (var path in _puzzle.Paths)
        {
            var pathLength = path.Length;
            for (var i = 0; i < pathLength; i++)
            {
                var tile = path[i];
                // Where the selected path crosses a non-bridge tile of another color, that path
                // stops being drawn from there on, so the selection visually cuts it.
                if (selectedPath != null && !tile.IsBridge && selectedPath.Color != path.Color && selectedPath.Contains(tile))
                    break;

                // The first and last tiles of a path have Direction.None on their open side.
                var fromDir = i <= 0 ? Direction.None : tile.GetDirectionTo(path[i - 1]);
                var toDir = i >= pathLength - 1 ? Direction.None : tile.GetDirectionTo(path[i + 1]);

                var type = GetTileType(tile, fromDir, toDir);
                var pathColor = pathColors[path.Color - 1];

                if (showPaths || tile.Type == TileType.Dot)
                {
                    // Marks a pipe whose next tile lies on a different face.
                    var isTransition = showPaths && i < pathLength - 1 && path[i + 1].Point.Face != tile.Point.Face;
                    GetTile(tile.Point).AddPipe(type, pathColor, fromDir, toDir, isTransition);
                }
            }
        }

        foreach (var cubeTile in _allTiles)
        {
            cubeTile.UpdateDisplay();
        }
    }

    /// <summary>
    /// Block and unconnected dot are checked first. A dot with any connection becomes ConnectedDot,
    /// a normal tile with one open side becomes LineEnd, and opposite directions give a straight
    /// Line; anything else is a Corner.
    /// </summary>
    private CubePipeMesh.Type GetTileType(Tile tile, Direction fromDir, Direction toDir)
    {
        if (tile.Type == TileType.Block)
            return CubePipeMesh.Type.Block;

        if (!showPaths)
            return tile.Type == TileType.Dot
                       ? CubePipeMesh.Type.Dot
                       : CubePipeMesh.Type.Empty;

        if (tile.Type == TileType.Dot)
            return fromDir == Direction.None && toDir == Direction.None ? CubePipeMesh.Type.Dot : CubePipeMesh.Type.ConnectedDot;

        if (fromDir == Direction.None || toDir == Direction.None)
            return CubePipeMesh.Type.LineEnd;

        return fromDir.IsOpposite(toDir) ? CubePipeMesh.Type.Line : CubePipeMesh.Type.Corner;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Only the nearest hit is checked. If that hit is not a direct child of baseTileParent, null
    /// is returned even when a tile lies behind it.
    /// </summary>
    private Transform GetTileTransformAtScreenPosition(Vector3 position)
    {
        var touchRay = gameCamera.ScreenPointToRay(position);
        {
	        RaycastHit hit;
	        if (Physics.Raycast(touchRay, out hit))
	        {
              if (hit.transform.parent == baseTileParent.transform)
                  return hit.transform;
	        }
        }
        return null;
    }

    private CubeTile GetTile(int face, int x, int y)
    {
        return _tileGrid[face][x][y];
    }

    /// <summary>
    /// The CubePoint must be inside the grid built by ShowPuzzle.
    /// </summary>
    private CubeTile GetTile(CubePoint pt)
    {
        return _tileGrid[pt.Face][pt.X][pt.Y];
    }

    #endregion
}
