// Stand-in for the Unity engine's RectTransform (UnityEngine): anchors, pivot, sizeDelta and the rect they give.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), aPos, size = new Vector2(100f, 100f), piv = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return aMin; } set { aMin = value; } }
        public Vector2 anchorMax { get { return aMax; } set { aMax = value; } }
        public Vector2 anchoredPosition { get { return aPos; } set { aPos = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 pivot { get { return piv; } set { piv = value; } }

        Rect ParentRect => par is RectTransform p ? p.rect : default;

        // Size from the parent's rect and the anchors; a RectTransform without a RectTransform parent is its sizeDelta.
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 s = new Vector2(pr.width * (aMax.x - aMin.x) + size.x, pr.height * (aMax.y - aMin.y) + size.y);
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect;
            return new Vector2(pr.x + Mathf.Lerp(aMin.x, aMax.x, piv.x) * pr.width, pr.y + Mathf.Lerp(aMin.y, aMax.y, piv.y) * pr.height);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = AnchorReference();
            return new Vector3(r.x + aPos.x, r.y + aPos.y, lp.z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            Vector2 r = AnchorReference();
            aPos = new Vector2(v.x - r.x, v.y - r.y);
            lp.z = v.z;
        }
        internal override void CopyLocal(Transform source)
        {
            base.CopyLocal(source);
            if (source is RectTransform s) { aMin = s.aMin; aMax = s.aMax; aPos = s.aPos; size = s.size; piv = s.piv; }
        }

        public Vector2 offsetMin
        {
            get { return aPos - Vector2.Scale(size, piv); }
            set
            {
                Vector2 d = value - offsetMin;
                size -= d;
                aPos += Vector2.Scale(d, Vector2.one - piv);
            }
        }
        public Vector2 offsetMax
        {
            get { return aPos + Vector2.Scale(size, Vector2.one - piv); }
            set
            {
                Vector2 d = value - offsetMax;
                size += d;
                aPos += Vector2.Scale(d, piv);
            }
        }
    }
}
