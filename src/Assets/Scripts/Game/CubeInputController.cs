/*
 * Turns left-button mouse or touch input into select, move and unselect events for the cube. There
 * are two modes. In one, a press selects at once. In the other, the pointer has to stay within a
 * small radius for longClickDelay seconds first, and LongClick events report start, progress and
 * cancellation. Update sends each frame's button state to the three handlers, and _isClicking and
 * _noClickUntilNextMouseDown carry state between them.
 */
using System;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Game
{
    public class CubeInputController : MonoBehaviour
    {
        #region Inspector Properties

        public bool selectAfterLongClickOnly;
        public bool noClickOverUI;

        public int longClickDipArea = 12;
        public float longClickDelay = 1f;

        #endregion

        private Vector3 _initialPosition;
        private float _lastClickTime;
        private bool _isClicking;
        private bool _noClickUntilNextMouseDown;

        public bool hasActiveInput { get; private set; }

        /// <summary>
        /// Converts dips to pixels at 160 dpi per dip. For example, 12 dips at 320 dpi is 24
        /// pixels.
        /// </summary>
        private float longClickPixelArea { get { return longClickDipArea * App.current.screenDpi / 160f; } }

        public event Action<Vector2> LongClickStarted;
        public event Action<Vector2, float> LongClickPending;
        public event Action<bool> LongClickCancelled;

        public event Action<Vector2> PerformSelect;
        public event Action<Vector2> PerformMove;
        public event Action<Vector2> PerformUnselect;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButtonDown(0) && (!noClickOverUI || !ScreenUtils.IsPointerOverUIObject()))
            {
                HandleMouseDown(Input.mousePosition);
            }
            else if (Input.GetMouseButtonDown(0))
            {
                // A press over the UI blocks long-click progress until the next press.
                _noClickUntilNextMouseDown = true;
            }
            else if (Input.GetMouseButton(0))
            {
                // This runs every frame while the button is held, even if the pointer does not
                // move, which is what advances the long-click timer.
                HandleMouseMove(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                HandleMouseUp(Input.mousePosition);
            }
        }

        private void HandleMouseDown(Vector2 mousePosition)
        {
            hasActiveInput = true;

            _noClickUntilNextMouseDown = false;
            if (selectAfterLongClickOnly)
            {
                _initialPosition = mousePosition;
                _lastClickTime = Time.time;
                // _isClicking stays false until the long-click delay has passed, so moves go to
                // the long-click check and not to PerformMove.
                _isClicking = false;
                if (LongClickStarted != null) LongClickStarted(mousePosition);
            }
            else
            {
                _isClicking = true;
                if (PerformSelect != null) PerformSelect(mousePosition);
            }
        }

        private void HandleMouseMove(Vector2 mousePosition)
        {
            if (_isClicking)
            {
                if (PerformMove != null) PerformMove(mousePosition);
            }
            else if (selectAfterLongClickOnly && !_noClickUntilNextMouseDown)
            {
                if (Vector3.Distance(_initialPosition, mousePosition) > longClickPixelArea)
                {
                    // Moving too far cancels the long click for the rest of this press.
                    _noClickUntilNextMouseDown = true;
                    if (LongClickCancelled != null) LongClickCancelled(true);
                }
                else
                {
                    var dt = Time.time - _lastClickTime;
                    if (dt >= longClickDelay)
                    {
                        // After this, later frames go through the _isClicking branch and raise
                        // PerformMove.
                        _isClicking = true;
                        if (PerformSelect != null) PerformSelect(mousePosition);
                    }
                    else if (LongClickPending != null) LongClickPending(mousePosition, dt/longClickDelay);
                }
            }
        }

        private void HandleMouseUp(Vector2 mousePosition)
        {
            hasActiveInput = false;

            // PerformUnselect is raised on every release, selected or not.
            if (PerformUnselect != null) PerformUnselect(mousePosition);

            // A release before the long click finished counts as a cancellation.
            if (selectAfterLongClickOnly && !_isClicking)
            {
                if (LongClickCancelled != null) LongClickCancelled(true);
            }
            _isClicking = false;
        }
    }
}
