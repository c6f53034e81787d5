// Plain stand-in for the Unity engine: input set by the host, frame time, and the player loop that sends the scripts their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public Vector3 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButton;
        public static KeyCode keyDown;
        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds, whereas Unity's deltaTime varies from frame to
        /// frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static float time;
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view in the editor.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }
    }

    public static class Application
    {
        public static readonly List<string> calls = new List<string>();

        public static void OpenURL(string url) => Record("OpenURL " + url);

        public static void Quit()
        {
            if (!calls.Contains("Quit"))
                Record("Quit");
        }

        /// <summary>
        /// Only records the call and destroys the alive objects at once, whereas Unity loads the
        /// scene at that build index.
        /// </summary>
        public static void LoadLevel(int index)
        {
            Record("LoadLevel " + index);
            foreach (GameObject obj in GameObject.objects.Where(o => o))
                Object.Destroy(obj);
        }

        static void Record(string call)
        {
            Console.WriteLine("Application." + call);
            calls.Add(call);
        }
    }

    public static class PlayerLoop
    {
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        static GameObject pressed;
        static bool wasPressed;

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            List<IEnumerator> waiting = coroutines.ToList();
            List<MonoBehaviour> behaviours = GameObject.objects.Where(o => o).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            SendMouse();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b))
                Send(behaviour, "Update");
            foreach (IEnumerator routine in waiting)
            {
                coroutines.Remove(routine);
                (routine.Current as WWW)?.Wait();
                Step(routine);
            }
        }

        static void SendMouse()
        {
            RaycastHit hit;
            if (Input.mouseButton && !wasPressed)
            {
                pressed = Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) ? hit.collider.gameObject : null;
                Send(pressed, "OnMouseDown");
            }
            else if (Input.mouseButton)
                Send(pressed, "OnMouseDrag");
            else if (wasPressed)
                Send(pressed, "OnMouseUp");
            wasPressed = Input.mouseButton;
        }

        static void Send(GameObject target, string message)
        {
            if (target)
            {
                foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>())
                    Send(behaviour, message);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            try
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Print(e.InnerException);
            }
        }

        internal static void Step(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    coroutines.Add(routine);
            }
            catch (Exception e)
            {
                Print(e);
            }
        }

        static void Print(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
}
