/*
 * Lists the two picking modes, rectangle or point, and gives each a display label. Every other
 * value, including Invalid, yields an empty string.
 */
using System;

namespace Galrovio.CAD.MEPCurveLayout.Enums
{
    public enum SelectionPattern
    {
        /// <summary>
        /// Zero, so an unset selection pattern is Invalid.
        /// </summary>
        Invalid=0,
        /// <summary>
        /// 框选
        /// </summary>
        ByRect,
        /// <summary>
        /// 点选
        /// </summary>
        ByPoint
    }

    internal static class SelectionModeExtensions
    {
        public static String AsString( this SelectionPattern selectionPattern)
        {
            switch(selectionPattern)
            {
                case SelectionPattern.ByRect:return "框选";
                case SelectionPattern.ByPoint:return "点选";
                default:return String.Empty;
            }
        }
    }
}
