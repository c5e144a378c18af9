/*
 * Runs a Revit command in which the user picks one reference MEP curve (pipe, duct, cable tray or
 * conduit) and a set of target curves. The targets are then either moved sideways in plan so they
 * sit next to the reference, or moved vertically to align with it. DoJob loops: while there is no
 * reference it asks for one, and after that each pass toggles targets in or out of the set.
 * Execute sets RestartForExecution and restarts; when DoJob sees the flag it runs LayoutMEPCurves,
 * clears the selection, and then either returns to picking (nothing moved) or breaks out to
 * StartCommand. The window built in CreateUI supplies CommandConfig, which gets prompts and
 * confirm/abort/undo state; options are loaded lazily and stored in Finished.
 */
#region using

#region System

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

#endregion System

#region Autodesk

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

#endregion Autodesk

#region Braletor

using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.FailuresPreprocessors;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.Plugin.Commands;
using Braletor.Galrovio.Revit.Plugin.Commands.Extensions;
using Braletor.Galrovio.Revit.Plugin.Commands.Utils;
using Braletor.Galrovio.Revit.Plugin.Feedback;
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.SelectionFilters;
using Braletor.Galrovio.Tools.Basic;
using Braletor.Galrovio.Tools.IoC.Extensions;

#endregion Braletor

#region Galrovio.CAD.MEPCurveLayout

using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;
using Galrovio.CAD.MEPCurveLayout.Others;
using Galrovio.CAD.MEPCurveLayout.Views;

#endregion Galrovio.CAD.MEPCurveLayout

#endregion using

namespace Galrovio.CAD.MEPCurveLayout.Commands
{
    /// <summary>
    /// Manual transaction mode: the command opens its own transactions through
    /// HandleJobWithTransaction and ActiveDocument.Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    internal class MEPCurveLayoutCommand : GalrovioRevitCommand, IUIConfig<MEPCurveLayoutOptions>
    {
        #region Private Fields

        /// <summary>
        /// Backing fields for the lazily created Options, ReferenceMEPCurveSelectionFilter and
        /// TargetMEPCurveIds.
        /// </summary>
        private MEPCurveLayoutOptions _options;
        private ISelectionFilter _selectionFilter;
        private List<ElementId> _targetMEPCurveIds;

        #endregion Private Fields

        #region Constructors

        public MEPCurveLayoutCommand()
        {
            Container.Singleton(this);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Set by Execute and reset by DoJob before the layout runs. While it is true,
        /// BeforeRestart keeps the picked reference and targets instead of clearing them.
        /// </summary>
        public bool RestartForExecution { get; set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Assigned in CreateUI from the view's out parameter; it stays null until the window
        /// exists, which is why most calls on it use ?.
        /// </summary>
        private ICommandConfig CommandConfig { get; set; }

        /// <summary>
        /// Loads on first access and caches the result. If Load returns null the field stays null,
        /// so the next access tries again, and DoJob and LayoutMEPCurves check for null.
        /// </summary>
        private MEPCurveLayoutOptions Options => _options ?? (_options = MEPCurveLayoutOptionsExtensions.Load());

        /// <summary>
        /// Null means no reference has been picked yet; DoJob uses this to choose between
        /// SelectReference and SelectTargets.
        /// </summary>
        private ElementId ReferenceMEPCurveId { get; set; }

        /// <summary>
        /// Accepts only pipes, ducts, cable trays and conduits; the filter is built once and reused
        /// for every reference pick.
        /// </summary>
        private ISelectionFilter ReferenceMEPCurveSelectionFilter =>
            _selectionFilter ??
            (_selectionFilter = new DelegateElementSelectionFilter(
                 element => element is Pipe || element is Duct || element is CableTray || element is Conduit));

        /// <summary>
        /// Never null once accessed. Holds picked target ids in pick order, with no duplicates,
        /// because SelectTargets toggles each id rather than adding it twice.
        /// </summary>
        private List<ElementId> TargetMEPCurveIds =>
            _targetMEPCurveIds ?? (_targetMEPCurveIds = new List<ElementId>());

        #region ExternalServices

        /// <summary>
        /// Looked up from Container on every access rather than cached.
        /// </summary>
        private IViewService ViewService => Container.GetService<IViewService>();

        #endregion ExternalServices

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Confirm is disabled before the flag is set and Restart is called, so BeforeRestart keeps
        /// the current selection and DoJob runs the layout on it.
        /// </summary>
        public override void Execute()
        {
            CommandConfig?.ReportCanConfirm(false);
            RestartForExecution = true;
            Restart();
        }

        /// <summary>
        /// Gives the view access to the same lazily loaded options instance the command uses.
        /// </summary>
        public MEPCurveLayoutOptions GetOptions() => Options;

        public override string GetName() => "管线分布";

        /// <summary>
        /// Checks, in order, options, reference and targets. The first missing one shows a dialog
        /// and returns false. Otherwise it dispatches on LayoutType and returns the helper's
        /// result, which is true only if at least one target was moved. An unrecognised LayoutType
        /// shows a dialog and returns false.
        /// </summary>
        public bool LayoutMEPCurves()
        {
            if (Options == null)
            {
                Container.GetService<IViewService>()
                    ?.ShowMessageDialogSync(new MessageDialogData("提示", "选项为空", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            if (ReferenceMEPCurveId == null)
            {
                Container.GetService<IViewService>()
                    ?.ShowMessageDialogSync(new MessageDialogData("提示", "未选择参考管线", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            // "?.Any() != true" treats a null list and an empty list alike as no targets.
            if (TargetMEPCurveIds?.Any() != true)
            {
                Container.GetService<IViewService>()
                    ?.ShowMessageDialogSync(new MessageDialogData("提示", "未选择目标管线", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            if (Options.LayoutType == MEPCurveLayoutType.HorizontalDistribution)
            {
                return DistributeHorizontally();
            }
            else if (Options.LayoutType == MEPCurveLayoutType.VerticalAlignment)
            {
                return AlignVertically();
            }
            Container.GetService<IViewService>()
                ?.ShowMessageDialogSync(new MessageDialogData("提示", "未知操作", RevitMainWindow.WindowHandle)
                {
                    ShowCancelButton = false
                });
            return false;
        }

        /// <summary>
        /// Drops the current picks before base cancellation handling runs.
        /// </summary>
        protected override void BeforeCancelled()
        {
            Clear();
            base.BeforeCancelled();
        }

        /// <summary>
        /// A restart coming from Execute must keep the picks for DoJob to lay out; any other
        /// restart starts over from choosing the reference.
        /// </summary>
        protected override void BeforeRestart()
        {
            if (!RestartForExecution)
            {
                Clear();
            }
            base.BeforeRestart();
        }

        /// <summary>
        /// Undo resets the picks, so the next DoJob pass asks for the reference again.
        /// </summary>
        protected override void BeforeUndo()
        {
            Clear();
            base.BeforeUndo();
        }

        protected override Window CreateUI()
        {
            // The view hands back its command configuration through the out parameter; it is kept
            // for prompts and state reporting.
            var commandView = new MEPCurveLayoutCommandView(this, out var commandConfig);
            CommandConfig = commandConfig;
            return commandView;
        }

        /// <summary>
        /// These attributes map two specific Revit exceptions to dialogs. A non-graphical active
        /// view ends without restarting, while a point outside the design limits restarts the
        /// command.
        /// </summary>
        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.InvalidOperationException),
            "The active view is non-graphical and does not support capture of the focus for pick operations.",
            "当前视图不支持此操作", Restart = false)]
        [TaskDialogTranslationExceptionHandler(
            typeof(Autodesk.Revit.Exceptions.ArgumentException),
            "The input point lies outside of Revit design limits.\r\nParameter name: origin", "超出Revit空间范围",
            Restart = true)]
        protected override void DoJob()
        {
            try
            {
                // Each pass does one step: pick the reference, pick or toggle targets, or, once
                // Execute has set the flag, run the layout.
                while (true)
                {
                    if (Options == null)
                    {
                        // An options object that cannot be loaded aborts the command by throwing
                        // out of DoJob.
                        throw new Exception("options is null");
                    }
                    if (RestartForExecution)
                    {
                        // Cleared first, so a failed layout does not run again on the next pass.
                        RestartForExecution = false;
                        var restart = LayoutMEPCurves();
                        // The picks are cleared whatever the outcome, so a failed layout sends the
                        // user back to choosing a reference.
                        Clear();
                        if (!restart)
                        {
                            // Nothing moved: keep looping, which with no reference left goes to
                            // SelectReference.
                            continue;
                        }
                        else
                        {
                            // At least one target moved: leave the loop.
                            break;
                        }
                    }
                    else
                    {
                        if (ReferenceMEPCurveId == null)
                        {
                            SelectReference();
                        }
                        else
                        {
                            SelectTargets();
                        }
                    }
                }
                // Reached only after a layout moved at least one target.
                StartCommand();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Persists the options the user used and tells the window whether undo is now available.
        /// </summary>
        protected override void Finished()
        {
            base.Finished();
            Options?.Store();
            CommandConfig?.ReportUndoSate(CanUndo());
        }

        protected override CadCommandFeedbackOptionsBase GetCommandOptions()
        {
            // Feedback options are built from the current, lazily loaded options.
            return new MEPCurveLayoutCommandFeedbackOptions(Options);
        }

        /// <summary>
        /// Moves each target only vertically toward the reference, using MEPCurveAlignmentData.
        /// Returns true only if at least one element was actually moved.
        /// </summary>
        private bool AlignVertically()
        {
            CommandConfig.Prompt(new[] { "正在进行上下对齐..." }, new int[0]);
            // The reference must be an MEPCurve whose location is a Line, and its endpoints after
            // JustToZ0 must not coincide. The empty success branch keeps the pattern variable
            // referenceMEPCurve in scope after the if; the else returns, so later code only runs
            // with it assigned.
            if (!(ReferenceMEPCurveId == null) && !(ReferenceMEPCurveId == ElementId.InvalidElementId)
                && ActiveDocument?.GetElement(ReferenceMEPCurveId) is MEPCurve referenceMEPCurve
                && referenceMEPCurve.Location is LocationCurve locationCurve && locationCurve.Curve is Line line
                && line.GetEndPoint(0)?.JustToZ0() is XYZ referencePoint0
                && line.GetEndPoint(1)?.JustToZ0() is XYZ referencePoint1 && !referencePoint0.IsAlmostEqualTo(referencePoint1))
            {
                // succeeded
            }
            else
            {
                ViewService?.ShowMessageDialogSync(new MessageDialogData("提示", "选择的参考管线平面投影必须是直线！", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            // Ids that no longer resolve to an MEPCurve are dropped, and only targets whose data
            // reports CanAlign are kept.
            var canAlignDataList = TargetMEPCurveIds?.Select(targetMEPCurveId => ActiveDocument?.GetElement(targetMEPCurveId) as MEPCurve)
                .Where(targetMEPCurve => targetMEPCurve != null).Select(
                    targetMEPCurve =>
                        new MEPCurveAlignmentData(referenceMEPCurve, targetMEPCurve, Options?.VerticalAlignmentOptions))
                .Where(alignmentData => alignmentData.CanAlign()).ToList();
            // Covers both a null and an empty list; neither moves anything, so a dialog is shown
            // and false is returned.
            if (!(canAlignDataList?.Any() == true))
            {
                ViewService?.ShowMessageDialogSync(new MessageDialogData("提示", "要对齐的管线立面投影必须与参考管线平行！", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            var operationCount = 0;
            // All moves share one transaction named for the operation, so they undo together.
            HandleJobWithTransaction(() =>
            {
                canAlignDataList.ToList().ForEach(alignmentData =>
                {
                    try
                    {
                        // Targets with no target curve, no translation or a near-zero translation
                        // are skipped and not counted.
                        if (alignmentData?.TargetCurve == null)
                        {
                            return;
                        }
                        if (alignmentData.Translation == null)
                        {
                            return;
                        }
                        if (alignmentData.Translation.IsAlmostEqualTo(XYZ.Zero))
                        {
                            return;
                        }
                        ElementTransformUtils.MoveElement(ActiveDocument, alignmentData.TargetCurve.Id,
                            alignmentData.Translation);
                        operationCount++;
                    }
                    catch (Exception e)
                    {
                        // An exception on one target is reported and the remaining targets are
                        // still processed.
                        Error(e);
                    }
                });

            }, "上下对齐");
            // False makes DoJob loop back to selection; true lets it leave the loop.
            return operationCount > 0;
        }

        /// <summary>
        /// Resets both the reference and the targets and disables the abort and confirm states.
        /// Execute, cancel, undo and other restarts all rely on this.
        /// </summary>
        private void Clear()
        {
            ReferenceMEPCurveId = null;
            TargetMEPCurveIds.Clear();
            CommandConfig?.ReportAbortState(false);
            CommandConfig?.ReportCanConfirm(false);
        }

        /// <summary>
        /// Works in two phases. First, targets whose data reports CanRotateToDistribute are
        /// rotated, each in its own transaction. Then the distribution data is rebuilt from the
        /// document, so the moves see the rotated geometry, and the targets are spaced outward from
        /// the reference on each side.
        /// </summary>
        private bool DistributeHorizontally()
        {
            CommandConfig.Prompt(new[] { "正在进行水平分布..." }, new int[0]);
            // Same reference check as in AlignVertically; the empty branch keeps referenceMEPCurve
            // in scope for the rest of the method.
            if (!(ReferenceMEPCurveId == null) && !(ReferenceMEPCurveId == ElementId.InvalidElementId)
                && ActiveDocument?.GetElement(ReferenceMEPCurveId) is MEPCurve referenceMEPCurve
                && referenceMEPCurve.Location is LocationCurve locationCurve && locationCurve.Curve is Line line
                && line.GetEndPoint(0)?.JustToZ0() is XYZ referencePoint0
                && line.GetEndPoint(1)?.JustToZ0() is XYZ referencePoint1 && !referencePoint0.IsAlmostEqualTo(referencePoint1))
            {
                //success
            }
            else
            {
                ViewService?.ShowMessageDialogSync(new MessageDialogData("提示", "选择的参考管线平面投影必须是直线！", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            if (TargetMEPCurveIds != null)
                TargetMEPCurveIds.Select(targetMEPCurveId => ActiveDocument?.GetElement(targetMEPCurveId) as MEPCurve)
                .Where(targetMEPCurve => targetMEPCurve != null).Select(
                        targetMEPCurve =>
                            new MEPCurveDistributionData(referenceMEPCurve, targetMEPCurve,
                                Options?.HorizontalDistributionOptions))
                    .Where(distributionData => distributionData.CanRotateToDistribute()).ToList()
                .ForEach(distributionData =>
                {
                    try
                    {
                        // A rotation needs a target curve, an angle and an axis; if any is
                        // missing, this target is left unrotated.
                        if (!(
                            distributionData?.TargetCurve is MEPCurve targetCurve
                            && distributionData.RotationAngle is double rotationAngle
                            && distributionData.RotateAxis is Line rotationAxis)
                        )
                        {
                            return;
                        }
                        // A target connected to other curves is highlighted in yellow with a
                        // half-transparent solid fill, and the user is asked before rotating it.
                        // Anything but a true answer, such as the skip button, leaves it
                        // unrotated.
                        if (targetCurve.GetConnectedCurves<MEPCurve>()?.Any() == true)
                        {
                            var tempColor = new Color(255, 255, 0);
                            var overrideSettings = targetCurve.GetOverrides()?.Duplicate().SetCutLineColor(tempColor)
                                .SetProjectionLineColor(tempColor)
                                .SetFillColor(tempColor)
                                .SetFillPatternId(ActiveDocument.GetSolidFillPatternId()).SetSurfaceTransparency(50);
                            var yesNo = targetCurve.TemporaryHighlight(ActiveUIDocument,
                                overrideSettings,
                                () => ViewService?.ShowMessageDialogSync(new MessageDialogData("提示",
                                    "当前管段未平行且连有其他管段，该连接可能会断开", RevitMainWindow.WindowHandle)
                                {
                                    CancelButtonText = "跳过"
                                }));
                            if (yesNo != true)
                            {
                                return;
                            }
                        }
                        // Each rotation has its own transaction, so a skipped or failed target
                        // does not affect the others.
                        ActiveDocument?.Transaction(() =>
                        {
                            ElementTransformUtils.RotateElement(ActiveDocument, targetCurve.Id, rotationAxis,
                                rotationAngle);
                        }, new TransactionOptions("rotate curve",
                            new DelegateFailuresPreprocessor(failureAccessor =>
                            {
                                // Resolves every failure that has resolutions and names any
                                // MEPCurve among its failing elements. If at least one was
                                // resolved it asks Revit to proceed with the commit; otherwise it
                                // lets normal failure handling continue.
                                var handled = false;
                                foreach (var failureMessageAccessor in failureAccessor?.GetFailureMessages() ?? new List<FailureMessageAccessor>())
                                {
                                    if (failureMessageAccessor?.HasResolutions() != true)
                                    {
                                        continue;
                                    }
                                    var failingElementIds = failureMessageAccessor?.GetFailingElementIds();
                                    if (failingElementIds?.Any(id => ActiveDocument?.GetElement(id) is MEPCurve) == true)
                                    {
                                        failureAccessor.ResolveFailure(failureMessageAccessor);
                                        handled = true;
                                    }
                                }
                                return handled ? FailureProcessingResult.ProceedWithCommit : FailureProcessingResult.Continue;
                            })));
                    }
                    catch (Exception e)
                    {
                        Error(e);
                    }
                });
            // Built after the rotations so that CanDistribute and the offsets reflect the new
            // orientations.
            var canDistributionDataList = TargetMEPCurveIds?.Select(targetMEPCurveId => ActiveDocument?.GetElement(targetMEPCurveId) as MEPCurve)
                .Where(targetMEPCurve => targetMEPCurve != null).Select(
                        targetMEPCurve =>
                            new MEPCurveDistributionData(referenceMEPCurve, targetMEPCurve,
                                Options?.HorizontalDistributionOptions))
                    .Where(distributionData => distributionData.CanDistribute()).ToList();
            if (!(canDistributionDataList?.Any() == true))
            {
                ViewService?.ShowMessageDialogSync(new MessageDialogData("提示", "要分布的管线投影必须是点或者平行于参考管线！", RevitMainWindow.WindowHandle)
                    {
                        ShowCancelButton = false
                    });
                return false;
            }
            var operationCount = 0;
            HandleJobWithTransaction(() =>
            {
                // Targets are grouped by side of the reference, and each side is stacked outward
                // independently. Data whose side is null forms a group that is skipped.
                canDistributionDataList.GroupBy(distributionData => distributionData?.IsTargetOnLeftSide).ToList()
                    .ForEach(group =>
                    {
                        if (group == null)
                        {
                            return;
                        }
                        if (!(group.Key is bool isTargetOnLeftSide))
                        {
                            return;
                        }
                        // Stacking starts at the reference: offset 0 and the reference's half
                        // width plus insulation. For example, width 200 with insulation 25 gives
                        // 125.
                        double lastOffset = 0;
                        double lastHalfWidth = referenceMEPCurve.GetWidth() / 2 + referenceMEPCurve.GetInsulationThickness();
                        // Targets are placed nearest first, ordered by the length of their current
                        // offset; a missing offset counts as 0.
                        group.OrderBy(distributionData => distributionData?.CurrentOffset?.GetLength() ?? 0).ToList()
                            .ForEach(distributionData =>
                            {
                                try
                                {
                                    if (distributionData?.TargetCurve == null)
                                    {
                                        return;
                                    }
                                    // CalculateExpectedOffset receives the previous offset and
                                    // half width. When it returns an offset, that offset and this
                                    // target's half width become the base for the next target; a
                                    // width-100 target with no insulation passes on 50.
                                    if (distributionData.CalculateExpectedOffset(lastOffset, lastHalfWidth) is XYZ
                                        expectedOffset)
                                    {
                                        lastOffset = expectedOffset.GetLength();
                                        lastHalfWidth = distributionData.TargetCurve.GetWidth() / 2 + distributionData.TargetCurve.GetInsulationThickness();
                                        // Moves the target by the difference between its expected
                                        // and current offset, so it lands exactly at the expected
                                        // offset.
                                        var translation = expectedOffset.Subtract(distributionData.CurrentOffset);
                                        ElementTransformUtils.MoveElement(ActiveDocument,
                                            distributionData.TargetCurve.Id, translation);
                                        operationCount++;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Error(e);
                                }
                            });
                    });
            }, "水平分布");
            return operationCount > 0;
        }

        /// <summary>
        /// Prompts for the reference and lets the user pick it by a single click, using the
        /// four-type filter.
        /// </summary>
        private void SelectReference()
        {
            CommandConfig?.ReportCanConfirm(false);
            CommandConfig?.ReportAbortState(false);
            CommandConfig?.Prompt(new[] { "操作：请", "点选", "参考管线" }, new[] { 1 });
            // A cancelled or empty pick leaves the id null, so the next DoJob pass asks for the
            // reference again.
            ReferenceMEPCurveId = RevitSelectionUtils
                .PickElementByClick(ActiveUIDocument, ReferenceMEPCurveSelectionFilter, "请点选参考管线")?.Id;
            // Abort is enabled once a reference exists, or while there are no targets.
            CommandConfig?.ReportAbortState(ReferenceMEPCurveId != null ||
                                            TargetMEPCurveIds?.Any() != true);
        }

        /// <summary>
        /// Picks or box-selects targets, toggling each one in or out of TargetMEPCurveIds, and then
        /// updates the abort and confirm states.
        /// </summary>
        private void SelectTargets()
        {
            CommandConfig?.ReportAbortState(true);
            // An unknown selection pattern or layout type throws instead of showing a prompt.
            var selectionPatternWord = Options.SelectionPattern == SelectionPattern.ByRect
                ? "框选"
                : Options.SelectionPattern == SelectionPattern.ByPoint
                    ? "点选"
                    : throw new Exception("选择方式未知");
            var layoutTypeWord = Options.LayoutType == MEPCurveLayoutType.HorizontalDistribution
                ? "需要分布的管线"
                : Options.LayoutType == MEPCurveLayoutType.VerticalAlignment
                    ? "需要对齐的管线"
                    : throw new Exception("分布方式未知");
            CommandConfig?.Prompt(new[] { "操作：请", selectionPatternWord, layoutTypeWord }, new[] { 1 });
            // Same four curve types as for the reference, but the reference itself cannot be
            // picked as a target.
            var elementSelectionFilter = new DelegateElementSelectionFilter(element =>
                (element is Pipe || element is Duct || element is CableTray || element is Conduit) &&
                element.Id != ReferenceMEPCurveId);
            // Only the reference gets an override, a half-transparent green solid fill, so it
            // stays visible while targets are picked; other elements get null.
            Func<Element, OverrideGraphicSettings> overrideModifier = element =>
            {
                if (element?.Id == ReferenceMEPCurveId)
                {
                    var tempColor = new Color(0, 255, 0);
                    var solidFillPatternId = ActiveDocument.GetSolidFillPatternId();
                    var overrideGraphicSettings = element.GetOverrides();
                    return overrideGraphicSettings?.Duplicate()
                        .SetProjectionLineColor(tempColor)
                        .SetFillColor(tempColor)
                        .SetFillPatternId(solidFillPatternId).SetSurfaceTransparency(50);
                }
                return null;
            };
            if (Options?.SelectionPattern == SelectionPattern.ByPoint)
            {
                // The current targets plus the reference are passed as already selected, so they
                // show up during the pick.
                var selectedElements = TargetMEPCurveIds?.Select(id => ActiveDocument?.GetElement(id))
                    .Where(element => element != null).ToList();
                if (ReferenceMEPCurveId != null && ReferenceMEPCurveId != ElementId.InvalidElementId)
                {
                    selectedElements.Add(ActiveDocument.GetElement(ReferenceMEPCurveId));
                }
                var targetMEPCurveId = RevitSelectionUtils
                    .PickElementByClick(ActiveUIDocument, elementSelectionFilter, "请点选目标管线", selectedElements,
                        overrideModifier)?.Id;
                if (targetMEPCurveId != null && targetMEPCurveId != ElementId.InvalidElementId &&
                    targetMEPCurveId != ReferenceMEPCurveId)
                {
                    // Picking a curve that is already a target removes it, so clicking twice
                    // undoes a selection.
                    if (TargetMEPCurveIds.Contains(targetMEPCurveId))
                    {
                        TargetMEPCurveIds.Remove(targetMEPCurveId);
                    }
                    else
                    {
                        TargetMEPCurveIds.Add(targetMEPCurveId);
                    }
                }
            }
            else if (Options?.SelectionPattern == SelectionPattern.ByRect)
            {
                var selectedElements = TargetMEPCurveIds?.Select(id => ActiveDocument?.GetElement(id))
                    .Where(element => element != null).ToList();
                if (ReferenceMEPCurveId != null && ReferenceMEPCurveId != ElementId.InvalidElementId)
                {
                    selectedElements.Add(ActiveDocument.GetElement(ReferenceMEPCurveId));
                }
                var elements = RevitSelectionUtils.PickElementsByRectangle(ActiveUIDocument, elementSelectionFilter,
                    "请框选目标管线", selectedElements, overrideModifier);
                // A cancelled box selection returns before the states are updated.
                if (elements == null)
                {
                    return;
                }
                // Each boxed element is toggled separately, so boxing over existing targets
                // deselects them while adding the new ones.
                elements.ToList().ForEach(selected =>
                {
                    var targetMEPCurveId = selected?.Id;
                    if (targetMEPCurveId != null && targetMEPCurveId != ElementId.InvalidElementId &&
                        targetMEPCurveId != ReferenceMEPCurveId)
                    {
                        if (TargetMEPCurveIds.Contains(targetMEPCurveId))
                        {
                            TargetMEPCurveIds.Remove(targetMEPCurveId);
                        }
                        else
                        {
                            TargetMEPCurveIds.Add(targetMEPCurveId);
                        }
                    }
                });
            }
            CommandConfig?.ReportAbortState(ReferenceMEPCurveId != null ||
                                            TargetMEPCurveIds?.Any() != true);
            // Confirm is possible only with a reference and at least one target, matching the
            // checks in LayoutMEPCurves.
            CommandConfig?.ReportCanConfirm(ReferenceMEPCurveId != null && TargetMEPCurveIds?.Any() == true);
        }

        #endregion Private Methods
    }
}
