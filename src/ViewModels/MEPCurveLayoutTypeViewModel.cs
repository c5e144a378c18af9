/*
 * Checkable list item for one MEPCurveLayoutType, bound to the shared options' LayoutType. It
 * follows the same single-choice pattern as the reference type item. In addition, it calls
 * Config.Restart after every real change of layout type.
 */
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

namespace Galrovio.CAD.MEPCurveLayout.ViewModels
{
    public class MEPCurveLayoutTypeViewModel : CheckableItemViewModel
    {
        public MEPCurveLayoutTypeViewModel(MEPCurveLayoutType layoutType, IUIConfig<MEPCurveLayoutOptions> config)
        {
            LayoutType = layoutType;
            Config = config;
            // A null config leaves Options null, which makes the item permanently unchecked and
            // inert.
            Options = config?.GetOptions();
        }

        public override string DisplayText
        {
            get => LayoutType.AsString();
            set => OnPropertyChanged();
        }

        public override bool IsChecked
        {
            // Checked means that the shared options currently hold this item's layout type.
            get => Options?.LayoutType == LayoutType;
            set
            {
                if (Options == null) return;
                if (value && Options.LayoutType != LayoutType)
                {
                    Options.LayoutType = LayoutType;
                    OnPropertyChanged();
                    OnCheckedChanged(true);
                    // Restart runs only when LayoutType actually changed, after notifications are
                    // raised.
                    Config?.Restart();
                }

                // Unchecking a non-selected item leaves the current layout type and the config
                // untouched.
                if (!value && Options.LayoutType == LayoutType)
                {
                    Options.LayoutType = MEPCurveLayoutType.Invalid;
                    OnPropertyChanged();
                    OnCheckedChanged(false);
                    Config?.Restart();
                }
            }
        }

        public MEPCurveLayoutType LayoutType { get; }
        private IUIConfig<MEPCurveLayoutOptions> Config { get; }
        private MEPCurveLayoutOptions Options { get; }
    }
}
