/*
 * A single vertical alignment choice whose check is not stored but read from the options: it is
 * checked exactly when the options hold its alignment type. Checking it writes that type, and
 * unchecking it while it is current writes Invalid so no alignment is chosen; either change raises
 * PropertyChanged and CheckedChanged, and a set that would not alter the options does nothing.
 * Without options it reads unchecked and ignores sets.
 */
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

namespace Galrovio.CAD.MEPCurveLayout.ViewModels
{
    public class MEPCurveVerticalAlignmentTypeViewModel : CheckableItemViewModel
    {
        public MEPCurveVerticalAlignmentTypeViewModel(
            MEPCurveVerticalAlignmentType alignmentType,
            IUIConfig<MEPCurveLayoutOptions> config)
        {
            AlignmentType = alignmentType;
            Config = config;
            Options = config?.GetOptions();
        }

        public override string DisplayText
        {
            get => AlignmentType.AsString();
            // The value is ignored: the setter only asks the view to re-read the text from
            // AsString.
            set => OnPropertyChanged();
        }

        public override bool IsChecked
        {
            get => Options?.VerticalAlignmentOptions?.AlignmentType == AlignmentType;
            set
            {
                if (Options == null) return;
                if (value && Options.VerticalAlignmentOptions.AlignmentType != AlignmentType)
                {
                    Options.VerticalAlignmentOptions.AlignmentType = AlignmentType;
                    OnPropertyChanged();
                    OnCheckedChanged(true);
                }

                if (!value && Options.VerticalAlignmentOptions.AlignmentType == AlignmentType)
                {
                    Options.VerticalAlignmentOptions.AlignmentType = MEPCurveVerticalAlignmentType.Invalid;
                    OnPropertyChanged();
                    OnCheckedChanged(false);
                }
            }
        }

        public MEPCurveVerticalAlignmentType AlignmentType { get; }
        private IUIConfig<MEPCurveLayoutOptions> Config { get; }
        private MEPCurveLayoutOptions Options { get; }
    }
}
