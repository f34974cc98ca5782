/*
 * Drives a set of AnimatedPipe children that grow together in one shared grid, in rounds.
 * StartAnimating schedules AddNextPipes on a repeating timer, and Stop cancels that timer. Each
 * round gives every pipe a distinct random start cell and then grows all the pipes on each tick. A
 * round ends when no pipe can grow or when maxObjectCount segments have been placed, and the next
 * tick starts a new round.
 */
using System.Collections.Generic;
using GarleVia.Libraries.Flow3D;
using GarleVia.Libraries.Utils;
using PelnoNor.Utils;
using UnityEngine;

public class AnimatedPipes : MonoBehaviour
{
    [Header("Object Pools")]
    public IndexedObjectPool pipesPool;

    public IndexedObjectPool cornersPool;

    [Header("Objects")]
    public Transform animatedPipePrefab;

    private List<AnimatedPipe> _pipes;
    private byte[, ,] _pipeMap;
    private bool _isRunning;
    private byte _validMapValue = 0;
    private bool _started;
    private int _objectCount = 0;

    [Header("Configuration")]
    public float updateInterval = 0.3f;
    public int pipesCount = 3;
    public int gridWidth = 10;
    public int gridHeight = 10;
    public int gridDepth = 16;
    public int maxObjectCount = 150;

    void Start()
    {
        _pipeMap = new byte[gridWidth, gridHeight, gridDepth];
        _pipes = new List<AnimatedPipe>();
        for (int i = 0; i < pipesCount; i++)
        {
            var tr = Instantiate(animatedPipePrefab);
            var animatedPipe = tr.GetComponent<AnimatedPipe>();
            tr.parent = transform;
            tr.localScale = Vector3.one;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            _pipes.Add(animatedPipe);
        }
        // Shifts the object by half the grid width and half the grid height, scaled, so the grid
        // is centred in x and y; z is kept.
        transform.position = new Vector3(-gridWidth / 2f * transform.localScale.x, 
            -gridHeight / 2f * transform.localScale.y, transform.position.z);
    }

    public void Stop()
    {
        // The _started guard keeps repeated calls from stacking timers or cancelling twice.
        if (_started)
        {
            CancelInvoke("AddNextPipes");
            _started = false;
        }
    }

    public void StartAnimating()
    {
        if (!_started)
        {
            InvokeRepeating("AddNextPipes", 0, updateInterval);
            _started = true;
        }
    }

    private void AddNextPipes()
    {
        if (!_isRunning)
        {
            _objectCount = 0;

            // Bumping the marker frees every cell from earlier rounds without clearing the array.
            // After 255 rounds the byte wraps to 0, which is the value of an empty array, so the
            // grid is cleared and counting restarts at 1.
            if (++_validMapValue == 0)
            {
                System.Array.Clear(_pipeMap, 0, _pipeMap.Length);
                _validMapValue = 1;
            }
            pipesPool.SetIndex(0, true);
            cornersPool.SetIndex(0, true);
            var startPoints = new List<Vector3_Int32>();
            foreach (var pipe in _pipes)
            {
                Vector3_Int32 start;
                do
                {
                    start = new Vector3_Int32(Random.Range(0, gridWidth), Random.Range(0, gridHeight),
                        Random.Range(0, gridDepth));
                } while (startPoints.Contains(start));

                startPoints.Add(start);
                pipe.Initialize(_pipeMap, _validMapValue, start, pipesPool, cornersPool);
            }

            _isRunning = true;
        }

        var count = 0;
        foreach (var pipe in _pipes)
        {
            if (pipe.AddNextPipe())
            {
                _objectCount++;
                count++;
                // The cap is checked after every placed segment, so later pipes skip this tick
                // once it is hit.
                if (_objectCount >= maxObjectCount)
                {
                    break;
                }
            }
        }

        if (count == 0 || _objectCount >= maxObjectCount)
        {
            _isRunning = false;
        }
    }
}
