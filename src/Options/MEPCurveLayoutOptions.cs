/*
 * Holds the settings for the layout command, which Newtonsoft.Json fills from the camelCase keys
 * given on each property. A key missing from the JSON keeps the initializer default shown here.
 * Nested option objects are created up front, so a new instance has no null sub-options, though
 * JSON with an explicit null can still set them to null.
 */
using Galrovio.CAD.MEPCurveLayout.Enums;
using Newtonsoft.Json;

namespace Galrovio.CAD.MEPCurveLayout.Options
{
    [JsonObject]
    public class MEPCurveLayoutOptions
    {
        [JsonProperty(PropertyName = "horizontalDistributionOptions")]
        public MEPCurveHorizontalDistributionOptions HorizontalDistributionOptions { get; set; } = new MEPCurveHorizontalDistributionOptions();

        [JsonProperty(PropertyName = "layoutType")]
        public MEPCurveLayoutType LayoutType { get; set; } = MEPCurveLayoutType.HorizontalDistribution;

        [JsonProperty(PropertyName = "selectionPattern")]
        public SelectionPattern SelectionPattern { get; set; } = SelectionPattern.ByRect;

        [JsonProperty(PropertyName = "verticalAlignmentOptions")]
        public MEPCurveVerticalAlignmentOptions VerticalAlignmentOptions { get; set; } = new MEPCurveVerticalAlignmentOptions();
    }

    [JsonObject]
    public class MEPCurveHorizontalDistributionOptions
    {
        /// <summary>
        /// MEPCurveDistributionData compares ParallelToleranceAngle against the rotation angle
        /// rounded to whole degrees. The default of 5 lets curves up to about 5 degrees off
        /// parallel be rotated, and only while this flag is true.
        /// </summary>
        [JsonProperty(PropertyName = "enableParallelTolerance")]
        public bool EnableParallelTolerance { get; set; } = true;

        [JsonProperty(PropertyName = "parallelToleranceAngle")]
        public int ParallelToleranceAngle { get; set; } = 5;

        /// <summary>
        /// InnerSideToInnerSide also adds both half widths and insulation to the spacing, while
        /// CenterToCenter adds the spacing alone. Any other value makes CalculateExpectedOffset
        /// return null.
        /// </summary>
        [JsonProperty(PropertyName = "referenceType")]
        public MEPCurveDistributionReferenceType ReferenceType { get; set; } = MEPCurveDistributionReferenceType.InnerSideToInnerSide;

        [JsonProperty(PropertyName = "spacing")]
        public int Spacing { get; set; } = 100;
    }

    [JsonObject]
    public class MEPCurveVerticalAlignmentOptions
    {
        [JsonProperty(PropertyName = "alignment")]
        public MEPCurveVerticalAlignmentType AlignmentType { get; set; } = MEPCurveVerticalAlignmentType.Top;
    }
}
