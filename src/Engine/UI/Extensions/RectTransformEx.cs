/*
 * Extension methods that compute bounding rects from a RectTransform's corners: in world space, in
 * its own local space, or for another RectTransform mapped into this one's local space. All three
 * fill one shared static four-corner buffer instead of allocating, so each call overwrites the
 * corners left by the previous one.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Engine.Geom2d.Extensions;
using UnityEngine.EventSystems;

namespace Engine.UI.Extensions
{
    public static class RectTransformEx
    {
        /** Return the world rect for the RectTransform with rotations */
        public static Rect GetWorldRect(this RectTransform theRectTransform)
        {
            theRectTransform.GetWorldCorners(sCorners);

            // The rect is seeded at the first corner with zero size, then combined with every
            // corner.
            Rect rect = new Rect(sCorners[0], Vector2.zero);
            foreach (var c in sCorners)
            {
                rect = rect.Union(c);
            }
            return rect;
        }
        /** Return the local rect for the RectTransform with rotations */
        public static Rect GetLocalRect(this RectTransform theRectTransform)
        {
            theRectTransform.GetLocalCorners(sCorners);

            Rect rect = new Rect(sCorners[0], Vector2.zero);
            foreach (var c in sCorners)
            {
                rect = rect.Union(c);
            }
            return rect;
        }
        /**
         * Return the local rect of theTarget inside theRectTransform with rotations.
         */
        public static Rect ToLocalRect(this RectTransform theRectTransform, RectTransform theTarget)
        {
            // Null on either side yields RectEx.Zero rather than throwing.
            if (theRectTransform == null || theTarget == null) return RectEx.Zero;

            // Starting min at float.MaxValue and max at float.MinValue makes the first transformed
            // corner replace both.
            Vector3 _Min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 _Max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            Matrix4x4 transformMatrix = theRectTransform.worldToLocalMatrix;

            theTarget.GetWorldCorners(sCorners);

            for (int i = 0; i < 4; i++)
            {
                Vector3 v = transformMatrix.MultiplyPoint3x4(sCorners[i]);
                _Min = Vector3.Min(v, _Min);
                _Max = Vector3.Max(v, _Max);
            }

            // Only x and y reach the rect, because converting the Vector3 to Vector2 drops z.
            Rect r = new Rect(_Min, Vector2.zero);
            r = r.Union(_Max);

            return r;
        }

        //! NOTE: use to avoid allocation
        static Vector3[] sCorners = new Vector3[4];
    }
}
