// Stands in for Unity's engine API (UnityEngine): Transform hierarchy, RectTransform and RectTransformUtility.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Vector3 localPos, localScl = Vector3.one;
        internal Quaternion localRot = Quaternion.identity;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.localToWorldMatrix.MultiplyPoint3x4(localPos);
            set => localPos = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;


        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null) { var s = p.lossyScale; localScl = new Vector3(ws.x / s.x, ws.y / s.y, ws.z / s.z); }
                else localScl = ws;
            }
            EngineHost.Refresh(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent keeps its place in this stub, whereas Unity reorders a
            // root object among the scene's root objects.
            if (parentT == null) return;
            var l = parentT.children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // turns this transform into a RectTransform in place (Unity does so when a UI component is added)
        internal RectTransform ToRect()
        {
            var r = new RectTransform { localPos = localPos, localRot = localRot, localScl = localScl, parentT = parentT, children = children };
            r.gameObject = gameObject;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
            foreach (var c in children) c.parentT = r;
            gameObject.components[gameObject.components.IndexOf(this)] = r;
            return r;
        }
    }

    // anchors stay at the middle (nothing sets them): the anchored position is the local position
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get => localPos;
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            var m = localToWorldMatrix;
            corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin));
            corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax));
            corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax));
            corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        // on the screen-space canvas, world corners are screen pixels
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var c = new Vector3[4];
            rect.GetWorldCorners(c);
            return screenPoint.x >= c[0].x && screenPoint.x <= c[2].x && screenPoint.y >= c[0].y && screenPoint.y <= c[2].y;
        }
    }
}
