// Stand-in for the Unity engine: its vector, rotation and colour maths, handed on to System.Numerics.
using NV = System.Numerics.Vector3;
using NQ = System.Numerics.Quaternion;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(NV v) : this(v.X, v.Y, v.Z) { }

        internal NV N => new NV(x, y, z);

        public float magnitude => N.Length();
        public Vector3 normalized => magnitude > 1E-05f ? this / magnitude : new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.N - b.N);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.N * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.N / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static float Dot(Vector3 a, Vector3 b) => NV.Dot(a.N, b.N);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(NV.Cross(a.N, b.N));
        public static float Distance(Vector3 a, Vector3 b) => NV.Distance(a.N, b.N);

        /// <summary>
        /// In degrees, 0 to 180; 0 when either vector has no length.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = from.magnitude * to.magnitude;
            return lengths < 1E-15f ? 0f : MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1f, 1f)) / Mathf.Deg2Rad;
        }

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    /// <summary>
    /// Euler angles in degrees turn about z, then x, then y, as System.Numerics' yaw, pitch and roll do.
    /// </summary>
    public struct Quaternion
    {
        internal NQ q;

        internal Quaternion(NQ q)
        {
            this.q = q;
        }

        public static Quaternion Euler(float x, float y, float z) => new Quaternion(NQ.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Vector3 operator *(Quaternion r, Vector3 v) => new Vector3(NV.Transform(v.N, r.q));

        /// <summary>
        /// Read back from the rotated axes, each angle in [0, 360).
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                NV right = NV.Transform(NV.UnitX, q), up = NV.Transform(NV.UnitY, q), forward = NV.Transform(NV.UnitZ, q);
                float x = MathF.Atan2(-forward.Y, MathF.Sqrt(forward.X * forward.X + forward.Z * forward.Z));
                bool pole = MathF.Abs(forward.Y) > 0.9999f;
                float y = pole ? MathF.Atan2(-right.Z, right.X) : MathF.Atan2(forward.X, forward.Z);
                float z = pole ? 0f : MathF.Atan2(right.Y, up.Y);
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        static float Degrees(float radian) => (radian / Mathf.Deg2Rad % 360f + 360f) % 360f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// Unity's float Range can return max itself; here NextDouble stays below 1, so max is
        /// never returned.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
