/*
 * Serves the two ribbon icons as Bitmaps read from PNGs embedded in the assembly, found by
 * namespace and property name, building a fresh Bitmap on every property read.
 */
using System.Drawing;

namespace Galrovio.CAD.MEPCurveLayout.Properties
{
    /// <summary>The ribbon button's icons, embedded beside this file (blank placeholders).</summary>
    internal static class Resources
    {
        internal static Bitmap icon_cad_curve_layout => Load(nameof(icon_cad_curve_layout));

        internal static Bitmap icon_cad_curve_layout_new => Load(nameof(icon_cad_curve_layout_new));

        private static Bitmap Load(string name) =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream($"{typeof(Resources).Namespace}.{name}.png"));
    }
}
