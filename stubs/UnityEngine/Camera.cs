// Stand-in for UnityEngine's camera, screen and canvas maths: orthographic and perspective
// projection and the canvas point conversion are computed for real on a fixed 1080x1920 screen.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// Only the GameObject's active state is checked, not whether the Camera component is
        /// enabled, while Unity's Camera.main takes the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.AllObjects())
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.FindComponent(typeof(Camera)) is Camera c) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float halfW = halfH * aspect;
            return new Vector3((local.x / halfW + 1f) * 0.5f * pixelWidth, (local.y / halfH + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float dist = orthographic ? position.z : Math.Max(position.z, nearClipPlane);
            float halfH = orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float halfW = halfH * aspect;
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfW, (position.y / pixelHeight * 2f - 1f) * halfH, dist);
            return transform.position + transform.rotation * local;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingLayerID;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class RectTransformUtility
    {
        // A null camera means an overlay canvas: screen pixels are the canvas' world space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (cam == null)
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            else
            {
                Vector3 origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.orthographic ? 0f : cam.nearClipPlane));
                Vector3 dir = cam.orthographic ? cam.transform.forward : (origin - cam.transform.position).normalized;
                Vector3 normal = rect.forward;
                float denom = Vector3.Dot(dir, normal);
                if (Math.Abs(denom) < 1e-6f) { localPoint = Vector2.zero; return false; }
                float t = Vector3.Dot(rect.position - origin, normal) / denom;
                world = origin + dir * t;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
