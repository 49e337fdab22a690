// A stand-in for Unity, written for this project: the transform hierarchy. System.Numerics does the maths.
using System.Collections;
using System.Collections.Generic;
using Numerics = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's transform tree: world values compose each node's local scale, rotation and
    /// translation with its parent's, and world setters convert back through the parent.
    /// </summary>
    public enum Space
    {
        Self
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // Setting the parent keeps the world position and rotation
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>
        /// Unlike Unity's SetParent, which by default also keeps world scale, this keeps only world
        /// position and rotation and leaves localScale unchanged.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Link(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void Link(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        Numerics.Matrix4x4 World => Numerics.Matrix4x4.CreateScale(localScale.n) * Numerics.Matrix4x4.CreateFromQuaternion(localRotation.q)
            * Numerics.Matrix4x4.CreateTranslation(localPosition.n) * (parentTransform == null ? Numerics.Matrix4x4.Identity : parentTransform.World);

        public Vector3 position
        {
            get => new Vector3(World.Translation);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 TransformDirection(float x, float y, float z)
        {
            return TransformDirection(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return rotation.Inverse() * direction;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Numerics.Matrix4x4.Invert(World, out Numerics.Matrix4x4 inverse);
            return new Vector3(Numerics.Vector3.Transform(point.n, inverse));
        }

        // Turns the forward axis to the target, keeping the up axis towards worldUp
        public void LookAt(Transform target, Vector3 worldUp)
        {
            Numerics.Vector3 f = Numerics.Vector3.Normalize(target.position.n - position.n);
            Numerics.Vector3 r = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(worldUp.n, f));
            Numerics.Vector3 u = Numerics.Vector3.Cross(f, r);
            rotation = new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(new Numerics.Matrix4x4(r.X, r.Y, r.Z, 0f, u.X, u.Y, u.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f)));
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        // Over a copy of the children, so that a loop may change them
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain writable field here, whereas Unity's rect is a read-only computed property.
        /// </summary>
        public Rect rect;
    }
}
