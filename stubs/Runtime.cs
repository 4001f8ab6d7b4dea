// Stand-in for Unity's engine (not Unity's code): frames, input, physics and logging, written from
// what the scripts in src/ and the host example call. See README.md.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The mouse as the host feeds it: a screen position in pixels and the buttons that go down in
    /// the next frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        /// <summary>
        /// Host call: the button goes down in the next frame, and only in that frame.
        /// </summary>
        public static void PressMouseButton(int button)
        {
            buttonsDown.Add(button);
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box collider, active in the hierarchy, that the ray enters.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (GameObject obj in GameObject.live)
            {
                BoxCollider box = obj.GetComponent<BoxCollider>();
                if (box == null || !obj.activeInHierarchy)
                {
                    continue;
                }
                Vector3 centre = obj.transform.position;
                float enter = 0f, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float half = obj.transform.localScale[axis] / 2f;
                    float low = centre[axis] - half - ray.origin[axis], high = centre[axis] + half - ray.origin[axis];
                    if (ray.direction[axis] == 0f)
                    {
                        // A ray parallel to this axis's faces enters only if it starts between them.
                        exit = low <= 0f && high >= 0f ? exit : -1f;
                        continue;
                    }
                    float near = low / ray.direction[axis], far = high / ray.direction[axis];
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector3 screenPoint)
        {
            Vector3 centre = rect.position;
            return Math.Abs(screenPoint.x - centre.x) <= rect.sizeDelta.x / 2f && Math.Abs(screenPoint.y - centre.y) <= rect.sizeDelta.y / 2f;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: runs one frame, or unloads the whole scene.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Start on behaviours not yet started, then Update on the started ones, then the
        /// destroys of the frame; the button-downs of the frame end with it.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (behaviour.started && behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Update");
                }
            }
            Clear(Object.pendingDestroy);
            Input.buttonsDown.Clear();
        }

        /// <summary>
        /// Destroys every object in the scene, as unloading it would.
        /// </summary>
        public static void UnloadScene()
        {
            Clear(GameObject.live);
            Clear(Object.pendingDestroy);
            Input.buttonsDown.Clear();
        }

        private static void Clear(List<GameObject> objects)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                obj.Kill();
            }
            objects.Clear();
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject obj in GameObject.live)
            {
                if (!obj.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in obj.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        found.Add(behaviour);
                    }
                }
            }
            return found;
        }
    }
}
