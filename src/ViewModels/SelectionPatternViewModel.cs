/*
 * A single selection pattern choice, checked exactly when the options hold its pattern. Checking
 * it writes that pattern, and unchecking it while it is current writes Invalid; each real change
 * raises PropertyChanged and CheckedChanged and then calls the config's Restart, which the
 * vertical alignment item does not do. Sets that leave the options unchanged, or that come without
 * options, do nothing.
 */
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

namespace Galrovio.CAD.MEPCurveLayout.ViewModels
{
    public class SelectionPatternViewModel : CheckableItemViewModel
    {
        public SelectionPatternViewModel(SelectionPattern selectionPattern, IUIConfig<MEPCurveLayoutOptions> config)
        {
            SelectionPattern = selectionPattern;
            Config = config;
            Options = config?.GetOptions();
        }

        public override string DisplayText
        {
            get => SelectionPattern.AsString();
            // Ignores the value; it only raises the change so the view re-reads AsString.
            set => OnPropertyChanged();
        }

        public override bool IsChecked
        {
            get => Options?.SelectionPattern == SelectionPattern;
            set
            {
                if (Options == null) return;
                if (value && Options.SelectionPattern != SelectionPattern)
                {
                    Options.SelectionPattern = SelectionPattern;
                    OnPropertyChanged();
                    OnCheckedChanged(true);
                    Config?.Restart();
                }

                if (!value && Options.SelectionPattern == SelectionPattern)
                {
                    Options.SelectionPattern = SelectionPattern.Invalid;
                    OnPropertyChanged();
                    OnCheckedChanged(false);
                    Config?.Restart();
                }
            }
        }

        public SelectionPattern SelectionPattern { get; }
        private IUIConfig<MEPCurveLayoutOptions> Config { get; }
        private MEPCurveLayoutOptions Options { get; }
    }
}
