/*
 * Describes how a target MEP curve sits beside a reference curve in plan, for horizontal
 * distribution. Lines, midpoint, side and angles are computed lazily from the location lines after
 * JustToZ0, and each is cached once it is non-null. CanDistribute accepts a target that is
 * parallel in plan and off the reference line. CanRotateToDistribute accepts a non-parallel target
 * within the angle tolerance; RotateAxis and RotationAngle then describe the turn about the target
 * midpoint that makes it parallel. CalculateExpectedOffset turns the previous curve's offset and
 * half width into the vector, along CurrentOffset, at which the target should sit.
 */
using System;
using Autodesk.Revit.DB;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;
using Braletor.Galrovio.Revit.Extensions;

namespace Galrovio.CAD.MEPCurveLayout.Others
{
    internal class MEPCurveDistributionData
    {
        private XYZ _currentOffset;
        private bool? _isTargetOnLeftSide;
        private Line _projectedReferenceLine;
        private Line _projectedTargetLine;
        private XYZ _projectedTargetMidPoint;
        private Line _referenceLine;
        private Line _rotateAxis;
        private double? _rotationAngle;
        private Line _targetLine;

        public MEPCurveDistributionData(MEPCurve referenceCurve, MEPCurve targetCurve, MEPCurveHorizontalDistributionOptions options)
        {
            ReferenceCurve = referenceCurve;
            TargetCurve = targetCurve;
            Options = options;
        }

        /// <summary>
        /// Vector from the foot of the perpendicular on the reference line to the target midpoint.
        /// It is computed only for a parallel target or for one whose plan endpoints coincide. The
        /// projection runs on the line that TemporaryUnbound passes to the callback, and the offset
        /// stays null if that projection fails. Example: a reference from (0,0) to (10,0) and a
        /// midpoint at (3,4) give the foot (3,0) and the offset (0,4).
        /// </summary>
        public XYZ CurrentOffset
        {
            get
            {
                if (_currentOffset == null && ProjectedReferenceLine != null)
                    if ((ProjectedTargetLine != null && ProjectedTargetLine.IsParalleledWith(ProjectedReferenceLine)) ||
                        ProjectedTargetLine == null)
                        if (ProjectedTargetMidPoint != null)
                            ProjectedReferenceLine?.TemporaryUnbound(unboundLine =>
                            {
                                var referenceProjectedXYZ = unboundLine?.Project(ProjectedTargetMidPoint)?.XYZPoint;
                                if (referenceProjectedXYZ == null)
                                    return;
                                _currentOffset = ProjectedTargetMidPoint.Subtract(referenceProjectedXYZ);
                            });

                return _currentOffset;
            }
        }

        /// <summary>
        /// The target is on the left when the Z of direction × offset is positive. With direction
        /// (1,0,0) and offset (0,4,0) the product is (0,0,4), so the result is true; an offset of
        /// (0,-4,0) gives false. The result is null when either input is missing.
        /// </summary>
        public bool? IsTargetOnLeftSide
        {
            get
            {
                if (!_isTargetOnLeftSide.HasValue)
                {
                    var direction = ProjectedReferenceLine?.Direction;
                    if (direction != null && CurrentOffset != null)
                        _isTargetOnLeftSide = direction.CrossProduct(CurrentOffset).Z > 0;
                }

                return _isTargetOnLeftSide;
            }
        }

        public MEPCurveHorizontalDistributionOptions Options { get; }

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

        public Line ProjectedTargetLine
        {
            get
            {
                if (_projectedTargetLine == null)
                {
                    var start = TargetLine?.GetEndPoint(0)?.JustToZ0();
                    if (start != null)
                    {
                        var end = TargetLine?.GetEndPoint(1)?.JustToZ0();
                        if (end != null && !start.IsAlmostEqualTo(end))
                            _projectedTargetLine = Line.CreateBound(start, end);
                    }
                }

                return _projectedTargetLine;
            }
        }

        /// <summary>
        /// Unlike ProjectedTargetLine, this point exists even when the target's plan endpoints
        /// coincide, so CurrentOffset and CanDistribute can still handle such a target.
        /// </summary>
        public XYZ ProjectedTargetMidPoint
        {
            get
            {
                if (_projectedTargetMidPoint == null)
                {
                    var start = TargetLine?.GetEndPoint(0)?.JustToZ0();
                    if (start != null)
                    {
                        var end = TargetLine?.GetEndPoint(1)?.JustToZ0();
                        if (end != null) _projectedTargetMidPoint = start.Add(end).Divide(2);
                    }
                }

                return _projectedTargetMidPoint;
            }
        }

        public MEPCurve ReferenceCurve { get; }

        public Line ReferenceLine => _referenceLine ?? (_referenceLine = (ReferenceCurve?.Location as LocationCurve)?.Curve as Line);

        /// <summary>
        /// Axis through the projected target midpoint along target × reference, negated when the
        /// angle exceeds 90 degrees. Turning by RotationAngle about it then brings the target onto
        /// the nearer of the reference direction and its opposite. Example: with reference (1,0,0)
        /// and a target at 3 degrees, target × reference points along -Z, and a 3 degree turn about
        /// it lands on (1,0,0).
        /// </summary>
        public Line RotateAxis
        {
            get
            {
                if (_rotateAxis == null && ProjectedReferenceLine != null && ProjectedTargetLine != null && !ProjectedTargetLine.IsParalleledWith(ProjectedReferenceLine))
                {
                    var referenceDirection = ProjectedReferenceLine.Direction;
                    if (referenceDirection != null)
                    {
                        var targetDirection = ProjectedTargetLine.Direction;
                        if (targetDirection != null)
                        {
                            var angle = targetDirection.AngleTo(referenceDirection);

                            var normal = targetDirection.CrossProduct(referenceDirection)?.Normalize();
                            if (normal != null && !normal.IsAlmostEqualTo(XYZ.Zero))
                            {
                                if (angle > Math.PI / 2)
                                    normal = normal.Negate();

                                if (ProjectedTargetMidPoint != null)
                                    _rotateAxis = Line.CreateUnbound(ProjectedTargetMidPoint, normal);
                            }
                        }
                    }
                }

                return _rotateAxis;
            }
        }

        /// <summary>
        /// The angle between the projected directions is folded into 0 to 90 degrees, so 177
        /// degrees becomes 3, because lying against the opposite direction is also parallel.
        /// </summary>
        public double? RotationAngle
        {
            get
            {
                if (!_rotationAngle.HasValue)
                    if (ProjectedReferenceLine != null && ProjectedTargetLine != null && !ProjectedTargetLine.IsParalleledWith(ProjectedReferenceLine))
                    {
                        var referenceDirection = ProjectedReferenceLine.Direction;
                        if (referenceDirection != null)
                        {
                            var targetDirection = ProjectedTargetLine.Direction;
                            if (targetDirection != null)
                            {
                                _rotationAngle = targetDirection.AngleTo(referenceDirection);
                                if (_rotationAngle > Math.PI / 2)
                                    _rotationAngle = Math.PI - _rotationAngle;
                            }
                        }
                    }

                return _rotationAngle;
            }
        }

        public MEPCurve TargetCurve { get; }

        public Line TargetLine => _targetLine ?? (_targetLine = (TargetCurve?.Location as LocationCurve)?.Curve as Line);

        /// <summary>
        /// offsetOfLastOne is the starting distance. CenterToCenter adds only the spacing, while
        /// InnerSideToInnerSide also adds halfWidthOfLastOne and this target's half width plus
        /// insulation. Example: offset 300, previous half width 50, spacing s, target width 80 and
        /// insulation 10 give 300 + s + 50 + 40 + 10.
        /// </summary>
        public XYZ CalculateExpectedOffset(double offsetOfLastOne, double halfWidthOfLastOne)
        {
            if (Options == null) return null;
            if (TargetCurve == null) return null;

            var offset = offsetOfLastOne;

            if (Options.ReferenceType == MEPCurveDistributionReferenceType.CenterToCenter)
            {
                offset += Options.GetInternalSpacing();
            }
            else if (Options.ReferenceType == MEPCurveDistributionReferenceType.InnerSideToInnerSide)
            {
                offset += Options.GetInternalSpacing() + halfWidthOfLastOne + TargetCurve.GetWidth()/2 + TargetCurve.GetInsulationThickness();
            }
            else
            {
                return null;
            }

            // The length is laid along CurrentOffset, so the target stays on the side it is on
            // now. The result is null when CurrentOffset is null.
            return CurrentOffset?.Normalize()?.Multiply(offset);
        }

        /// <summary>
        /// A target that is parallel in plan, or reduced to a point, qualifies only if it lies off
        /// the reference line; a collinear target has a zero offset and is rejected.
        /// </summary>
        public bool CanDistribute()
        {
            if (ReferenceCurve == null || TargetCurve == null)
                return false;

            if (ReferenceCurve.Id == TargetCurve.Id)
                return false;

            if (ProjectedReferenceLine == null)
                return false;

            if (ProjectedTargetLine != null && !ProjectedTargetLine.IsParalleledWith(ProjectedReferenceLine))
                return false;

            if (ProjectedTargetLine == null && ProjectedTargetMidPoint == null)
                return false;

            // The ?? true treats a null offset the same as a zero one, so both reject.
            if (CurrentOffset?.IsZeroLength() ?? true)
                return false;


            return true;
        }

        /// <summary>
        /// The angle is rounded to whole degrees before the comparison. With the default tolerance
        /// of 5, 4.6 degrees becomes 5 and passes, while 5.6 becomes 6 and fails. A disabled
        /// tolerance, null Options or a parallel target returns false.
        /// </summary>
        public bool CanRotateToDistribute()
        {
            if (ProjectedReferenceLine != null && ProjectedTargetLine != null && !ProjectedTargetLine.IsParalleledWith(ProjectedReferenceLine)
                && Options != null && Options.EnableParallelTolerance && RotationAngle.HasValue)
            {
                var angle = (int) Math.Round(RotationAngle.Value.RadToDeg());
                if (angle <= Options.ParallelToleranceAngle)
                    return true;
            }

            return false;
        }
    }
}
