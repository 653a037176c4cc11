// Stand-in for UnityEngine's Transform and RectTransform: a parent/child tree with local and world
// position, rotation and scale computed for real.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lpos;
        Quaternion lrot = Quaternion.identity;
        Vector3 lscale = Vector3.one;
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        /// <summary>
        /// Scales are multiplied axis by axis, ignoring rotation between levels. Under a rotated
        /// parent with uneven scale this differs from Unity, and TransformPoint and
        /// InverseTransformPoint, which build on it, differ too.
        /// </summary>
        public Vector3 lossyScale { get { return parentValue is null ? lscale : Vector3.Scale(parentValue.lossyScale, lscale); } }

        public Vector3 position
        {
            get { return parentValue is null ? lpos : parentValue.TransformPoint(lpos); }
            set { lpos = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue is null ? lrot : parentValue.rotation * lrot; }
            set { lrot = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { return parentValue is null ? this : parentValue.root; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentValue)) return;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            if (parentValue is object) parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent is object) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
                lscale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            EngineLoop.HierarchyChanged(go);
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 euler) { lrot = lrot * Quaternion.Euler(euler.x, euler.y, euler.z); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.children)
                    if (child.go.name == part && !child.destroyed) { next = child; break; }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        internal void CopyLocal(Transform other)
        {
            lpos = other.lpos;
            lrot = other.lrot;
            lscale = other.lscale;
            if (this is RectTransform r && other is RectTransform o)
            {
                r.sizeDelta = o.sizeDelta;
            }
        }

        // Hands this transform's place in the tree to its replacement (a RectTransform).
        internal void MoveTo(Transform replacement)
        {
            replacement.CopyLocal(this);
            replacement.parentValue = parentValue;
            if (parentValue is object) parentValue.children[parentValue.children.IndexOf(this)] = replacement;
            foreach (var child in children)
            {
                child.parentValue = replacement;
                replacement.children.Add(child);
            }
            children.Clear();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Anchored position is just the local x and y here; in Unity it is measured from the
        /// anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The pivot is always the centre and the size is always sizeDelta; in Unity both depend on
        /// pivot and anchors.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
