// Stand-in for UnityEngine.Transform and RectTransform: a real position/rotation/scale hierarchy.
// Blank scene: Find and GetChild make the blank child asked for when there is none.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Transform: it stores local position, rotation and scale, and builds world
    /// position, rotation and lossy scale through the parent chain, so SetParent with
    /// worldPositionStays keeps the world values by writing them back after the parent changes.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform trfParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return trfParent; } set { SetParent(value, true); } }
        public int childCount { get { BlankScene.FillChildren(this, null); return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool bwasActive = gameObject.activeInHierarchy;
            trfParent?.children.Remove(this);
            trfParent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (!bwasActive && gameObject.activeInHierarchy) gameObject.ActivateTree();
        }

        internal void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            if (this is RectTransform r && other is RectTransform o) r.sizeDelta = o.sizeDelta;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform t = trfParent; t != null; t = t.trfParent) s = Vector3.Scale(s, t.localScale);
                return s;
            }
        }
        public Quaternion rotation
        {
            get { return trfParent == null ? localRotation : trfParent.rotation * localRotation; }
            set { localRotation = trfParent == null ? value : Quaternion.Inverse(trfParent.rotation) * value; }
        }
        public Vector3 position
        {
            get { return trfParent == null ? localPosition : trfParent.TransformPoint(localPosition); }
            set { localPosition = trfParent == null ? value : trfParent.InverseTransformPoint(value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Setting forward here turns by the shortest arc from Vector3.forward, unlike Unity, which
        /// uses LookRotation, so the roll about the new forward can differ.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.FromToRotation(Vector3.forward, value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public Transform GetChild(int index)
        {
            while (children.Count <= index)
                BlankScene.NewBlank("GameObject", false).transform.SetParent(this, false);
            return children[index];
        }

        // "a/b/c" paths as in the engine; a missing step becomes a blank child of that name.
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in cur.children)
                    if (c.name == part) { found = c; break; }
                if (found == null)
                {
                    found = BlankScene.NewBlank(part, false).transform;
                    found.SetParent(cur, false);
                }
                cur = found;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
