/*
 * Saves and loads curve layout options as a JSON file under the content root folder, through one
 * storage object that is created on first use. Load falls back to default options when reading
 * fails or yields nothing, and both operations log errors instead of throwing. A second helper
 * converts horizontal distribution spacing from millimeters to internal units.
 */
using System;

using Braletor.Galrovio.Core.Folders;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Tools.Logger;
using Braletor.Galrovio.Tools.Storage;

namespace Galrovio.CAD.MEPCurveLayout.Options
{
    internal static class MEPCurveLayoutOptionsExtensions
    {
        /// <summary>
        /// Shared by Load and Store and cached for the rest of the process once the getter first
        /// builds it.
        /// </summary>
        static JsonFileStorage<MEPCurveLayoutOptions> _optionStorage;

        static JsonFileStorage<MEPCurveLayoutOptions> OptionsStorage
        { get
            {
                return _optionStorage ?? (_optionStorage =
                           new JsonFileStorage<MEPCurveLayoutOptions>(
                               System.IO.Path.Combine(ContentFolder.Default.RootPath, "curve_layout_options.json"), null));
            }
        }

        public static MEPCurveLayoutOptions Load()
        {
            try
            {
                // A null read result becomes default options, so callers never receive null.
                return  OptionsStorage?.Read() ?? new MEPCurveLayoutOptions();
            }
            catch (Exception e)
            {
                // The exception is logged, not rethrown, and defaults are returned instead.
                LogBroadcaster.Broadcaster.Error($"fail to load MEPCurveLayoutOptions. {e}");
                return new MEPCurveLayoutOptions();
            }
        }
        
        public static void Store(this MEPCurveLayoutOptions options)
        {
            try
            {
                OptionsStorage?.Store(options);
            }
            catch (Exception  e)
            {
                // A failed write is only logged, so the caller cannot tell that the options were
                // not saved.
                LogBroadcaster.Broadcaster.Error($"fail to store MEPCurveLayoutOptions. {e}");
            }
        }
    }

    internal static class MEPCurveHorizontalDistributionOptionsExtension
    {
        public static double GetInternalSpacing(this MEPCurveHorizontalDistributionOptions distributionOptions)
        {
            // Null options give a spacing of zero rather than an exception.
            if (distributionOptions == null)
            {
                return 0.0;
            }

            return ((double)distributionOptions.Spacing).MillimeterToInternal();
        }
    }
}
