/*
 * Defines how spacing between curves is measured and maps each real choice to a display label.
 * Invalid, and any integer cast to the enum that matches no member, falls to the default branch
 * and gets an empty string.
 */
using System;

namespace Galrovio.CAD.MEPCurveLayout.Enums
{
    /// <summary>
    /// 管线分布参考类型
    /// </summary>
    public enum MEPCurveDistributionReferenceType
    {
        /// <summary>
        /// Zero is the default value for an unassigned field, so an unset reference type reads as
        /// Invalid.
        /// </summary>
        Invalid=0,
        /// <summary>
        /// 两端都按管线内壁
        /// </summary>
        InnerSideToInnerSide,
        /// <summary>
        /// 两端都按管线中心
        /// </summary>
        CenterToCenter
    }

    internal static class MEPCurveDistributionReferenceTypeExtensions
    {
        public static String AsString(this MEPCurveDistributionReferenceType mepCurveDistributionReferenceType)
        {
            switch (mepCurveDistributionReferenceType)
            {
                case MEPCurveDistributionReferenceType.InnerSideToInnerSide: return "按管外壁分布";
                case MEPCurveDistributionReferenceType.CenterToCenter: return "按管中线分布";
                default: return String.Empty;
            }
        }
    }
}
