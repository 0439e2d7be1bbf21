// A stand-in for the Unity engine: not Unity. Here: colliders as axis-aligned boxes, and rays.
using System;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned box of its transform's localScale around its position, there while enabled.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;

        internal Vector3 min => transform.position - transform.localScale / 2;

        internal Vector3 max => transform.position + transform.localScale / 2;

        internal bool Overlaps(Collider _other)
        {
            Vector3 a = min, b = max, c = _other.min, d = _other.max;
            return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask _mask) => _mask.value;

        public static implicit operator LayerMask(int _value) => new LayerMask { value = _value };
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 _origin, Vector3 _direction, float _maxDistance, int _layerMask)
        {
            return Raycast(_origin, _direction, out _, _maxDistance, _layerMask);
        }

        /// <summary>
        /// The nearest enabled box on a layer in the mask; a ray that starts inside a box does not hit it.
        /// </summary>
        public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hit, float _maxDistance, int _layerMask)
        {
            _hit = default;
            Vector3 direction = _direction.normalized;
            float[] origin = { _origin.x, _origin.y, _origin.z }, step = { direction.x, direction.y, direction.z };
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (_layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 low = collider.min, high = collider.max;
                float[] min = { low.x, low.y, low.z }, max = { high.x, high.y, high.z };
                float enter = 0, exit = _maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    inside &= origin[axis] > min[axis] && origin[axis] < max[axis];
                    if (step[axis] == 0)
                    {
                        // Parallel to this pair of faces and outside them: a miss.
                        exit = origin[axis] < min[axis] || origin[axis] > max[axis] ? -1 : exit;
                        continue;
                    }
                    float near = (min[axis] - origin[axis]) / step[axis], far = (max[axis] - origin[axis]) / step[axis];
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }
                if (!inside && enter <= exit)
                {
                    _maxDistance = enter;
                    _hit = new RaycastHit { point = _origin + direction * enter, collider = collider };
                }
            }
            return _hit.collider != null;
        }
    }
}
