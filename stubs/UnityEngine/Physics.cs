// Stand-in for Unity's physics types: no simulation and no geometry; Physics.Raycast hits what a
// program's touch is on (UnityEngine.StandIn.Pointer), through Camera.ScreenPointToRay's ray.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public struct Ray
    {
        Vector3 _direction;

        /// <summary>The object a program's touch is on, when the ray comes from Camera.ScreenPointToRay at the touch (not Unity's).</summary>
        internal GameObject pointed;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
            pointed = null;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction { get => _direction; set => _direction = value.normalized; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; internal set; }
    }

    public struct Plane
    {
        Vector3 _normal;
        float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        /// <summary>Where a ray meets the plane: true with the distance along the ray when it meets it in front of its origin.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _normal);
            float toPlane = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0;
                return false;
            }
            enter = toPlane / along;
            return enter > 0;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        int _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;

        public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };

        /// <summary>Unity's built-in layers keep their numbers; the project's own layers (its settings are not in the
        /// first commit) get the next free user layer from 8 on, the first time a name is asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            lock (_layers)
            {
                if (!_layers.TryGetValue(layerName, out int layer))
                {
                    layer = Math.Max(7, _layers.Values.Max()) + 1;
                    if (layer > 31) return -1;
                    _layers[layerName] = layer;
                }
                return layer;
            }
        }
    }

    public static class Physics
    {
        /// <summary>Hits the first collider, on the touched object or below it, else above it, whose layer the mask holds.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            if (ray.pointed == null || !ray.pointed.activeInHierarchy) return false;
            List<Collider> candidates = ray.pointed.GetComponentsInChildren<Collider>().ToList();
            for (Transform t = ray.pointed.transform.parent; t != null; t = t.parent) candidates.AddRange(t.GetComponents<Collider>());
            Collider hit = candidates.FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0);
            if (hit == null || (hit.transform.position - ray.origin).magnitude > maxDistance) return false;
            hitInfo = new RaycastHit { collider = hit, point = hit.transform.position };
            return true;
        }
    }
}
