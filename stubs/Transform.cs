// Stand-in for the Unity engine: Transform, RectTransform and RectTransformUtility.
// No rotation: a world position is the parent's position plus the local one, as on a screen-space overlay
// canvas whose units are screen pixels; a RectTransform's pivot and anchors sit at its centre.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) StandInHost.HierarchyChanged(gameObject, !wasActive);
        }

        public Vector3 position
        {
            get => parentTransform != null ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform != null ? value - parentTransform.position : value;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>On a screen-space overlay canvas the camera is null and world units are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 centre = rect.position;
            Vector2 half = rect.sizeDelta * 0.5f;
            return Mathf.Abs(screenPoint.x - centre.x) <= half.x && Mathf.Abs(screenPoint.y - centre.y) <= half.y;
        }
    }

    public sealed class Camera : Behaviour { }
}
