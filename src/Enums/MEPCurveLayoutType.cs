/*
 * Names the two layout operations and turns each into a display label, with an empty string for
 * Invalid or any undefined value.
 */
using System;

namespace Galrovio.CAD.MEPCurveLayout.Enums
{
    public enum MEPCurveLayoutType
    {
        /// <summary>
        /// Set to zero, so a default-initialized layout type is Invalid and displays as empty.
        /// </summary>
        Invalid=0,
        /// <summary>
        /// 水平分布
        /// </summary>
        HorizontalDistribution,
        /// <summary>
        /// 上下对齐
        /// </summary>
        VerticalAlignment
    }

    internal static class MEPCurveLayoutTypeExtensions
    {
        public static String AsString( this MEPCurveLayoutType mepCurveLayoutType)
        {
            switch(mepCurveLayoutType)
            {
                case MEPCurveLayoutType.HorizontalDistribution: return "水平分布";
                case MEPCurveLayoutType.VerticalAlignment:return "上下对齐";
                default:return String.Empty;
            }
        }
    }
}
