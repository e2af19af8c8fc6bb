// Stand-in for the Unity engine's Camera, Canvas, CanvasGroup and RectTransformUtility. Nothing is drawn: the camera
// maps world to screen orthographically around its position on a 1280x720 screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2f + Screen.width / 2f,
                (p.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>Plain: UI world units are screen pixels, so the local point is the screen point less the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
