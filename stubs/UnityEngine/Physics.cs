// Stand-in for the Unity engine: a top-down camera, box colliders, ray casts and bodies that fall
// until they rest on a collider.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Looks straight down from its position: world X and Z map to screen x and y, pixelsPerUnit
    /// to a world unit, the screen centre to the camera's position.
    /// </summary>
    public class Camera : Behaviour
    {
        public Rect pixelRect = new Rect(0, 0, 800, 800);
        public float pixelsPerUnit = 20;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(pixelRect.width / 2 + (position.x - eye.x) * pixelsPerUnit, pixelRect.height / 2 + (position.z - eye.z) * pixelsPerUnit, eye.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Ray(new Vector3(eye.x + (position.x - pixelRect.width / 2) / pixelsPerUnit, eye.y, eye.z + (position.y - pixelRect.height / 2) / pixelsPerUnit), new Vector3(0, -1, 0));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public BoxCollider collider;
    }

    /// <summary>
    /// An axis-aligned box of the given size around the object's position plus center.
    /// </summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest live collider that the ray enters within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                float near = 0, far = maxDistance;
                float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] low = { box.min.x, box.min.y, box.min.z }, high = { box.max.x, box.max.y, box.max.z };
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    if (Math.Abs(direction[axis]) < 1e-6f)
                    {
                        if (origin[axis] < low[axis] || origin[axis] > high[axis]) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (low[axis] - origin[axis]) / direction[axis], t2 = (high[axis] - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hit.distance)
                {
                    hit = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = box };
                }
            }
            return hit.collider != null;
        }
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public class Collision
    {
    }

    /// <summary>
    /// Falls under gravity until the bottom of its collider rests on the top of another collider
    /// below its position, then sends OnCollisionEnter. FreezeAll pins it.
    /// </summary>
    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        float speed;
        bool resting;

        internal void Fall(float deltaTime)
        {
            if (constraints == RigidbodyConstraints.FreezeAll) return;
            BoxCollider own = GetComponent<BoxCollider>();
            float bottom = own != null ? own.min.y : transform.position.y;
            Vector3 p = transform.position;
            float support = FindObjectsOfType<BoxCollider>()
                .Where(b => b != own && b.min.x <= p.x && p.x <= b.max.x && b.min.z <= p.z && p.z <= b.max.z && b.max.y <= bottom + 1e-3f)
                .Select(b => b.max.y).DefaultIfEmpty(float.NegativeInfinity).Max();
            float gap = bottom - support;
            if (gap > 1e-3f)
            {
                speed += 9.81f * deltaTime;
                if (speed * deltaTime < gap - 1e-3f)
                {
                    transform.position = new Vector3(p.x, p.y - speed * deltaTime, p.z);
                    resting = false;
                    return;
                }
            }
            // Lands: the bottom is put on the support.
            transform.position = new Vector3(p.x, p.y - gap, p.z);
            if (!resting)
            {
                resting = true;
                speed = 0;
                Engine.Send(gameObject, "OnCollisionEnter", new Collision());
            }
        }
    }
}
