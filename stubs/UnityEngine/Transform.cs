// Stand-in for Unity's Transform and RectTransform (UnityEngine), in 2D: rotation about z only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] internal float localAngle;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            float angle = WorldAngle;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            // Only the position and the z angle are kept; local scale is left as it was, whereas
            // Unity's SetParent also adjusts local scale to keep the world scale.
            if (!worldPositionStays) return;
            position = pos;
            localAngle = angle - (p?.WorldAngle ?? 0);
        }

        internal float WorldAngle => localAngle + (_parent?.WorldAngle ?? 0);
        internal Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(localScale, _parent.lossyScale);

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, WorldAngle);
            set => localAngle = value.eulerAngles.z - (_parent?.WorldAngle ?? 0);
        }
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }
        public Vector3 localEulerAngles
        {
            get => Quaternion.Euler(0, 0, localAngle).eulerAngles;
            // Only z is kept, so x and y angles are dropped, unlike Unity, which keeps a full 3D
            // rotation.
            set => localAngle = value.z;
        }
        public Vector3 right
        {
            get => Rotate(Vector3.right, WorldAngle);
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg);
        }
        public Vector3 up => Rotate(Vector3.up, WorldAngle);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + Rotate(Vector3.Scale(localScale, p), localAngle);
            return _parent is null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = _parent is null ? p : _parent.InverseTransformPoint(p);
            var r = Rotate(inParent - localPosition, -localAngle);
            return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
        }

        internal static Vector3 Rotate(Vector3 v, float degrees)
        {
            float c = Mathf.Cos(degrees * Mathf.Deg2Rad), s = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
