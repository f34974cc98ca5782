/*
 * Draws one tile of a cube puzzle: it binds a Tile from the puzzle model, widens its collider on
 * open edges, takes pipe meshes from the pools in GameCubeConfig to draw what passes through it,
 * and tints its own mesh from those pipes. Calls must come in this order: Initialize on every
 * tile, then UpdateColliderSize, then SetBaseState. After that, AddPipe and ClearContent change
 * the pipes and UpdateDisplay recomputes the tint. Bridge tiles always keep two pipe slots,
 * horizontal at index 0 and vertical at index 1, and _bridgesUsed flags which of them carry a
 * player colour.
 */
using System.Collections.Generic;
using GarleVia.Libraries.Flow3D;
using PelnoNor.Utils;
using UnityEngine;


public class CubeTile : MonoBehaviour {

    private const int BridgeIndex_LeftRight = 0;
    private const int BridgeIndex_TopBottom = 1;

    public Tile puzzleTile { get; private set; }
    public CubePoint point { get; private set; }

    private BoxCollider _boxCollider;
    /// <summary>
    /// Captured in Awake so ResetColliderSize can undo any expansion.
    /// </summary>
    private Vector3 _baseColliderSize;
    private Vector3 _baseColliderCenter;

    private List<CubePipeMesh> _pipeMeshes;
    private Mesh _mesh;
    private Material _mat;
    /// <summary>
    /// True only while the single pipe set by SetBaseState on a non-bridge tile is shown; AddPipe
    /// clears that pipe before adding the player's pipe.
    /// </summary>
    private bool _hasBaseState;
    private Color _currentVertexColor;
    /// <summary>
    /// Allocated only for bridge tiles in SetBaseState and set back to null by ClearContent; its
    /// entries line up with _pipeMeshes indices.
    /// </summary>
    private bool[] _bridgesUsed;

    private void Awake()
    {
        _boxCollider = GetComponent<BoxCollider>();
        _baseColliderSize = _boxCollider.size;
        _baseColliderCenter = _boxCollider.center;
        _pipeMeshes = new List<CubePipeMesh>(1);
        _mesh = GetComponent<MeshFilter>().mesh;
        _mat = GetComponent<MeshRenderer>().material;
    }

    public void ResetColliderSize()
    {
        _boxCollider.center = _baseColliderCenter;
        _boxCollider.size = _baseColliderSize;
    }

    // Cette méthode doit être appelée une fois, et seulement une fois, 
    // sur toutes les tiles, après le démarrage du CubePuzzle, mais avant
    // que les PipeMesh soient initialisées.
    public void Initialize(Tile tile)
    {
        puzzleTile = tile;
        point = tile.Point;
    }

    // NOTE this must be called once after Initialize() has been called
    // on all tiles in a puzzle (and before SetBaseState())
    public void UpdateColliderSize()
    {

        // Only one side per axis is widened, so a tile with neither a left nor a right neighbour
        // grows on the left only. Growing the size by f while shifting the centre by half of f
        // moves one face outward and keeps the opposite face fixed: with a factor of 0.4, a
        // left-edge tile gets centre.x -= 0.2 and size.x += 0.4. The changes add to the current
        // values, so a second call widens the collider again.
        if (puzzleTile.GetNeighbor(Direction.Left) == null)
        {
            IncreaseColliderSize(new Vector3(-0.5f, 0, 0), new Vector3(1f, 0, 0));
        }
        else if (puzzleTile.GetNeighbor(Direction.Right) == null)
        {
            IncreaseColliderSize(new Vector3(0.5f, 0, 0), new Vector3(1f, 0, 0));
        }

        if (puzzleTile.GetNeighbor(Direction.Top) == null)
        {
            IncreaseColliderSize(new Vector3(0, 0.5f, 0), new Vector3(0, 1f, 0));
        }
        else if (puzzleTile.GetNeighbor(Direction.Bottom) == null)
        {
            IncreaseColliderSize(new Vector3(0, -0.5f, 0), new Vector3(0, 1f, 0));
        }
    }

    private void IncreaseColliderSize(Vector3 center, Vector3 size)
    {
        _boxCollider.center += center * GameCubeConfig.instance.colliderExpansionFactor;
        _boxCollider.size += size * GameCubeConfig.instance.colliderExpansionFactor;
    }

    public void SetBaseState(CubePipeMesh.Type type, Color color)
    {
        ClearContent();

        // Bridges start with two neutral lines in bridgeColor, both flagged unused so they add
        // nothing to the tint; type and color are ignored here and _hasBaseState stays false.
        if (puzzleTile.IsBridge)
        {
            _bridgesUsed = new bool[] { false, false };
            _pipeMeshes.Add(CreatePipe(CubePipeMesh.Type.BridgeLine, GameCubeConfig.instance.bridgeColor,
                Direction.Left, Direction.Right, false));
            _pipeMeshes.Add(CreatePipe(CubePipeMesh.Type.BridgeLine, GameCubeConfig.instance.bridgeColor,
                Direction.Top, Direction.Bottom, false));
        }
        else if (type != CubePipeMesh.Type.Empty)
        {
            AddPipe(type, color, Direction.Unknown, Direction.Unknown, false);
            _hasBaseState = true;
        }
    }

    public void AddPipe(CubePipeMesh.Type type, Color color, Direction fromDir, Direction toDir, bool useFillerPipe)
    {
        if (puzzleTile.IsBridge)
        {
            // Any Left or Right end selects slot 0, otherwise slot 1, so Top to Bottom goes to
            // slot 1. SetBaseState must have built both slots first, and the type argument is
            // ignored for bridges.
            var index = fromDir == Direction.Left || fromDir == Direction.Right ||
                toDir == Direction.Left || toDir == Direction.Right
                ? BridgeIndex_LeftRight : BridgeIndex_TopBottom;
            RemovePipe(_pipeMeshes[index]);
            _pipeMeshes[index] = CreatePipe(CubePipeMesh.Type.BridgeLine, color, fromDir, toDir, useFillerPipe);
            _bridgesUsed[index] = true;
        }
        else
        {
            // The base pipe is replaced, not kept alongside the new one.
            if (_hasBaseState)
            {
                ClearContent();
            }
            _pipeMeshes.Add(CreatePipe(type, color, fromDir, toDir, useFillerPipe));
        }
    }

    private CubePipeMesh CreatePipe(
        CubePipeMesh.Type type, Color color, Direction fromDir, Direction toDir,
        bool useFillerPipe)
    {
        var pool = GameCubeConfig.instance.GetCubePipeMeshPool(type);
        var pipe = pool.nextPooledObject.GetComponent<CubePipeMesh>();
        pipe.transform.parent = transform;
        pipe.transform.localPosition = Vector3.zero;
        // Reset transform based on prefab, since they are in a pool at the root and we
        // want them to be children of the cube tile
        pipe.transform.localRotation = pool.prefab.transform.localRotation;
        pipe.transform.localScale = pool.prefab.transform.localScale;
        pipe.Initialize(type, color, fromDir, toDir, useFillerPipe);
        pipe.gameObject.SetActive(true);
        return pipe;
    }

    public void ClearContent()
    {
        if (_pipeMeshes.Count == 0)
        {
            return;
        }
        foreach (var pipeMesh in _pipeMeshes)
        {
            RemovePipe(pipeMesh);
        }
        _pipeMeshes.Clear();
        _hasBaseState = false;
        _bridgesUsed = null;
    }

    private void RemovePipe(CubePipeMesh pipeMesh)
    {
        // The pool is looked up by the pipe's own type, so each pipe returns to the pool it came
        // from.
        GameCubeConfig.instance.GetCubePipeMeshPool(pipeMesh.type).DisableObject(pipeMesh.gameObject, true);
        pipeMesh.Cleanup();
    }

    public void UpdateDisplay()
    {
        var colors = pipesBlendedColor;
        SetVertexColors(colors == null ? GameCubeConfig.instance.baseTileColor : colors.Value * GameCubeConfig.instance.colorTileMultiplier);
    }

    private void SetVertexColors(Color color)
    {
        // Skips the mesh and material writes when the colour is unchanged; _currentVertexColor
        // starts as the default Color, so a first call with fully transparent black does nothing.
        if (_currentVertexColor != color)
        {
            _mesh.colors = new [] { color, color, color, color };
            _currentVertexColor = color;

            // For Block tiles that do not have _pipeMeshes, the _mat color the same as Normal tiles
            // so check if color is set for:
            // - block tile
            // - normal tile when pipe it set
            // - normal tile when no pipe is set
            _mat.SetColor("_Color", color);
        }
    }

    private Color? pipesBlendedColor
    {
        get
        {
            // A Block in the first slot keeps the base tile colour.
            if (_pipeMeshes.Count == 0 || _pipeMeshes[0].type == CubePipeMesh.Type.Block)
            {
                return null;
            }
            Color? result = null;
            for (var i = 0; i < _pipeMeshes.Count; i++)
            {
                // For bridges only slots that carry a player colour count, and with none used the
                // result stays null. Each further colour is mixed half and half with the running
                // result, so pipes A, B and C give A and B a quarter each and C a half.
                if (_bridgesUsed == null || _bridgesUsed[i])
                {
                    result = result == null ? _pipeMeshes[i].color : ColorUtils.GetColorBlend(result.Value, _pipeMeshes[i].color, 0.5f);
                }
            }
            return result;
        }
    }
}
