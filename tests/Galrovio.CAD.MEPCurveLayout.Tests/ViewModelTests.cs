/*
 * Drives MEPCurveLayoutCommandViewModel against this class, which acts as its IUIConfig: the view
 * model reads and writes one shared _options, and each Restart or Execute call only increments a
 * counter. The tests use the options and the counters to check how checking a layout or reference
 * type item writes back to the options and whether it restarts. They also check that the confirm
 * command gates execution and that prompt words keep their highlighting.
 */
using System.Collections.Generic;
using System.Linq;
using Braletor.Galrovio.Revit.Plugin.Interfaces;
using Galrovio.CAD.MEPCurveLayout.Enums;
using Galrovio.CAD.MEPCurveLayout.Options;
using Galrovio.CAD.MEPCurveLayout.ViewModels;
using Xunit;

namespace Galrovio.CAD.MEPCurveLayout.Tests
{
    public class ViewModelTests : IUIConfig<MEPCurveLayoutOptions>
    {
        private readonly MEPCurveLayoutOptions _options = new MEPCurveLayoutOptions();
        private readonly MEPCurveLayoutCommandViewModel _viewModel;
        /// <summary>
        /// Incremented by Restart. A layout type change is expected to add one, while a reference
        /// type change adds none.
        /// </summary>
        private int _restarts;
        /// <summary>
        /// Incremented by Execute, so a test can see whether Confirm actually reached it.
        /// </summary>
        private int _executions;

        public ViewModelTests()
        {
            // Passing this makes the test its own config. xUnit builds a new instance for each
            // test, so the counters and options start fresh.
            _viewModel = new MEPCurveLayoutCommandViewModel(this);
        }

        [Fact]
        public void CheckingALayoutTypeSetsItShowsTheOtherUncheckedAndRestarts()
        {
            var horizontal = _viewModel.LayoutTypes.Single(item => item.LayoutType == MEPCurveLayoutType.HorizontalDistribution);
            var vertical = _viewModel.LayoutTypes.Single(item => item.LayoutType == MEPCurveLayoutType.VerticalAlignment);
            var changed = new List<string>();
            // Names from both the item and the view model go into one list, so the asserts only
            // check that a name appeared, not the order.
            horizontal.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            _viewModel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            // This is the only action. Unchecking the other item, changing the option, raising
            // notifications and restarting must all follow from it.
            vertical.IsChecked = true;

            Assert.Equal(MEPCurveLayoutType.VerticalAlignment, _options.LayoutType);
            Assert.False(horizontal.IsChecked);
            Assert.Contains(nameof(horizontal.IsChecked), changed);
            Assert.True(_viewModel.IsVerticalAlignment);
            Assert.Contains(nameof(_viewModel.IsVerticalAlignment), changed);
            Assert.Equal(1, _restarts);

            // Unchecking the only checked item leaves no layout type, which shows as Invalid, and
            // it still counts as a second restart.
            vertical.IsChecked = false;
            Assert.Equal(MEPCurveLayoutType.Invalid, _options.LayoutType);
            Assert.Equal(2, _restarts);
        }

        [Fact]
        public void CheckingAReferenceTypeSetsItWithoutRestart()
        {
            _viewModel.DistributionReferenceTypes
                      .Single(item => item.ReferenceType == MEPCurveDistributionReferenceType.CenterToCenter).IsChecked = true;

            Assert.Equal(MEPCurveDistributionReferenceType.CenterToCenter, _options.HorizontalDistributionOptions.ReferenceType);
            // Unlike a layout type change, a reference type change must not request a restart.
            Assert.Equal(0, _restarts);
        }

        [Fact]
        public void ConfirmExecutesOnlyAsTheCommandReports()
        {
            var confirm = _viewModel.ConfirmCommand;
            var changes = 0;
            confirm.CanExecuteChanged += (_, _) => changes++;

            // The command starts disabled, and calling Confirm directly while it is disabled must
            // not reach Execute either.
            Assert.False(confirm.CanExecute(null));
            _viewModel.Confirm();
            Assert.Equal(0, _executions);

            // This should raise CanExecuteChanged exactly once and enable the command, after which
            // Execute reaches the config once.
            _viewModel.ReportCanConfirm(true);
            Assert.Equal(1, changes);
            Assert.True(confirm.CanExecute(null));
            confirm.Execute(null);
            Assert.Equal(1, _executions);
        }

        [Fact]
        public void PromptWordsReachThePromptWithTheHighlightedOnes()
        {
            // The second array holds indexes into the first. Index 1 marks the middle word, giving
            // false, true, false.
            _viewModel.Prompt(new[] { "操作：请", "点选", "参考管线" }, new[] { 1 });

            Assert.Equal(new[] { "操作：请", "点选", "参考管线" }, _viewModel.PromptWords.Select(word => word.Text));
            Assert.Equal(new[] { false, true, false }, _viewModel.PromptWords.Select(word => word.IsHighlighted));
        }

        /// <summary>
        /// Returns the same instance every time, so writes made by the view model show up in the
        /// asserts on _options.
        /// </summary>
        MEPCurveLayoutOptions IUIConfig<MEPCurveLayoutOptions>.GetOptions() => _options;

        void IUIConfig<MEPCurveLayoutOptions>.Restart() => _restarts++;

        void IUIConfig<MEPCurveLayoutOptions>.Execute() => _executions++;
    }
}
