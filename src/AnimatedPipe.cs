/*
 * Grows one randomly wandering pipe, one cell per call, through a 3D byte grid that it shares with
 * the other pipes. Initialize must run before AddNextPipe: it binds the grid, the value that marks
 * a cell as taken, the start cell and the two object pools, and gives the pipe a random colour.
 * Each successful AddNextPipe claims a neighbouring cell. It then places a straight or corner
 * segment from a pool at the cell entered on the previous step, because only now is the exit
 * direction known. GetRotation and GetCornerRotation turn those direction pairs into orientations.
 */
using System;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using GarleVia.Libraries.Utils;
using PelnoNor.Utils;
using UnityEngine;

public class AnimatedPipe : MonoBehaviour
{
    public Material pipeMaterial;

    private byte[, ,] _pipeMap;
    private byte _validMapValue;
    private Vector3_Int32 _currentPosition, _lastPosition;
    private Direction _currentDirection, _lastDirection;
    private Direction[] _directions;
    private Material _material;
    private ObjectPool _pipesPool;
    private ObjectPool _cornersPool;
    public float turnProbability = 0.3f;
    public float minAlpha = 0.1f, maxAlpha = 0.2f;

    void Awake()
    {
        // Each pipe gets its own copy so that the colour set in Initialize does not change the
        // shared pipeMaterial asset.
        _material = new Material(pipeMaterial);
    }

    public void Initialize(byte[, ,] pipeMap, byte validMapValue, Vector3_Int32 startingPoint, ObjectPool pipesPool,
        ObjectPool cornersPool)
    {
        _pipesPool = pipesPool;
        _cornersPool = cornersPool;
        _validMapValue = validMapValue;
        _pipeMap = pipeMap;
        // Hue is random, saturation is in 0.4..1, and the third component is drawn from
        // minAlpha..maxAlpha.
        _material.color = new HSBColor(UnityEngine.Random.value, UnityEngine.Random.Range(0.4f, 1f),
            UnityEngine.Random.Range(minAlpha, maxAlpha)).ToColor();
        _currentPosition = startingPoint;
        _currentDirection = Direction.GetRandomDirection();
        _directions = Direction.Directions.ToArray();
        // With no previous direction, the first successful step places no segment.
        _lastDirection = null;
    }

    public bool AddNextPipe()
    {
        _directions.Shuffle();
        // With turnProbability 0.3, about 70% of calls move the current direction to the front, so
        // the pipe goes straight when it can; otherwise the shuffled order decides.
        if (UnityEngine.Random.Range(0f, 1f) >= turnProbability)
        {
            _directions.Switch(0, Array.IndexOf(_directions, _currentDirection));
        }

        foreach (var dir in _directions)
        {
            Vector3_Int32 pos = _currentPosition + dir.Increment;
            // A cell counts as free unless it holds this round's marker, so cells marked with
            // older values are free again.
            if (IsInBounds(pos) && _pipeMap[pos.x, pos.y, pos.z] != _validMapValue)
            {
                if (_lastDirection != null)
                {
                    var isTurn = _lastDirection.Increment != dir.Increment;
                    var pool = isTurn ? _cornersPool : _pipesPool;
                    var tr = pool.nextPooledObject.transform;
                    tr.parent = transform;
                    tr.localScale = pool.prefab.transform.localScale;
                    // The segment goes on the cell that was entered last step; its shape comes
                    // from the entry direction (_lastDirection) and the exit direction (dir).
                    tr.localPosition = _lastPosition;
                    tr.localRotation = isTurn ? GetCornerRotation(_lastDirection, dir) : GetRotation(_lastDirection);
                    tr.GetComponent<MeshRenderer>().sharedMaterial = _material;
                    tr.gameObject.SetActive(true);
                }

                _currentDirection = dir;
                _currentPosition = pos;
                _lastPosition = pos;
                _lastDirection = dir;
                _pipeMap[pos.x, pos.y, pos.z] = _validMapValue;
                return true;
            }
        }

        // All six neighbours are out of bounds or taken, so the pipe is stuck.
        return false;
    }

    private bool IsInBounds(Vector3_Int32 pos)
    {
        return pos.x >= 0 && pos.y >= 0 && pos.z >= 0 && pos.x < _pipeMap.GetLength(0) && pos.y < _pipeMap.GetLength(1) &&
               pos.z < _pipeMap.GetLength(2);
    }

    private Vector3 GetPosition(Vector3_Int32 pos, Direction direction)
    {
        return new Vector3(pos.x * 2,pos.y * 2, pos.z * 2);
    }

    private static Quaternion GetRotation(Direction direction)
    {
        var inc = direction.Increment;
        // The sign is ignored, so opposite directions along the same axis share a rotation.
        if (inc.x != 0) return Quaternion.Euler(0, 0, 90);
        if (inc.z != 0) return Quaternion.Euler(90, 0, 0);
        return Quaternion.identity;
    }

    private Quaternion GetCornerRotation(Direction fromDir, Direction toDir)
    {
        var inc = fromDir.Increment;
        var incP = toDir.Increment;
        if (inc.x < 0)
        {
            // Example: entering with (-1,0,0) and leaving with (0,0,1) gives Euler(0, 90, 270).
            return incP.y == 0 ? Quaternion.Euler(0, 90, incP.z > 0 ? 270 : 90) : 
                Quaternion.Euler(0, 90, incP.y > 0 ? 180 : 0);
        }

        if (inc.x > 0)
        {
            return incP.y == 0 ? Quaternion.Euler(0, 270, incP.z > 0 ? 90 : 270) : 
                Quaternion.Euler(0, 270, incP.y > 0 ? 180 : 0);
        }

        if (inc.y < 0)
        {
            return incP.x == 0 ? Quaternion.Euler(0, incP.z > 0 ? 0 : 180, 180) : 
                Quaternion.Euler(0, incP.x > 0 ? 90 : 270, 180);
        }

        if (inc.y > 0)
        {
            return incP.x == 0 ? Quaternion.Euler(0, incP.z > 0 ? 0 : 180, 0) : 
                Quaternion.Euler(0, incP.x > 0 ? 90 : 270, 0);
        }

        if (inc.z < 0)
        {
            return incP.x == 0 ? Quaternion.Euler(0, 0, incP.y > 0 ? 180 : 0) : 
                Quaternion.Euler(0, 0, incP.x > 0 ? 90 : 270);
        }

        if (inc.z > 0)
        {
            return incP.x == 0 ? Quaternion.Euler(0, 180, incP.y > 0 ? 180 : 0) : 
                Quaternion.Euler(0, 180, incP.x > 0 ? 270 : 90);
        }

        // Reached only for a zero increment, which none of the six directions has.
        return Quaternion.identity;
    }

    /// <summary>
    /// The constructor is private, so the six Directions entries are the only instances, and
    /// Array.IndexOf finds them by reference.
    /// </summary>
    private sealed class Direction
    {
        public static readonly Direction[] Directions = new[]
        {
            new Direction(-1, 0, 0),
            new Direction(1, 0, 0),
            new Direction(0, -1, 0),
            new Direction(0, 1, 0),
            new Direction(0, 0, -1),
            new Direction(0, 0, 1)
        };

        public readonly Vector3_Int32 Increment;

        private Direction(int x, int y, int z)
        {
            Increment = new Vector3_Int32(x, y, z);
        }

        public static Direction GetRandomDirection()
        {
            // Random.Range with ints excludes the upper bound, so the index is 0..5.
            return Directions[UnityEngine.Random.Range(0, 6)];
        }
    }
}
