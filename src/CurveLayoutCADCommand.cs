/*
 * Builds the ribbon push button that launches MEPCurveLayoutCommand, and switches its icons
 * according to the module's click record. Four icon properties each resize an embedded bitmap to
 * 16 or 32 pixels at 96 DPI on first read and cache the result. CreateUI creates the button
 * through non-public Revit methods, sets the normal icons and tooltip, and returns the underlying
 * RibbonItem. If the container provides a click record service, the button subscribes to its
 * refresh event. When the record for ModuleId flags a new function, the icons change on the
 * dispatcher.
 */
using System.Reflection;
using System.Windows.Media;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Braletor.Galrovio.Core.Entities.MainWindow;
using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Revit.Plugin.Attributes;
using Braletor.Galrovio.Revit.Plugin.Commands;
using Braletor.Galrovio.Revit.UI.Interfaces;
using Braletor.Galrovio.Tools.Extensions;
using Braletor.Galrovio.Tools.Interfaces;
using Galrovio.CAD.MEPCurveLayout.Commands;
using Image = System.Drawing.Image;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace Galrovio.CAD.MEPCurveLayout
{
    [CADCommand("{3C1967B2-69EC-4642-92CF-A66A4346B0D9}")]
    internal class CurveLayoutCADCommand : GalrovioCADCommand
    {
        /// <summary>
        /// These backing fields stay null until their property is first read, so each image is
        /// resized at most once per instance.
        /// </summary>
        private ImageSource _newImage;
        private ImageSource _newLargeImage;
        private ImageSource _normalImage;
        private ImageSource _normalLargeImage;
        public ImageSource NewImage =>
            _newImage ??= Properties.Resources.icon_cad_curve_layout_new
                                     .Resize(new System.Drawing.Size(16, 16))
                                     .AsImageSource(96, 96);

        public ImageSource NewLargeImage =>
            _newLargeImage ??= Properties.Resources.icon_cad_curve_layout_new
                                         .Resize(new System.Drawing.Size(32, 32))
                                         .AsImageSource(96, 96);

        public ImageSource NormalImage =>
            _normalImage ??= Properties.Resources.icon_cad_curve_layout
                                       .Resize(new System.Drawing.Size(16, 16))
                                       .AsImageSource(96, 96);

        public ImageSource NormalLargeImage =>
            _normalLargeImage ??= Properties.Resources.icon_cad_curve_layout
                                            .Resize(new System.Drawing.Size(32, 32))
                                            .AsImageSource(96, 96);

        public string ButtonName { get; } = "管线分布";
        public string TooltipContent { get; } = "快速进行管线分布";
        private string ModuleId { get; } = "/cad/curve_layout";

        public override RibbonItem CreateUI(IRibbonFactory factory, string parentId)
        {
            // The assembly path and the full type name of MEPCurveLayoutCommand tell Revit which
            // command class to load and run when the button is clicked.
            var data = new PushButtonData(ButtonName, ButtonName
                                        , Assembly.GetExecutingAssembly()
                                                  .Location, typeof(MEPCurveLayoutCommand).FullName);
            // The non-public static createPushButton is invoked by reflection with parentId to
            // obtain a PushButton; the false argument is passed through unchanged.
            var button = typeof(PushButtonData).InvokeNonPublicStaticMethod<PushButton>("createPushButton", data, false,
                                                                                        parentId);
            button.LargeImage = NormalLargeImage;
            button.Image = NormalImage;
            button.ToolTip = TooltipContent;
            // The Autodesk.Windows RibbonItem behind the PushButton is fetched by reflection,
            // because CreateUI must return that type.
            var ribbonItem = button.InvokeNonPublicMethod<RibbonItem>("getRibbonItem");
            // With no container or no service, nothing is subscribed and the button keeps its
            // normal icons.
            var clickRecordService = Container?.GetService<IModulesClickRecordService>();
            if (clickRecordService is not null)
            {
                // One handler is added per CreateUI call and is never removed, so it runs again
                // after every refresh of the record dictionary.
                clickRecordService.RefreshModulesClickRecordDictionaryFinished += (_, _) =>
                {
                    // A null dictionary and a missing key both make the comparison not true, so
                    // the handler returns before the indexer could throw.
                    if (clickRecordService.ModuleClickRecordDictionary?.ContainsKey(ModuleId) != true)
                    {
                        return;
                    }

                    // A record without HasNewFunction leaves the icons as they are.
                    if (clickRecordService.ModuleClickRecordDictionary[ModuleId] is {HasNewFunction: true} clickRecord)
                    {
                        // 点击数小于 3 次的前提下
                        Container?.GetService<IDispatcherService>()?.DispatcherInvoke(() =>
                        {
                            // For example, ClickCount 2 shows the new icons, while 3 or more
                            // restores the normal ones.
                            if (clickRecord.ClickCount < 3)
                            {
                                button.LargeImage = NewLargeImage;
                                button.Image = NewImage;
                            }
                            else
                            {
                                button.LargeImage = NormalLargeImage;
                                button.Image = NormalImage;
                            }
                        });
                    }
                };
            }

            return ribbonItem;
        }

        public override int GetIndex()
            => 3;
    }
}
