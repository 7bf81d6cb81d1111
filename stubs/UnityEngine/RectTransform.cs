// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: UI rectangles computed from anchors, pivot and the parent's rect.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPos, sizeDeltaValue = new Vector2(100f, 100f), pivotValue = new Vector2(0.5f, 0.5f);

        internal override void CopyValues(Transform t)
        {
            base.CopyValues(t);
            if (t is RectTransform r)
            {
                anchorMinValue = r.anchorMinValue; anchorMaxValue = r.anchorMaxValue;
                anchoredPos = r.anchoredPos; sizeDeltaValue = r.sizeDeltaValue; pivotValue = r.pivotValue;
            }
            else anchoredPos = new Vector2(t.localPos.x, t.localPos.y);
        }

        Rect ParentRect()
        {
            if (parentTransform is RectTransform p) return p.rect;
            if (gameObject != null && gameObject.GetComponent<Canvas>() != null) return new Rect(0, 0, Screen.width, Screen.height);
            return new Rect(0, 0, 0, 0);
        }
        bool IsRootCanvas { get { return !(parentTransform is RectTransform) && gameObject != null && gameObject.GetComponent<Canvas>() != null; } }

        Vector2 AnchorReference()
        {
            var pr = ParentRect();
            var a = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference() + anchoredPos; return new Vector3(r.x, r.y, localPos.z); }
            set { anchoredPos = new Vector2(value.x, value.y) - AnchorReference(); localPos = value; hasChanged = true; }
        }

        public Vector2 anchorMin { get { return anchorMinValue; } set { anchorMinValue = value; } }
        public Vector2 anchorMax { get { return anchorMaxValue; } set { anchorMaxValue = value; } }
        public Vector2 anchoredPosition { get { return anchoredPos; } set { anchoredPos = value; } }
        public Vector2 sizeDelta { get { return IsRootCanvas ? new Vector2(Screen.width, Screen.height) : sizeDeltaValue; } set { sizeDeltaValue = value; } }
        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }

        public Rect rect
        {
            get
            {
                var pr = ParentRect();
                var sd = sizeDelta;
                // A root canvas takes the screen size unchanged here, while Unity divides the
                // screen size by the canvas scaleFactor.
                float w = IsRootCanvas ? Screen.width : pr.width * (anchorMaxValue.x - anchorMinValue.x) + sd.x;
                float h = IsRootCanvas ? Screen.height : pr.height * (anchorMaxValue.y - anchorMinValue.y) + sd.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPos - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                var d = value - offsetMin;
                sizeDeltaValue -= d;
                anchoredPos += Vector2.Scale(d, Vector2.one - pivotValue);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPos + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                var d = value - offsetMax;
                sizeDeltaValue += d;
                anchoredPos += Vector2.Scale(d, pivotValue);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public static partial class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored, the screen point is taken as a point on z = 0, and the result is
        /// always true. Unity casts a ray through cam when one is given and returns false when that
        /// ray misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
