/*
 * Checks that layout options survive a round trip through their JSON file under the content
 * folder, and that the feedback wrapper writes them out as display texts. Both tests build the
 * same options through ChangedOptions. Results are compared by their serialized JSON, so whole
 * object graphs are compared by value rather than by reference.
 */
using System.IO;
using Braletor.Galrovio.Core.Folders;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Galrovio.CAD.MEPCurveLayout.Tests
{
    public class OptionsTests
    {
        // the options' storage keeps the path it first sees, so every test here shares one data folder
        private static readonly string DataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Store is expected to write this file under the content root, and the first test asserts
        /// that it exists.
        /// </summary>
        private static readonly string OptionsFile = Path.Combine(DataFolder, "curve_layout_options.json");

        public OptionsTests()
        {
            // xUnit runs this constructor before each test, so the root is set before any Store or
            // Load call.
            ContentFolder.Default.RootPath = DataFolder;
        }

        [Fact]
        public void StoredOptionsLoadBackAndABrokenFileLoadsTheDefaults()
        {
            var options = ChangedOptions();

            // Load takes no argument and reads back whatever Store last wrote to the shared
            // folder.
            options.Store();
            var loaded = MEPCurveLayoutOptionsExtensions.Load();

            Assert.True(File.Exists(OptionsFile));
            Assert.Equal(JsonConvert.SerializeObject(options), JsonConvert.SerializeObject(loaded));

            // This leaves a truncated JSON object that cannot be parsed. Load must then return a
            // fresh default MEPCurveLayoutOptions instead of throwing.
            File.WriteAllText(OptionsFile, "{ \"layoutType\": ");
            Assert.Equal(JsonConvert.SerializeObject(new MEPCurveLayoutOptions()),
                         JsonConvert.SerializeObject(MEPCurveLayoutOptionsExtensions.Load()));
        }

        [Fact]
        public void FeedbackCarriesTheOptionsUnderItsJsonNamesAsTexts()
        {
            // Parsing into a JObject lets each value be looked up by its JSON property name, such
            // as layoutType, rather than its C# name.
            var feedback = JObject.Parse(JsonConvert.SerializeObject(new MEPCurveLayoutCommandFeedbackOptions(ChangedOptions())));

            Assert.Equal("上下对齐", (string)feedback["layoutType"]);
            Assert.Equal("点选", (string)feedback["selectionPattern"]);
            Assert.Equal("底部对齐", (string)feedback["verticalAlignmentOptions"]["alignment"]);
            var distribution = feedback["horizontalDistributionOptions"];
            Assert.Equal("按管中线分布", (string)distribution["referenceType"]);
            // The numbers and the flag pass through unchanged, so 250, false and 8 match
            // ChangedOptions.
            Assert.Equal(250, (int)distribution["spacing"]);
            Assert.False((bool)distribution["enableParallelTolerance"]);
            Assert.Equal(8, (int)distribution["parallelToleranceAngle"]);
        }

        /// <summary>
        /// The nested initializers set properties on the instances the getters already return
        /// rather than replacing them.
        /// </summary>
        private static MEPCurveLayoutOptions ChangedOptions() => new MEPCurveLayoutOptions
        {
            LayoutType = MEPCurveLayoutType.VerticalAlignment,
            SelectionPattern = SelectionPattern.ByPoint,
            VerticalAlignmentOptions = { AlignmentType = MEPCurveVerticalAlignmentType.Bottom },
            HorizontalDistributionOptions =
            {
                ReferenceType = MEPCurveDistributionReferenceType.CenterToCenter,
                Spacing = 250,
                EnableParallelTolerance = false,
                ParallelToleranceAngle = 8
            }
        };
    }
}
