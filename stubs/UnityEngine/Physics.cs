// A stand-in for Unity, written for this project: rigid bodies moved each fixed step, and flat terrain tiles.
// No collision detection: the host reports contacts (Host.Contact).
using System;
using System.Linq;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;

        // A force changes the velocity by force over mass for one fixed step
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity = velocity + (mode == ForceMode.VelocityChange ? force : force / mass * Time.fixedDeltaTime);
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic)
            {
                angularVelocity = angularVelocity + torque / mass * Time.fixedDeltaTime;
            }
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            AddTorque(transform.TransformDirection(torque));
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
            AddTorque(new Vector3(Numerics.Vector3.Cross((position - transform.position).n, force.n)));
        }

        // One fixed step: gravity, drag, then move and turn by the velocities; a kinematic body stands still
        internal void Step()
        {
            if (isKinematic)
            {
                velocity = Vector3.zero;
                angularVelocity = Vector3.zero;
                return;
            }
            float dt = Time.fixedDeltaTime;
            if (useGravity)
            {
                velocity = velocity + new Vector3(0f, -9.81f, 0f) * dt;
            }
            velocity = velocity * Math.Max(0f, 1f - drag * dt);
            angularVelocity = angularVelocity * Math.Max(0f, 1f - angularDrag * dt);
            transform.position = transform.position + velocity * dt;
            float angle = Vector3.Magnitude(angularVelocity) * dt;
            if (angle > 0f)
            {
                Quaternion turn = new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(angularVelocity.n), angle));
                transform.rotation = turn * transform.rotation;
            }
        }
    }

    public class Collision
    {
        internal Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    // A flat square tile, Size across from its position along x and z
    public class Terrain : Behaviour
    {
        const float Size = 1000f;
        public float detailObjectDistance;
        public float detailObjectDensity;
        // The tile's surface above its position; set by the scene
        public float height;

        public static Terrain[] activeTerrains => Host.Find<Terrain>();
        public static Terrain activeTerrain => activeTerrains.FirstOrDefault();

        public float SampleHeight(Vector3 worldPosition)
        {
            return height;
        }

        internal bool IsAbove(Vector3 point)
        {
            Vector3 corner = transform.position;
            return point.x >= corner.x && point.x < corner.x + Size && point.z >= corner.z && point.z < corner.z + Size && point.y < corner.y + height;
        }
    }

    public static class Physics
    {
        // Hits where the ray goes under a terrain tile within its length, sampled each metre
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 step = direction / Vector3.Magnitude(direction);
            Terrain[] terrains = Terrain.activeTerrains;
            for (float distance = 0f; distance <= maxDistance; distance += 1f)
            {
                Vector3 point = origin + step * distance;
                if (terrains.Any(t => t.IsAbove(point)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
