/*
 * Checkable list item for one MEPCurveDistributionReferenceType, bound to the shared
 * MEPCurveLayoutOptions. It has no checked flag of its own and derives it by comparing the
 * options' horizontal reference type with its own type. Several items over the same options
 * therefore act as a single-choice group.
 */
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

namespace Galrovio.CAD.MEPCurveLayout.ViewModels
{
    public class MEPCurveDistributionReferenceTypeViewModel : CheckableItemViewModel
    {
        public MEPCurveDistributionReferenceTypeViewModel(
            MEPCurveDistributionReferenceType referenceType,
            IUIConfig<MEPCurveLayoutOptions> config)
        {
            ReferenceType = referenceType;
            Config = config;
            // Options are read once here; with a null config, Options stays null, so IsChecked
            // reads false and its setter does nothing.
            Options = config?.GetOptions();
        }

        public override string DisplayText
        {
            get => ReferenceType.AsString();
            // The assigned value is discarded; the setter only raises change notification.
            set => OnPropertyChanged();
        }

        public override bool IsChecked
        {
            // A null Options or a null HorizontalDistributionOptions reads as unchecked.
            get => Options?.HorizontalDistributionOptions?.ReferenceType == ReferenceType;
            set
            {
                if (Options == null) return;
                // Setting true on an item that is already selected is a no-op, so repeated binding
                // writes raise no extra events.
                if (value && Options.HorizontalDistributionOptions.ReferenceType != ReferenceType)
                {
                    Options.HorizontalDistributionOptions.ReferenceType = ReferenceType;
                    OnPropertyChanged();
                    OnCheckedChanged(true);
                }

                // Clearing to Invalid happens only if this item holds the selection. If B is
                // selected and the binding then writes false to A, A no longer matches, so B's
                // choice survives.
                if (!value && Options.HorizontalDistributionOptions.ReferenceType == ReferenceType)
                {
                    Options.HorizontalDistributionOptions.ReferenceType = MEPCurveDistributionReferenceType.Invalid;
                    OnPropertyChanged();
                    OnCheckedChanged(false);
                }
            }
        }

        public MEPCurveDistributionReferenceType ReferenceType { get; }
        private IUIConfig<MEPCurveLayoutOptions> Config { get; }
        private MEPCurveLayoutOptions Options { get; }
    }
}
