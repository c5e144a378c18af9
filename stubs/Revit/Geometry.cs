// Stand-in for Autodesk Revit's geometry API (Autodesk.Revit.DB): plain vector math in Revit's units (feet, radians).
// Written for this plug-in from what it calls; not Autodesk's code.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        private const double Tolerance = 1e-9;

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double GetLength() => Math.Sqrt(DotProduct(this));

        public XYZ Normalize()
        {
            var length = GetLength();
            return length == 0 ? Zero : Divide(length);
        }

        /// <summary>The angle to another vector, in [0, π].</summary>
        public double AngleTo(XYZ source) =>
            Math.Acos(Math.Max(-1, Math.Min(1, Normalize().DotProduct(source.Normalize()))));

        public bool IsAlmostEqualTo(XYZ source) => Subtract(source).GetLength() < Tolerance;
        public bool IsZeroLength() => GetLength() < Tolerance;
    }

    public abstract class Curve
    {
    }

    public class Line : Curve
    {
        private readonly XYZ _end;

        private Line(XYZ origin, XYZ direction, XYZ end)
        {
            Origin = origin;
            Direction = direction;
            _end = end;
        }

        public XYZ Origin { get; }
        public XYZ Direction { get; }

        /// <summary>
        /// Here two equal endpoints give a line with a zero direction, while Revit's CreateBound
        /// throws when the endpoints are closer than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) =>
            new Line(endpoint1, endpoint2.Subtract(endpoint1).Normalize(), endpoint2);

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction.Normalize(), null);

        /// <summary>
        /// Any index other than 0 gives the end point here, while Revit throws for an index other
        /// than 0 or 1.
        /// </summary>
        public XYZ GetEndPoint(int index) =>
            _end == null ? throw new Exceptions.InvalidOperationException("The curve is unbound.")
            : index == 0 ? Origin : _end;

        /// <summary>The nearest point of the line: of the segment when bound, of the infinite line when unbound.</summary>
        public IntersectionResult Project(XYZ point)
        {
            var parameter = point.Subtract(Origin).DotProduct(Direction);
            if (_end != null)
            {
                parameter = Math.Max(0, Math.Min(_end.Subtract(Origin).GetLength(), parameter));
            }
            // Only the point is filled in here; Revit's result also carries the parameter and the
            // distance.
            return new IntersectionResult(Origin.Add(Direction.Multiply(parameter)));
        }
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; }
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal;
            Origin = origin;
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal.Normalize(), origin);
    }

    public class Transform
    {
        private readonly XYZ _axis;
        private readonly double _angle;

        private Transform(XYZ axis, double angle)
        {
            _axis = axis;
            _angle = angle;
        }

        /// <summary>A rotation about an axis through the origin, counter-clockwise seen from the axis' tip.</summary>
        public static Transform CreateRotation(XYZ axis, double angle) => new Transform(axis.Normalize(), angle);

        public XYZ OfVector(XYZ vec)
        {
            var cos = Math.Cos(_angle);
            return vec.Multiply(cos)
                      .Add(_axis.CrossProduct(vec).Multiply(Math.Sin(_angle)))
                      .Add(_axis.Multiply(_axis.DotProduct(vec) * (1 - cos)));
        }
    }
}
