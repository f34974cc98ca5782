/*
 * Rotates the object it is attached to in world space from drags of mouse button 0, which Unity
 * also drives from touches. Each frame the pixel delta is scaled either by screen DPI or by the
 * cube face's share of the screen width. It is then optionally slowed, reversed, and boosted by a
 * multiplier that grows with the recent average delta. The cube-width mode drops all input until
 * UpdateMeasurements has stored a nonzero ratio.
 */
using System.Collections.Generic;
using PelnoNor.Utils;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;

using GarleViaQuery = PelnoNor.PlainQuery.Query;

/// <summary>
/// MonoBehaviour that should be attached to a cube model.
/// Takes mouse/keyboard/touch input and transforms itself (as cube) accordingly.
/// </summary>
public class CubeRotationController : MonoBehaviour
{
    /// <summary>
    /// The boost multiplier rises linearly from 1 at startAtDPIDelta to maxSpeedMultiplier at
    /// stopAtDPIDelta. It is driven by the average of the last averageOnFrameCount delta
    /// magnitudes.
    /// </summary>
    [System.Serializable]
    public sealed class InputSpeedIncrease
    {
        public bool enabled;
        public bool onlyIfSlowdown;

        public float startAtDPIDelta;
        public float stopAtDPIDelta;

        public int averageOnFrameCount;
        public float maxSpeedMultiplier = 1.0f;

        [ReadOnly] public float currentAverageDelta;
        [ReadOnly] public float currentMultiplier;
    }
    
    public enum InputMode
    {
        RelativeToScreenDpi,
        RelativeToCubeWorldWidth,
    }

    [Header("Configuration")]
    public InputMode inputMode;
    public float thetaSpeed = 100.0f;
    public float phiSpeed = 100.0f;
    public float slowdownFactor = 0.5f;

    public InputSpeedIncrease inputSpeedIncrease;

    public bool isSlowdown;
    public bool reverseRotationWhenNotSlowdown;
    public bool noClickOverUI;

    [Header("Scene Objects")]
    public GameCube gameCube;
    public Camera gameCamera;

    private int _screenWidth = 0;
    private float _cubeFaceWidthToScreenWidthRatio = 0.0f;

    private bool _hasLastInputPosition;
    private Vector2 _lastInputPosition;

    private bool _ignoreEventsUntilNextClick;

    private readonly LinkedList<float> _inputDeltaHistory = new LinkedList<float>();

    public void UpdateMeasurements()
    {
        if (gameCube == null || gameCamera == null) return;
        _screenWidth = UnityEngine.Screen.width;
        // Dividing the face width by the camera's world width gives the fraction of the screen
        // width that one face spans.
        _cubeFaceWidthToScreenWidthRatio = gameCube.faceWorldWidth / ScreenUtils.GetOrthographicCameraWorldSize(gameCamera).x;
    }

    void Update()
    {
        bool buttonPressed = false;
        bool buttonHeld = false;
        bool buttonReleased = false;
        Vector2 currentPosition = Input.mousePosition;

        // At most one of pressed, released or held is set per frame, and a press frame is never
        // counted as held.
        if (Input.GetMouseButtonDown(0))
        {
            buttonPressed = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            buttonReleased = true;
        }
        else if (Input.GetMouseButton(0))
        {
            buttonHeld = true;
        }

        if (buttonPressed)
        {
            // This is decided once per press: a press that starts over UI blocks rotation until
            // the next press.
            _ignoreEventsUntilNextClick = noClickOverUI && ScreenUtils.IsPointerOverUIObject();
        }

        // A release clears the stored position so the next drag starts fresh.
        bool invalid = _ignoreEventsUntilNextClick || buttonReleased;

        if (invalid)
        {
            _hasLastInputPosition = false;
            return;
        }

        // The first frame of a drag only records the start point and clears the history, so no
        // rotation comes from the jump since the previous drag.
        if (buttonPressed || !_hasLastInputPosition)
        {
            _lastInputPosition = currentPosition;
            _hasLastInputPosition = true;

            _inputDeltaHistory.Clear();
            return;
        }

        // Without a held button, for example while the mouse only hovers, nothing rotates.
        if (!buttonHeld)
            return;

        Vector2 delta = currentPosition - _lastInputPosition;
        _lastInputPosition = currentPosition;

        if (inputMode == InputMode.RelativeToScreenDpi)
        {
            // 160 dp == 1"
            // -> Assume 100% touch accuracy when moving finger horizontally/vertically
            // 360' = 2*PI*r =~ 6 * screenWidth (r = 3*2.54/2/ (Pi/3))
            // -> Moving a cube in one direction by the distance of the cube plus its blank border
            //    equals a 60' rotation in this (not 90', because a cube's edges are round, not sharp)
            // slow ~ 0.5 * speed
            // -> 1 inch (=160dpi) corresponds to 60 = 360*1/6 degree rotation
            // -> rotation angle [°] ~= (120 * (input_delta [inch]) / Screen.dpi)
            float dpiCoefficient = 160 / App.current.screenDpi;

            // Example: at 320 dpi the coefficient is 0.5, so a 100 px drag with thetaSpeed 100
            // gives 100 * 100 * 0.5 * 0.02 = 100 degrees.
            delta.x = delta.x * thetaSpeed * dpiCoefficient * 0.02f;
            delta.y = delta.y * phiSpeed * dpiCoefficient * 0.02f;
        }
        else if (inputMode == InputMode.RelativeToCubeWorldWidth)
        {
            // A ratio this small means the measurements have not been taken, and dividing by it
            // would blow up the rotation.
            if (_cubeFaceWidthToScreenWidthRatio <= 1e-05f)
                return;
            // Example: on a 1000 px screen where a face spans 0.25 of the width, a 250 px drag
            // with thetaSpeed 100 gives 250 / 1000 / 0.25 * 100 = 100 degrees. Dragging one face
            // width therefore turns thetaSpeed degrees.
            delta.x = delta.x / _screenWidth / _cubeFaceWidthToScreenWidthRatio * thetaSpeed;
            delta.y = delta.y / _screenWidth / _cubeFaceWidthToScreenWidthRatio * phiSpeed;
        }

        if (isSlowdown)
        {
            delta.x *= slowdownFactor;
            delta.y *= slowdownFactor;
        }

        // Reversal applies only outside slowdown and comes after all scaling.
        if (reverseRotationWhenNotSlowdown && !isSlowdown)
            delta = -delta;

        if (inputSpeedIncrease.enabled)
        {
            if (!inputSpeedIncrease.onlyIfSlowdown || isSlowdown)
            {
                // The history stores magnitudes after scaling, slowdown and reversal, so the start
                // and stop thresholds are in those units.
                AddInputDelta(delta);

                float multiplier = currentInputSpeedMultiplier;
                delta = new Vector2(delta.x * multiplier, delta.y * multiplier);
            }
        }

        // Horizontal drags turn around world Y and vertical drags around world X, whatever the
        // cube's current orientation.
        transform.Rotate(-delta.y, delta.x, 0.0f, Space.World);
    }

    private void AddInputDelta(Vector2 delta)
    {
        // At least one entry is kept even when averageOnFrameCount is zero or negative.
        int count = Mathf.Max(1, inputSpeedIncrease.averageOnFrameCount);

        _inputDeltaHistory.AddLast(delta.magnitude);
        while (_inputDeltaHistory.Count > count)
        {
            _inputDeltaHistory.RemoveFirst();
        }
    }

    private float currentInputSpeedMultiplier
    {
        get
        {
            float start = inputSpeedIncrease.startAtDPIDelta;
            float stop = inputSpeedIncrease.stopAtDPIDelta;

            // Negative or equal thresholds disable the boost, and equal ones would also divide by
            // zero below.
            if (start < 0 || stop < 0 || start == stop)
                return 1.0f;

            // The history is never empty here, because Update calls AddInputDelta just before
            // reading this.
            float delta = _inputDeltaHistory.Average();

            if (delta < start)
                delta = start;
            if (delta > stop)
                delta = stop;

            // Example: with start 2, stop 10, max 3 and an average of 6, the result is 1 + 4 / 8 *
            // 2 = 2. When start is below stop, clamping keeps the result between 1 and
            // maxSpeedMultiplier.
            return 1.0f + (delta - start) / (stop - start) * (inputSpeedIncrease.maxSpeedMultiplier - 1.0f);

        }
    }
}
