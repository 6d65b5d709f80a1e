// Plain stand-in for Unity's engine: quaternions. Only the members the project calls.
using System;
using System.Globalization;
using Num = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Wraps System.Numerics quaternions in Unity's rotation API, converting through N and back on
    /// each call. Euler and eulerAngles share the Z, X, Y order and the [0,360) degree range.
    /// LookRotation returns identity for a zero forward vector, like Unity, but logs nothing where
    /// Unity logs a message.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        internal Quaternion(Num.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }

        internal Num.Quaternion N => new Num.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        ///<summary>Degrees; Z is applied first, then X, then Y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(Num.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        ///<summary>Degrees in [0,360) for the same Z, X, Y order as Euler.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x);
                if (MathF.Abs(m12) > 0.999999f)
                {
                    return new Vector3(Wrap(MathF.CopySign(MathF.PI / 2, -m12)), Wrap(MathF.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z))), 0);
                }
                return new Vector3(Wrap(MathF.Asin(-m12)), Wrap(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Wrap(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }

        private static float Wrap(float radians)
        {
            float d = radians * Mathf.Rad2Deg % 360f;
            d = d <= 0 ? d + 360f : d;
            return d >= 360f ? 0 : d;
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude == 0)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r.sqrMagnitude == 0)
            {
                return FromToRotation(Vector3.forward, f);
            }
            Vector3 u = Vector3.Cross(f, r);
            var m = new Num.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1);
            return new Quaternion(Num.Quaternion.Normalize(Num.Quaternion.CreateFromRotationMatrix(m)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            t <= 0 ? a : t >= 1 ? b : new Quaternion(Num.Quaternion.Slerp(a.N, b.N, t));

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 f = fromDirection.normalized, t = toDirection.normalized;
            float d = Vector3.Dot(f, t);
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(f, Vector3.right);
                return AngleAxis(180, axis.sqrMagnitude > 1e-6f ? axis : Vector3.Cross(f, Vector3.up));
            }
            return new Quaternion(Num.Quaternion.Normalize(new Num.Quaternion(Vector3.Cross(f, t).N, 1 + d)));
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis) => axis.sqrMagnitude == 0 ? identity
            : new Quaternion(Num.Quaternion.CreateFromAxisAngle(axis.normalized.N, angle * Mathf.Deg2Rad));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.N * b.N);
        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(Num.Vector3.Transform(v.N, q.N));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3}, {3:F3})", x, y, z, w);
    }
}
