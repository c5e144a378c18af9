/*
 * Builds a flat, serializable snapshot of the layout options for feedback reporting. Enum values
 * are turned into strings with AsString, and numbers and flags are copied under the same JSON and
 * data-contract keys that the options classes use. The top-level constructor always creates both
 * nested feedback objects and hands each its matching sub-options. A null options object or null
 * sub-options therefore still gives a complete object graph, with null strings, -1 integers and a
 * false flag.
 */
using System.Runtime.Serialization;
using Braletor.Galrovio.Revit.Plugin.Feedback;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Newtonsoft.Json;

namespace Galrovio.CAD.MEPCurveLayout.Options
{
    [JsonObject]
    [DataContract]
    public class MEPCurveLayoutCommandFeedbackOptions : CadCommandFeedbackOptionsBase
    {
        /// <summary>
        /// Accepts null: every read goes through ?., so with null options LayoutType and
        /// SelectionPattern become null. The two nested objects are still built and apply their own
        /// null handling.
        /// </summary>
        public MEPCurveLayoutCommandFeedbackOptions(MEPCurveLayoutOptions options)
        {
            LayoutType = options?.LayoutType.AsString();
            HorizontalDistributionOptions = new MEPCurveHorizontalDistributionFeedbackOptions(options?.HorizontalDistributionOptions);
            VerticalAlignmentOptions = new MEPCurveVerticalAlignmentFeedbackOptions(options?.VerticalAlignmentOptions);
            SelectionPattern = options?.SelectionPattern.AsString();
        }

        [JsonProperty(PropertyName = "horizontalDistributionOptions")]
        [DataMember(Name = "horizontalDistributionOptions")]
        public MEPCurveHorizontalDistributionFeedbackOptions HorizontalDistributionOptions { get; set; }

        [JsonProperty(PropertyName = "layoutType")]
        [DataMember(Name = "layoutType")]
        public string LayoutType { get; set; }

        [JsonProperty(PropertyName = "selectionPattern")]
        [DataMember(Name = "selectionPattern")]
        public string SelectionPattern { get; set; }

        [JsonProperty(PropertyName = "verticalAlignmentOptions")]
        [DataMember(Name = "verticalAlignmentOptions")]
        public MEPCurveVerticalAlignmentFeedbackOptions VerticalAlignmentOptions { get; set; }
    }

    [JsonObject]
    [DataContract]
    public class MEPCurveHorizontalDistributionFeedbackOptions
    {
        public MEPCurveHorizontalDistributionFeedbackOptions(MEPCurveHorizontalDistributionOptions options)
        {
            // With null options, Spacing and ParallelToleranceAngle are reported as -1,
            // EnableParallelTolerance as false and ReferenceType as null, rather than the option
            // defaults of 100, 5 and true.
            Spacing = options?.Spacing ?? -1;
            EnableParallelTolerance = options?.EnableParallelTolerance ?? false;
            ParallelToleranceAngle = options?.ParallelToleranceAngle ?? -1;
            ReferenceType = options?.ReferenceType.AsString();
        }

        [JsonProperty(PropertyName = "enableParallelTolerance")]
        [DataMember(Name = "enableParallelTolerance")]
        public bool EnableParallelTolerance { get; set; }

        [JsonProperty(PropertyName = "parallelToleranceAngle")]
        [DataMember(Name = "parallelToleranceAngle")]
        public int ParallelToleranceAngle { get; set; }

        [JsonProperty(PropertyName = "referenceType")]
        [DataMember(Name = "referenceType")]
        public string ReferenceType { get; set; }

        [JsonProperty(PropertyName = "spacing")]
        [DataMember(Name = "spacing")]
        public int Spacing { get; set; }
    }

    [JsonObject]
    [DataContract]
    public class MEPCurveVerticalAlignmentFeedbackOptions
    {
        public MEPCurveVerticalAlignmentFeedbackOptions(MEPCurveVerticalAlignmentOptions options)
        {
            AlignmentType = options?.AlignmentType.AsString();
        }

        /// <summary>
        /// The key is "alignment", not "alignmentType", which matches the JSON key of
        /// MEPCurveVerticalAlignmentOptions.AlignmentType.
        /// </summary>
        [JsonProperty(PropertyName = "alignment")]
        [DataMember(Name = "alignment")]
        public string AlignmentType { get; set; }
    }
}
