// Plain stand-in for Unity's engine: 4x4 matrices. Only the members the project calls.
using Num = System.Numerics;

namespace UnityEngine
{
    ///<summary>Column-vector convention (M*p, translation in column 3). Kept internally as the
    /// transposed System.Numerics matrix, which uses row vectors.</summary>
    public struct Matrix4x4
    {
        private Num.Matrix4x4 t;

        private Matrix4x4(Num.Matrix4x4 transposed)
        {
            t = transposed;
        }

        public float this[int row, int column]
        {
            get => t[column, row];
            set => t[column, row] = value;
        }

        public static Matrix4x4 identity => new Matrix4x4(Num.Matrix4x4.Identity);

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4(
            Num.Matrix4x4.CreateScale(s.N) * Num.Matrix4x4.CreateFromQuaternion(q.N) * Num.Matrix4x4.CreateTranslation(pos.N));

        public static Matrix4x4 Scale(Vector3 s) => new Matrix4x4(Num.Matrix4x4.CreateScale(s.N));

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(b.t * a.t);

        public void SetRow(int i, Vector4 v)
        {
            t[0, i] = v.x;
            t[1, i] = v.y;
            t[2, i] = v.z;
            t[3, i] = v.w;
        }

        public Vector4 GetColumn(int i) => new Vector4(t[i, 0], t[i, 1], t[i, 2], t[i, 3]);

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Num.Vector4 v = Num.Vector4.Transform(new Num.Vector4(p.N, 1), t);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(Num.Vector3.TransformNormal(v.N, t));
    }
}
