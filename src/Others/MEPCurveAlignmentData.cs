/*
 * Computes the move along the reference's up direction that lines up a target MEP curve with a
 * reference curve at their centers, tops or bottoms. Geometry is derived lazily and cached in the
 * private fields: the two location lines, then a plane through the reference midpoint whose normal
 * is the reference's upward perpendicular, then the translation. CanAlign runs these properties in
 * turn and fails on any missing piece, on identical elements, or when the target is not parallel
 * to that plane. Translation then gives the vector to move the target by. Only non-null results
 * are cached, so a failed lookup is recomputed on every access.
 */
using System;
using Autodesk.Revit.DB;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

using Braletor.Galrovio.Revit.Extensions;

namespace Galrovio.CAD.MEPCurveLayout.Others
{
    internal class MEPCurveAlignmentData
    {
        private Line _projectedReferenceLine;
        private Line _referenceLine;
        private Plane _referencePlane;
        private Line _targetLine;
        private XYZ _translation;

        public MEPCurveAlignmentData(MEPCurve referenceCurve, MEPCurve targetCurve, MEPCurveVerticalAlignmentOptions alignOptions)
        {
            ReferenceCurve = referenceCurve;
            TargetCurve = targetCurve;
            AlignOptions = alignOptions;
        }

        public MEPCurveVerticalAlignmentOptions AlignOptions { get; }

        /// <summary>
        /// Bound line between the reference endpoints after JustToZ0. It stays null without a
        /// straight reference, or when the two mapped endpoints coincide, because a bound line
        /// needs distinct ends. Here it only serves as a gate in CanAlign.
        /// </summary>
        public Line ProjectedReferenceLine
        {
            get
            {
                if (_projectedReferenceLine == null)
                {
                    var start = ReferenceLine?.GetEndPoint(0)?.JustToZ0();
                    if (start != null)
                    {
                        var end = ReferenceLine?.GetEndPoint(1)?.JustToZ0();
                        if (end != null && !start.IsAlmostEqualTo(end))
                            _projectedReferenceLine = Line.CreateBound(start, end);
                    }
                }

                return _projectedReferenceLine;
            }
        }

        public MEPCurve ReferenceCurve { get; }

        /// <summary>
        /// Only a straight location curve qualifies; an arc or a point location leaves this null.
        /// </summary>
        public Line ReferenceLine => _referenceLine ?? (_referenceLine = (ReferenceCurve?.Location as LocationCurve)?.Curve as Line);

        public Plane ReferencePlane
        {
            get
            {
                if (_referencePlane == null)
                {
                    var referenceDirection = ReferenceLine?.Direction;
                    if (referenceDirection != null)
                    {
                        // Rotating the direction a quarter turn about direction × Z gives the
                        // perpendicular in the vertical plane that contains the line. For example,
                        // direction (1,0,0) gives axis (0,-1,0) and normal (0,0,1). A vertical
                        // reference makes the cross product zero, so the plane stays null.
                        var axis = referenceDirection.CrossProduct(XYZ.BasisZ);
                        if (axis != null && !axis.IsAlmostEqualTo(XYZ.Zero))
                        {
                            var normal = Transform.CreateRotation(axis, Math.PI / 2)
                                ?.OfVector(referenceDirection)
                                ?.Normalize();

                            if (normal != null && !normal.IsAlmostEqualTo(XYZ.Zero))
                            {
                                // Keeps the normal pointing upward whichever way the line was
                                // drawn, so Top always refers to the higher side.
                                if (normal.Z < 0) normal = normal.Negate();

                                var midPoint = ReferenceLine.GetEndPoint(0)?.Add(ReferenceLine.GetEndPoint(1))?.Divide(2);
                                if (midPoint != null) _referencePlane = PlaneExtensions.Create(midPoint, normal);
                            }
                        }
                    }
                }

                return _referencePlane;
            }
        }

        public MEPCurve TargetCurve { get; }

        public Line TargetLine => _targetLine ?? (_targetLine = (TargetCurve?.Location as LocationCurve)?.Curve as Line);

        public XYZ Translation => _translation ?? (_translation = CalculateTranslation());

        public bool CanAlign()
        {
            if (ReferenceCurve == null || TargetCurve == null)
                return false;

            if (ReferenceCurve.Id == TargetCurve.Id)
                return false;

            if (ProjectedReferenceLine == null)
                return false;

            if (ReferenceLine == null || TargetLine == null)
                return false;

            if (ReferencePlane == null)
                return false;

            var normal = ReferencePlane.Normal;
            if (normal == null)
                return false;

            var targetDirection = TargetLine.Direction;
            // The target must be perpendicular to the normal, that is, parallel to the reference
            // plane; only then does one shift along the normal line it up over its whole length.
            if (targetDirection == null || !targetDirection.IsPerpendicularWith(normal))
                return false;

            if (Translation == null)
                return false;

            return true;
        }

        /// <summary>
        /// The target midpoint is projected onto the plane through the reference midpoint, so the
        /// result lies only along z and never moves the target sideways. Half heights include
        /// insulation thickness, so Top and Bottom match the outer faces.
        /// </summary>
        private XYZ CalculateTranslation()
        {
            if (ReferenceCurve == null || TargetCurve == null)
                return null;

            var z = ReferencePlane?.Normal?.Normalize();
            if (z == null)
                return null;

            if (z.Z < 0) z = z.Negate();

            if (!(ReferenceLine?.GetEndPoint(0)?.Add(ReferenceLine?.GetEndPoint(1))?.Divide(2) is XYZ referenceMiddle))
                return null;

            if (!(PlaneExtensions.Create(referenceMiddle, z) is Plane plane)) return null;

            if (!(TargetLine?.GetEndPoint(0)?.Add(TargetLine?.GetEndPoint(1))?.Divide(2) is XYZ targetMiddle))
                return null;

            if (plane.Project(targetMiddle) is XYZ projectedTargetMiddle)
            {
                var targetPoint = targetMiddle;
                var referencePoint = projectedTargetMiddle;

                var refHalfHeight = ReferenceCurve.GetHeight()/2 + ReferenceCurve.GetInsulationThickness();
                var targetHalfHeight = TargetCurve.GetHeight()/2 + TargetCurve.GetInsulationThickness();

                // Example: take z=(0,0,1), reference midpoint at Z 10 with height 2, target
                // midpoint at Z 4 with height 1, and no insulation. Center gives (0,0,6). Top
                // compares 11 with 4.5 and gives (0,0,6.5). Bottom compares 9 with 3.5 and gives
                // (0,0,5.5).
                switch (AlignOptions?.AlignmentType)
                {
                    case MEPCurveVerticalAlignmentType.Center:
                        break;

                    case MEPCurveVerticalAlignmentType.Top:
                        targetPoint = targetPoint.Add(z.Multiply(targetHalfHeight));
                        referencePoint = referencePoint.Add(z.Multiply(refHalfHeight));
                        break;

                    case MEPCurveVerticalAlignmentType.Bottom:
                        targetPoint = targetPoint.Subtract(z.Multiply(targetHalfHeight));
                        referencePoint = referencePoint.Subtract(z.Multiply(refHalfHeight));
                        break;

                    // A null AlignOptions or any other alignment type yields no translation, which
                    // makes CanAlign return false.
                    default:
                        return null;
                }

                return referencePoint.Subtract(targetPoint);
            }

            return null;
        }
    }
}
