using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;
using Galrovio.CAD.MEPCurveLayout.Others;
using Xunit;

namespace Galrovio.CAD.MEPCurveLayout.Tests
{
    // Units are Revit's: feet and radians. The reference runs along +X, so +Y is its left side.
    public class HorizontalDistributionTests
    {
        /// <summary>
        /// One foot is 304.8 mm, so this is a millimetre in feet. 100 * Millimeter is about 0.328
        /// ft, the spacing the assertions below expect from default options.
        /// </summary>
        private const double Millimeter = 1 / 304.8;
        private readonly Document _document = new Document();
        private readonly MEPCurveHorizontalDistributionOptions _options = new MEPCurveHorizontalDistributionOptions();
        private readonly MEPCurve _reference;

        public HorizontalDistributionTests()
        {
            // The reference's half width with insulation is 0.25 + 0.1 = 0.35. That is the
            // lastHalfWidth the first target is placed from.
            _reference = Pipe(new XYZ(0, 0, 3), new XYZ(20, 0, 3), 0.5);
            _reference.InsulationThickness = 0.1;
        }

        /// <summary>
        /// Spacing is measured between outer faces, insulation included. The pipe lands at 0.35 +
        /// 0.328 + 0.2 ≈ 0.878. The duct, with half width 0.5 + 0.05, then lands at 0.878 + 0.2 +
        /// 0.328 + 0.55 ≈ 1.956.
        /// </summary>
        [Fact]
        public void DistributingMovesEachTargetWallToWallFromTheOneBefore()
        {
            // This pipe sits higher than the reference, and the duct below runs the other way.
            // Only the Y offsets are asserted.
            var near = Pipe(new XYZ(2, 1, 5), new XYZ(8, 1, 5), 0.4);
            var far = _document.Add(new Duct(Line.CreateBound(new XYZ(8, 6, 3), new XYZ(2, 6, 3)), 1.0, 0.5));
            far.InsulationThickness = 0.05;

            var nearOffset = Distribute(near, 0, 0.25 + 0.1);
            Distribute(far, nearOffset, 0.2);

            Assert.Equal(0.35 + 100 * Millimeter + 0.2, Data(near).CurrentOffset.Y, 9);
            Assert.Equal(Data(near).CurrentOffset.Y + 0.2 + 100 * Millimeter + 0.5 + 0.05, Data(far).CurrentOffset.Y, 9);
        }

        /// <summary>
        /// The side follows where the target lies, not which way it runs. The second pipe runs
        /// backwards and is still on the right.
        /// </summary>
        [Fact]
        public void TargetsLieOnTheLeftOrRightSideOfTheReference()
        {
            Assert.True(Data(Pipe(new XYZ(2, 2, 3), new XYZ(8, 2, 3), 0.4)).IsTargetOnLeftSide);
            Assert.False(Data(Pipe(new XYZ(8, -2, 3), new XYZ(2, -2, 3), 0.4)).IsTargetOnLeftSide);
        }

        /// <summary>
        /// Centre to centre ignores both half widths, so the target goes to -(1.0 + 0.328). The
        /// value is negative because the target lies on the right. An Invalid reference type gives
        /// no offset at all.
        /// </summary>
        [Fact]
        public void ExpectedOffsetCountsTheSpacingCentreToCentre()
        {
            _options.ReferenceType = MEPCurveDistributionReferenceType.CenterToCenter;
            var right = Data(Pipe(new XYZ(2, -3, 3), new XYZ(8, -3, 3), 0.4));

            var offset = right.CalculateExpectedOffset(1.0, 0.5);

            Assert.True(offset.IsAlmostEqualTo(new XYZ(0, -(1.0 + 100 * Millimeter), 0)));
            _options.ReferenceType = MEPCurveDistributionReferenceType.Invalid;
            Assert.Null(right.CalculateExpectedOffset(1.0, 0.5));
        }

        /// <summary>
        /// A target collinear with the reference, even past its end, has no side to move to. A
        /// vertical target has no projected line, yet its offset is still taken in plan with Z
        /// dropped: (0, 2, 0).
        /// </summary>
        [Fact]
        public void ATargetOnTheReferenceLineCannotBeDistributedButAVerticalOneCan()
        {
            Assert.False(Data(Pipe(new XYZ(25, 0, 3), new XYZ(30, 0, 3), 0.4)).CanDistribute());

            var vertical = Data(Pipe(new XYZ(5, 2, 0), new XYZ(5, 2, 10), 0.4));
            Assert.Null(vertical.ProjectedTargetLine);
            Assert.True(vertical.CanDistribute());
            Assert.True(vertical.CurrentOffset.IsAlmostEqualTo(new XYZ(0, 2, 0)));
        }

        /// <summary>
        /// 3° lies within the default tolerance and 10° outside it. Rotating by RotationAngle about
        /// RotateAxis makes the target parallel, and it can then be distributed.
        /// </summary>
        [Fact]
        public void ATargetWithinTheToleranceAngleIsTurnedParallel()
        {
            var turned = Data(Pipe(new XYZ(0, 2, 3), new XYZ(10 * Math.Cos(Deg(3)), 2 + 10 * Math.Sin(Deg(3)), 3), 0.4));
            var tooFar = Data(Pipe(new XYZ(0, 2, 3), new XYZ(10 * Math.Cos(Deg(10)), 2 + 10 * Math.Sin(Deg(10)), 3), 0.4));

            Assert.False(turned.CanDistribute());
            Assert.True(turned.CanRotateToDistribute());
            Assert.Equal(Deg(3), turned.RotationAngle.Value, 9);
            Assert.False(tooFar.CanRotateToDistribute());

            ElementTransformUtils.RotateElement(_document, turned.TargetCurve.Id, turned.RotateAxis, turned.RotationAngle.Value);
            Assert.True(Data(turned.TargetCurve).CanDistribute());

            // With the tolerance turned off, no rotation is offered.
            _options.EnableParallelTolerance = false;
            Assert.False(Data(tooFar.TargetCurve).CanRotateToDistribute());
        }

        private static double Deg(double degrees) => degrees * Math.PI / 180;

        private MEPCurve Pipe(XYZ start, XYZ end, double diameter) =>
            _document.Add(new Pipe(Line.CreateBound(start, end), diameter));

        private MEPCurveDistributionData Data(MEPCurve target) => new MEPCurveDistributionData(_reference, target, _options);

        // as the command does for each target of one side, nearest first
        private double Distribute(MEPCurve target, double lastOffset, double lastHalfWidth)
        {
            var data = Data(target);
            Assert.True(data.CanDistribute());
            var expected = data.CalculateExpectedOffset(lastOffset, lastHalfWidth);
            // Moving by the difference puts the target exactly at the expected offset, wherever it
            // started.
            ElementTransformUtils.MoveElement(_document, target.Id, expected.Subtract(data.CurrentOffset));
            // The length is unsigned and is fed to the next call as lastOffset. That holds here
            // because both targets lie on the left.
            return expected.GetLength();
        }
    }

    public class VerticalAlignmentTests
    {
        private readonly Document _document = new Document();
        private readonly MEPCurve _reference;

        public VerticalAlignmentTests()
        {
            // With insulation, the outer top is 10 + 0.5 + 0.1 = 10.6 and the outer bottom is 9.4.
            _reference = Duct(new XYZ(0, 0, 10), new XYZ(20, 0, 10), 1.0);
            _reference.InsulationThickness = 0.1;
        }

        /// <summary>
        /// The target has half height 0.2 and no insulation, and it meets the reference's outer
        /// face. Top puts its centre at 10.6 - 0.2 = 10.4, and Bottom puts it at 9.4 + 0.2 = 9.6.
        /// </summary>
        [Theory]
        [InlineData(MEPCurveVerticalAlignmentType.Top, 10 + 0.6 - 0.2)]
        [InlineData(MEPCurveVerticalAlignmentType.Center, 10)]
        [InlineData(MEPCurveVerticalAlignmentType.Bottom, 10 - 0.6 + 0.2)]
        public void AlignmentMovesTheTargetToMeetTheReference(MEPCurveVerticalAlignmentType alignmentType, double expectedZ)
        {
            var target = Duct(new XYZ(2, 3, 6), new XYZ(8, 3, 6), 0.4);
            var data = new MEPCurveAlignmentData(_reference, target, new MEPCurveVerticalAlignmentOptions { AlignmentType = alignmentType });

            Assert.True(data.CanAlign());
            // The whole translation is applied, yet the end point's X and Y must come out
            // unchanged. Only Z moves.
            ElementTransformUtils.MoveElement(_document, target.Id, data.Translation);

            var line = (Line)((LocationCurve)target.Location).Curve;
            Assert.True(line.GetEndPoint(0).IsAlmostEqualTo(new XYZ(2, 3, expectedZ)));
        }

        /// <summary>
        /// The target rises from 6 to 7, so no single vertical move can bring it level with the
        /// reference.
        /// </summary>
        [Fact]
        public void ASlopedTargetBesideALevelReferenceCannotBeAligned()
        {
            var sloped = Duct(new XYZ(2, 3, 6), new XYZ(8, 3, 7), 0.4);

            Assert.False(new MEPCurveAlignmentData(_reference, sloped, new MEPCurveVerticalAlignmentOptions()).CanAlign());
        }

        private MEPCurve Duct(XYZ start, XYZ end, double height) =>
            _document.Add(new Duct(Line.CreateBound(start, end), 1.0, height));
    }
}
