// Stands in for Unity's engine API (UnityEngine): Camera with orthographic projection (the game's cameras are orthographic).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// This is fixed and private here; Unity's nearClipPlane is a settable property.
        /// </summary>
        const float nearClipPlane = 0.3f;
        /// <summary>Normalised viewport rectangle on the screen.</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        /// <summary>
        /// It is read-only here; Unity's aspect can also be set.
        /// </summary>
        public float aspect => pixelRect.width / pixelRect.height;

        // screen pixels (z = distance in front of the camera) -> world
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var r = pixelRect;
            float x = ((p.x - r.x) / r.width * 2f - 1f) * orthographicSize * aspect;
            float y = ((p.y - r.y) / r.height * 2f - 1f) * orthographicSize;
            var t = transform;
            return t.position + t.right * x + t.up * y + t.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var r = pixelRect;
            var t = transform;
            var d = w - t.position;
            float x = Vector3.Dot(d, t.right) / (orthographicSize * aspect), y = Vector3.Dot(d, t.up) / orthographicSize;
            return new Vector3(r.x + (x + 1f) / 2f * r.width, r.y + (y + 1f) / 2f * r.height, Vector3.Dot(d, t.forward));
        }

        public Ray ScreenPointToRay(Vector3 p) =>
            new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }
}
