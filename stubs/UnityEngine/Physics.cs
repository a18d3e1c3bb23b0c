// Stand-in for the Unity engine: box colliders, rigidbodies, raycasts and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The box follows only the transform's position and ignores its rotation and scale, unlike
    /// Unity, whose box collider turns and scales with its transform.
    /// </summary>
    public class Collider : Component
    {
    }

    // An axis-aligned box around the object's position.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal Vector3 min => transform.position + center - size * 0.5f;
        internal Vector3 max => transform.position + center + size * 0.5f;
    }

    // Moves its object by its velocity each frame; no gravity.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        // The nearest box of an active object on a layer of the mask; direction is a unit vector.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (BoxCollider box in GameObject.Active<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && Distance(box, origin, direction) is float distance && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        static float? Distance(BoxCollider box, Vector3 origin, Vector3 direction)
        {
            // Because near starts at 0, an origin inside a box hits that box at distance 0 here,
            // unlike Unity, where a raycast does not detect a collider that holds its origin.
            float near = 0, far = float.MaxValue;
            Vector3 min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return null;
                    }
                    continue;
                }
                float toMin = (min[axis] - origin[axis]) / direction[axis], toMax = (max[axis] - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(toMin, toMax));
                far = Math.Min(far, Math.Max(toMin, toMax));
            }
            return near <= far ? near : null;
        }

        // Moves the rigidbodies, then sends OnCollisionEnter to both objects of each pair of boxes
        // that has just begun to touch. A pair that parts or is deactivated can collide again.
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in GameObject.Active<Rigidbody>())
            {
                body.transform.position += body.velocity * deltaTime;
            }

            List<BoxCollider> boxes = GameObject.Active<BoxCollider>();
            touching.RemoveWhere(pair => !boxes.Contains(pair.Item1) || !boxes.Contains(pair.Item2));
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    // Any two overlapping boxes get OnCollisionEnter here, with or without a
                    // rigidbody, unlike Unity, which needs a non-kinematic rigidbody on at least
                    // one of the two.
                    if (!Overlap(a, b))
                    {
                        touching.Remove((a, b));
                    }
                    else if (touching.Add((a, b)))
                    {
                        Collide(a, b);
                        Collide(b, a);
                    }
                }
            }
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                if (a.max[axis] < b.min[axis] || b.max[axis] < a.min[axis])
                {
                    return false;
                }
            }
            return true;
        }

        static void Collide(BoxCollider self, BoxCollider other)
        {
            foreach (MonoBehaviour script in self.gameObject.components.FindAll(c => c is MonoBehaviour))
            {
                script.Send("OnCollisionEnter", new Collision { collider = other });
            }
        }
    }
}
