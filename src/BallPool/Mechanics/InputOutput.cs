using System;
using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// The mouse as the pool controls read it: position, speed and ray through the game camera,
    /// and the primary button's state, raised each frame while it is down, moving or released.
    /// GameUIController updates it every frame.
    /// </summary>
    public static class InputOutput
    {
        private static Camera camera;

        public static event Action<MouseState> OnMouseState;
        public static Vector3 mouseScreenPosition { get; private set; }
        /// <summary>
        /// Pixels per second since the last update.
        /// </summary>
        public static Vector3 mouseScreenSpeed { get; private set; }
        /// <summary>
        /// The mouse in [-1; 1] on both axes, 0 at the screen's centre.
        /// </summary>
        public static Vector3 mouseViewportSymmetricalPoint { get; private set; }
        public static Ray mouseWordRay { get; private set; }
        public static bool inUsedCameraScreen { get; private set; }
        public static bool isMobilePlatform { get { return Application.isMobilePlatform; } }

        public static Vector3 WorldToScreenPoint(Vector3 position)
        {
            return camera ? camera.WorldToScreenPoint(position) : Vector3.zero;
        }

        /// <summary>
        /// Reads the mouse through this camera and raises OnMouseState for the frame.
        /// </summary>
        public static void UpdateMouse(Camera gameCamera)
        {
            camera = gameCamera;
            Vector3 position = Input.mousePosition;
            mouseScreenSpeed = Time.deltaTime > 0f ? (position - mouseScreenPosition) / Time.deltaTime : Vector3.zero;
            mouseScreenPosition = position;
            mouseViewportSymmetricalPoint = new Vector3(2f * position.x / Screen.width - 1f, 2f * position.y / Screen.height - 1f, 0f);
            inUsedCameraScreen = position.x >= 0f && position.y >= 0f && position.x <= Screen.width && position.y <= Screen.height;
            if (camera)
            {
                mouseWordRay = camera.ScreenPointToRay(position);
            }
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseState?.Invoke(MouseState.Down);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseState?.Invoke(MouseState.Up);
            }
            else if (Input.GetMouseButton(0))
            {
                OnMouseState?.Invoke(MouseState.Press);
            }
            else if (mouseScreenSpeed != Vector3.zero)
            {
                OnMouseState?.Invoke(MouseState.Move);
            }
        }
    }
}
