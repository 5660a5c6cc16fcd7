// Stand-in for the CAD system's geometry types (Autodesk.AutoCAD.Geometry): the CAD program is a
// host that is not rebuilt here. Only the members the project calls, plus what the block
// transform of the stand-in's own Explode needs.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        internal double DistanceTo(Point2d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double DistanceTo(Point3d other)
        {
            double dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    }

    public struct Scale3d
    {
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>A 4x4 affine matrix in row-major order.</summary>
    public struct Matrix3d
    {
        private readonly double[] _m;

        private Matrix3d(double[] m) { _m = m; }

        private double[] Elements => _m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal Point3d Apply(double x, double y, double z, double w)
        {
            var m = Elements;
            return new Point3d(m[0] * x + m[1] * y + m[2] * z + m[3] * w,
                m[4] * x + m[5] * y + m[6] * z + m[7] * w,
                m[8] * x + m[9] * y + m[10] * z + m[11] * w);
        }

        internal static Matrix3d Multiply(Matrix3d a, Matrix3d b)
        {
            double[] x = a.Elements, y = b.Elements, r = new double[16];
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                    for (var k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        private static Matrix3d Basis(Vector3d x, Vector3d y, Vector3d z, Point3d origin) =>
            new Matrix3d(new[] { x.X, y.X, z.X, origin.X, x.Y, y.Y, z.Y, origin.Y, x.Z, y.Z, z.Z, origin.Z, 0, 0, 0, 1.0 });

        /// <summary>Translation, rotation about Z and scaling, in that order of application from the right.</summary>
        internal static Matrix3d BlockTransform(Point3d position, double rotation, Scale3d scale)
        {
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            return Basis(new Vector3d(c * scale.X, s * scale.X, 0), new Vector3d(-s * scale.Y, c * scale.Y, 0),
                new Vector3d(0, 0, scale.Z), position);
        }

        /// <summary>Maps the "from" coordinate system onto the "to" coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            var from = Basis(fromXAxis, fromYAxis, fromZAxis, fromOrigin);
            var to = Basis(toXAxis, toYAxis, toZAxis, toOrigin);
            return Multiply(to, from.Inverse());
        }

        private Matrix3d Inverse()
        {
            var m = Elements;
            double a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], h = m[9], i = m[10];
            var det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            if (Math.Abs(det) < 1e-12) throw new InvalidOperationException("The matrix cannot be inverted.");
            var r = new[]
            {
                (e * i - f * h) / det, (c * h - b * i) / det, (b * f - c * e) / det, 0,
                (f * g - d * i) / det, (a * i - c * g) / det, (c * d - a * f) / det, 0,
                (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det, 0,
                0, 0, 0, 1
            };
            for (var row = 0; row < 3; row++)
                r[row * 4 + 3] = -(r[row * 4] * m[3] + r[row * 4 + 1] * m[7] + r[row * 4 + 2] * m[11]);
            return new Matrix3d(r);
        }
    }
}
