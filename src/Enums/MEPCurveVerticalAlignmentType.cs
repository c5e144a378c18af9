/*
 * Lists the vertical alignment choices. AsString gives a label for Top, Center and Bottom and an
 * empty string for anything else.
 */
using System;

namespace Galrovio.CAD.MEPCurveLayout.Enums
{
    public enum MEPCurveVerticalAlignmentType
    {
        /// <summary>
        /// Being zero, Invalid is what an unassigned field holds, and it maps to an empty label.
        /// </summary>
        Invalid=0,
        Top,
        Center,
        Bottom
    }

    internal static class MEPCurveVerticalAlignmentTypeExtensions
    {
        public static String AsString( this MEPCurveVerticalAlignmentType mepCurveVerticalAlignmentType)
        {
            switch(mepCurveVerticalAlignmentType)
            {
                case MEPCurveVerticalAlignmentType.Top:return "顶部对齐";
                case MEPCurveVerticalAlignmentType.Center:return "中心对齐";
                case MEPCurveVerticalAlignmentType.Bottom:return "底部对齐";
                default:return String.Empty;
            }
        }
    }
}
