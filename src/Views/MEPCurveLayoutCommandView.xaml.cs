/*
 * Code-behind for the curve layout command window, which hands its view model back as
 * ICommandConfig.
 */
using System.Windows;
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Braletor.Galrovio.Revit.Plugin.Views;
using Braletor.Galrovio.Tools.Extensions;
using Galrovio.CAD.MEPCurveLayout.Options;
using Galrovio.CAD.MEPCurveLayout.ViewModels;
using Braletor.Galrovio.UI.Extensions;

namespace Galrovio.CAD.MEPCurveLayout.Views
{
    /// <summary>
    /// MEPCurveLayoutCommandView.xaml 的交互逻辑
    /// </summary>
    public partial class MEPCurveLayoutCommandView : GalrovioRevitCommandWindow<MEPCurveLayoutOptions>
    {
        public MEPCurveLayoutCommandView(IUIConfig<MEPCurveLayoutOptions> config,
                                         out ICommandConfig commandConfig)
            : base(new MEPCurveLayoutCommandViewModel(config))
        {
            // Preview events tunnel before the clicked control handles them, so the angle text is
            // pushed to its source before any button acts.
            this.PreviewMouseDown += (_, _) =>
            {
                ParallelToleranceAngleTextBox.UpdateSourceExplicit();
            };
            // Named text boxes exist only after InitializeComponent, so the input filters must
            // follow it.
            InitializeComponent();
            DistributionSpacingTextBox.ControlInput(TextBoxExtensions.EnsureNonNegativeIntegerInput);
            ParallelToleranceAngleTextBox.ControlInput(TextBoxExtensions.EnsureNonNegativeIntegerInput);
            // This is null if the view model does not implement ICommandConfig.
            commandConfig = ViewModel as ICommandConfig;
        }
    }
}
