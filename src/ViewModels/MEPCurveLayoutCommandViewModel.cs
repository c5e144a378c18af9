/*
 * Backs the layout window: four lists of checkable items stand for the layout type, the
 * distribution reference, the vertical alignment and the selection pattern, each item reading and
 * writing the options it gets from the config, while the running command pushes in the prompt and
 * the confirm, abort and undo states. Within each list, a change of one item makes every item
 * re-raise IsChecked, since checks are computed from the options rather than stored; a layout type
 * change also re-raises the two flags that tell which layout is chosen. The confirm command
 * mirrors CanConfirm and runs the config's Execute only while it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Braletor.Galrovio.Revit.Plugin.ViewModels;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;

namespace Galrovio.CAD.MEPCurveLayout.ViewModels
{
    /// <summary>
    /// 管线分布窗口：提示、选项、确定
    /// </summary>
    public class MEPCurveLayoutCommandViewModel : INotifyPropertyChanged, ICommandConfig
    {
        private readonly ConfirmationCommand _confirmCommand;
        private bool _canAbort;
        private bool _canConfirm;
        private bool _canUndo;
        /// <summary>
        /// Starts as an empty list so a view bound to PromptWords sees no words, not null, before
        /// the first Prompt call.
        /// </summary>
        private IReadOnlyList<PromptWord> _promptWords = new PromptWord[0];

        public MEPCurveLayoutCommandViewModel(IUIConfig<MEPCurveLayoutOptions> config)
        {
            Config = config;
            // Null when there is no config; both layout flags then read false.
            Options = config?.GetOptions();
            LayoutTypes = Group(new[] { MEPCurveLayoutType.HorizontalDistribution, MEPCurveLayoutType.VerticalAlignment }
                                    .Select(layoutType => new MEPCurveLayoutTypeViewModel(layoutType, config)));
            foreach (var layoutType in LayoutTypes)
            {
                // Both flags are raised because a layout change turns one on and the other off, so
                // bindings on either one refresh.
                layoutType.CheckedChanged += (_, _) =>
                {
                    OnPropertyChanged(nameof(IsHorizontalDistribution));
                    OnPropertyChanged(nameof(IsVerticalAlignment));
                };
            }
            DistributionReferenceTypes = Group(new[] { MEPCurveDistributionReferenceType.InnerSideToInnerSide, MEPCurveDistributionReferenceType.CenterToCenter }
                                                   .Select(referenceType => new MEPCurveDistributionReferenceTypeViewModel(referenceType, config)));
            VerticalAlignmentTypes = Group(new[] { MEPCurveVerticalAlignmentType.Top, MEPCurveVerticalAlignmentType.Center, MEPCurveVerticalAlignmentType.Bottom }
                                               .Select(alignmentType => new MEPCurveVerticalAlignmentTypeViewModel(alignmentType, config)));
            SelectionPatterns = Group(new[] { SelectionPattern.ByRect, SelectionPattern.ByPoint }
                                          .Select(selectionPattern => new SelectionPatternViewModel(selectionPattern, config)));
            _confirmCommand = new ConfirmationCommand(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MEPCurveLayoutOptions Options { get; }
        public IReadOnlyList<MEPCurveLayoutTypeViewModel> LayoutTypes { get; }
        public IReadOnlyList<MEPCurveDistributionReferenceTypeViewModel> DistributionReferenceTypes { get; }
        public IReadOnlyList<MEPCurveVerticalAlignmentTypeViewModel> VerticalAlignmentTypes { get; }
        public IReadOnlyList<SelectionPatternViewModel> SelectionPatterns { get; }
        public bool IsHorizontalDistribution => Options?.LayoutType == MEPCurveLayoutType.HorizontalDistribution;
        public bool IsVerticalAlignment => Options?.LayoutType == MEPCurveLayoutType.VerticalAlignment;
        public ICommand ConfirmCommand => _confirmCommand;

        public IReadOnlyList<PromptWord> PromptWords
        {
            get => _promptWords;
            private set => Set(ref _promptWords, value);
        }

        public bool CanConfirm
        {
            get => _canConfirm;
            private set => Set(ref _canConfirm, value);
        }

        public bool CanAbort
        {
            get => _canAbort;
            private set => Set(ref _canAbort, value);
        }

        public bool CanUndo
        {
            get => _canUndo;
            private set => Set(ref _canUndo, value);
        }

        private IUIConfig<MEPCurveLayoutOptions> Config { get; }

        /// <summary>
        /// Checked again here because Confirm is public and can be called apart from the command;
        /// while CanConfirm is false nothing runs.
        /// </summary>
        public void Confirm()
        {
            if (CanConfirm)
            {
                Config?.Execute();
            }
        }

        /// <summary>
        /// Pairs each word with whether its index is listed: words "Pick", "pipes" with indices [1]
        /// give "pipes" highlighted and "Pick" plain. Null words give an empty list, null indices
        /// highlight nothing, and indices beyond the words are ignored.
        /// </summary>
        public void Prompt(string[] words, int[] highlightIndices)
        {
            PromptWords = (words ?? new string[0])
                          .Select((word, index) => new PromptWord(word, highlightIndices?.Contains(index) == true))
                          .ToList();
        }

        /// <summary>
        /// CanExecuteChanged must follow, or a button bound to ConfirmCommand keeps its old enabled
        /// state, since WPF re-queries CanExecute only on that event.
        /// </summary>
        public void ReportCanConfirm(bool canConfirm)
        {
            CanConfirm = canConfirm;
            _confirmCommand.RaiseCanExecuteChanged();
        }

        public void ReportAbortState(bool canAbort) => CanAbort = canAbort;

        public void ReportUndoSate(bool canUndo) => CanUndo = canUndo;

        /// <summary>
        /// ToList runs the Select once, so the handlers are attached to the same item instances
        /// that are returned; a deferred query would build fresh, unhooked view models on each
        /// enumeration.
        /// </summary>
        private IReadOnlyList<T> Group<T>(IEnumerable<T> items) where T : CheckableItemViewModel
        {
            var group = items.ToList();
            foreach (var item in group)
            {
                // Every item, the sender too, re-raises IsChecked: a check is read from the
                // options, so the previously checked sibling becomes unchecked without its setter
                // running and would otherwise show a stale state.
                item.CheckedChanged += (_, _) => group.ForEach(sibling => sibling.OnPropertyChanged(nameof(sibling.IsChecked)));
            }
            return group;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Raises PropertyChanged on every assignment, even of an equal value; CallerMemberName
        /// supplies the name of the property whose setter called it.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// 提示中的一个词，需要强调的高亮
        /// </summary>
        public class PromptWord
        {
            public PromptWord(string text, bool isHighlighted)
            {
                Text = text;
                IsHighlighted = isHighlighted;
            }

            public string Text { get; }
            public bool IsHighlighted { get; }
        }

        private class ConfirmationCommand : ICommand
        {
            private readonly MEPCurveLayoutCommandViewModel _viewModel;

            public ConfirmationCommand(MEPCurveLayoutCommandViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// The parameter is ignored; the answer is the view model's CanConfirm, and
            /// CanExecuteChanged is raised only from ReportCanConfirm.
            /// </summary>
            public bool CanExecute(object parameter) => _viewModel.CanConfirm;

            public void Execute(object parameter) => _viewModel.Confirm();

            public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
