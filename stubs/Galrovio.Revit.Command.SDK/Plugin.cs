// Stand-in for the Galrovio SDK's command framework (Braletor.Galrovio.Revit.Plugin): the command bases that Revit
// and the platform run, picks with highlighted elements, the window base and its view model contracts.
// Written for this plug-in from what it calls; not the maker's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Windows;
using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.Plugin.Commands.Utils;
using Braletor.Galrovio.Revit.Plugin.Feedback;
using Braletor.Galrovio.Revit.UI.Interfaces;
using Braletor.Galrovio.Tools.Basic;
using Braletor.Galrovio.Tools.Interfaces;
using Braletor.Galrovio.Tools.IoC;
using Braletor.Galrovio.Tools.Logger;
using Newtonsoft.Json;
using PickCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace Braletor.Galrovio.Revit.Plugin.Attributes
{
    /// <summary>Marks a class that the platform puts on its CAD ribbon.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CADCommandAttribute : Attribute
    {
        public CADCommandAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Commands
{
    public abstract class GalrovioCADCommand
    {
        public IIoCContainer Container => IoCContainer.Default;

        public abstract RibbonItem CreateUI(IRibbonFactory factory, string parentId);

        public abstract int GetIndex();
    }

    /// <summary>
    /// What Revit runs: opens the command's window, then runs DoJob round after round. A pick cancelled by Restart()
    /// runs DoJob again after BeforeRestart(); one cancelled by the user ends the command after BeforeCancelled().
    /// </summary>
    public abstract class GalrovioRevitCommand : IExternalCommand
    {
        private int _committedTransactionCount;
        private bool _nextRoundStarted;
        private volatile bool _restartRequested;

        public IIoCContainer Container => IoCContainer.Default;
        protected UIDocument ActiveUIDocument { get; private set; }
        protected Document ActiveDocument => ActiveUIDocument?.Document;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ActiveUIDocument = commandData.Application.ActiveUIDocument;
            var window = CreateUI();
            window.Title = GetName();
            new WindowInteropHelper(window).Owner = RevitMainWindow.WindowHandle;
            window.Show();
            try
            {
                Run();
            }
            finally
            {
                window.Close();
            }
            return Result.Succeeded;
        }

        /// <summary>The window's confirm.</summary>
        public virtual void Execute() => Restart();

        public virtual string GetName() => GetType().Name;

        /// <summary>Cancels the pending pick, so that DoJob runs again.</summary>
        public void Restart()
        {
            _restartRequested = true;
            ActiveUIDocument?.Selection.PressEscape();
        }

        protected abstract Window CreateUI();

        protected abstract void DoJob();

        protected virtual void BeforeRestart()
        {
        }

        protected virtual void BeforeCancelled()
        {
        }

        protected virtual void BeforeUndo()
        {
        }

        /// <summary>Begins the next round once DoJob returns.</summary>
        protected void StartCommand() => _nextRoundStarted = true;

        /// <summary>Hands the round's options on as usage feedback.</summary>
        protected virtual void Finished()
        {
            if (GetCommandOptions() is CadCommandFeedbackOptionsBase options)
            {
                LogBroadcaster.Broadcaster.Info($"{GetName()} feedback: {JsonConvert.SerializeObject(options)}");
            }
        }

        protected bool CanUndo() => _committedTransactionCount > 0;

        protected virtual CadCommandFeedbackOptionsBase GetCommandOptions() => null;

        protected void HandleJobWithTransaction(Action action, string name)
        {
            if (ActiveDocument.Transaction(action, new TransactionOptions(name, null)) == TransactionStatus.Committed)
            {
                _committedTransactionCount++;
            }
        }

        protected void Error(Exception e) => LogBroadcaster.Broadcaster.Error($"{GetName()}: {e}");

        private void Run()
        {
            while (true)
            {
                _nextRoundStarted = false;
                try
                {
                    DoJob();
                }
                catch (PickCanceledException) when (_restartRequested)
                {
                    _restartRequested = false;
                    BeforeRestart();
                    continue;
                }
                catch (PickCanceledException)
                {
                    BeforeCancelled();
                    return;
                }
                catch (Exception e)
                {
                    if (!HandleTranslated(e))
                    {
                        return;
                    }
                    BeforeRestart();
                    continue;
                }
                Finished();
                if (!_nextRoundStarted)
                {
                    return;
                }
            }
        }

        /// <summary>Shows the translation of an exception that DoJob's handlers name, else logs it; true to restart.</summary>
        private bool HandleTranslated(Exception e)
        {
            var handler = GetType().GetMethod(nameof(DoJob), BindingFlags.Instance | BindingFlags.NonPublic)
                                   .GetCustomAttributes<TaskDialogTranslationExceptionHandlerAttribute>()
                                   .FirstOrDefault(attribute => attribute.Handles(e));
            if (handler == null)
            {
                Error(e);
                return false;
            }
            Container.GetService<IViewService>()
                     ?.ShowMessageDialogSync(new MessageDialogData(GetName(), handler.Translation, RevitMainWindow.WindowHandle)
                     {
                         ShowCancelButton = false
                     });
            return handler.Restart;
        }
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Commands.Extensions
{
    public static class ElementHighlightExtensions
    {
        /// <summary>Shows the element with the overrides while the function runs, then restores its own.</summary>
        public static T TemporaryHighlight<T>(this Element element, UIDocument uiDocument,
                                              OverrideGraphicSettings overrideGraphicSettings, Func<T> function) =>
            WithOverrides(uiDocument, new[] { element }, _ => overrideGraphicSettings, function);

        internal static T WithOverrides<T>(UIDocument uiDocument, IEnumerable<Element> elements,
                                           Func<Element, OverrideGraphicSettings> overrideModifier, Func<T> function)
        {
            var view = uiDocument.Document.ActiveView;
            var ownOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
            foreach (var element in elements ?? Enumerable.Empty<Element>())
            {
                if (overrideModifier?.Invoke(element) is OverrideGraphicSettings settings)
                {
                    ownOverrides[element.Id] = view.GetElementOverrides(element.Id);
                    view.SetElementOverrides(element.Id, settings);
                }
            }
            try
            {
                return function();
            }
            finally
            {
                foreach (var pair in ownOverrides)
                {
                    view.SetElementOverrides(pair.Key, pair.Value);
                }
            }
        }
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    using Braletor.Galrovio.Revit.Plugin.Commands.Extensions;

    /// <summary>Picks of the elements that the filter allows, with the selected elements shown with the overrides
    /// that overrideModifier gives them.</summary>
    public static class RevitSelectionUtils
    {
        public static Element PickElementByClick(UIDocument uiDocument, ISelectionFilter filter, string prompt,
                                                 IEnumerable<Element> selectedElements = null,
                                                 Func<Element, OverrideGraphicSettings> overrideModifier = null) =>
            ElementHighlightExtensions.WithOverrides(uiDocument, selectedElements, overrideModifier, () =>
                uiDocument.Document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, filter, prompt).ElementId));

        public static IEnumerable<Element> PickElementsByRectangle(UIDocument uiDocument, ISelectionFilter filter, string prompt,
                                                                   IEnumerable<Element> selectedElements,
                                                                   Func<Element, OverrideGraphicSettings> overrideModifier) =>
            ElementHighlightExtensions.WithOverrides(uiDocument, selectedElements, overrideModifier,
                                                     () => uiDocument.Selection.PickElementsByRectangle(filter, prompt));
    }

    public static class RevitMainWindow
    {
        public static IntPtr WindowHandle => Process.GetCurrentProcess().MainWindowHandle;
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Feedback
{
    /// <summary>The base of what a CAD command reports of its options as usage feedback, serialized as JSON.</summary>
    [JsonObject]
    [DataContract]
    public abstract class CadCommandFeedbackOptionsBase
    {
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Interfaces
{
    /// <summary>What a command's window may ask of the command.</summary>
    public interface IUIConfig<TOptions>
    {
        TOptions GetOptions();

        void Restart();

        /// <summary>The window's confirm.</summary>
        void Execute();
    }

    /// <summary>What a command tells its window.</summary>
    public interface ICommandConfig
    {
        /// <summary>Shows the words as the prompt, the words at highlightIndices stressed.</summary>
        void Prompt(string[] words, int[] highlightIndices);

        void ReportCanConfirm(bool canConfirm);

        void ReportAbortState(bool canAbort);

        void ReportUndoSate(bool canUndo);
    }
}

namespace Braletor.Galrovio.Revit.Plugin.ViewModels
{
    /// <summary>One choice of a group: when it is checked or unchecked it raises CheckedChanged.</summary>
    public abstract class CheckableItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<bool> CheckedChanged;

        public abstract string DisplayText { get; set; }

        public abstract bool IsChecked { get; set; }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void OnCheckedChanged(bool isChecked) => CheckedChanged?.Invoke(this, isChecked);
    }
}

namespace Braletor.Galrovio.Revit.Plugin.Views
{
    /// <summary>The base of a command's window, bound to its view model.</summary>
    public class GalrovioRevitCommandWindow<TOptions> : Window
    {
        public GalrovioRevitCommandWindow(object viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public object ViewModel { get; }
    }
}
