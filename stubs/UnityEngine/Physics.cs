// Plain stand-in for the Unity engine: vectors, a box collider, raycasts and an orthographic camera.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static readonly Quaternion identity = new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color red = new Color { r = 1, a = 1 };
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component
    {
        public Vector3 size;

        internal float Distance(Ray ray)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] origin = Axes(ray.origin - transform.position), direction = Axes(ray.direction), half = Axes(size * 0.5f);
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (Math.Abs(origin[i]) > half[i])
                        return float.NaN;
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / direction[i], t2 = (half[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits at distance zero, whereas Unity's raycasts
            // skip colliders the ray starts inside.
            return near <= far ? near : float.NaN;
        }

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = new RaycastHit();
            foreach (GameObject obj in GameObject.objects.Where(o => o))
            {
                var collider = obj.GetComponent(typeof(Collider)) as Collider;
                float distance = collider == null ? float.NaN : collider.Distance(ray);
                if (distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit.collider = collider;
                }
            }
            return hit.collider != null;
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// A fixed 800 by 600 screen at 100 pixels a unit that ignores camera rotation, whereas
        /// Unity derives this mapping from the screen and camera settings.
        /// </summary>
        const float PixelsPerUnit = 100, Width = 800, Height = 600;

        /// <summary>
        /// Any camera counts here, whereas Unity's Camera.main needs the MainCamera tag.
        /// </summary>
        public static Camera main => GameObject.objects.Where(o => o).Select(o => o.GetComponent(typeof(Camera)) as Camera).FirstOrDefault(c => c != null);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x * PixelsPerUnit + Width / 2, offset.y * PixelsPerUnit + Height / 2, offset.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3((position.x - Width / 2) / PixelsPerUnit, (position.y - Height / 2) / PixelsPerUnit, position.z);

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, 0, 1));
    }
}
