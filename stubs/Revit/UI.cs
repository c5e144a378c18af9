// Stand-in for Autodesk Revit's UI API (RevitAPIUI, AdWindows), its attributes and exceptions: how Revit runs a
// command, the user's picks, and the ribbon button. Written for this plug-in from what it calls; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// Revit's TransactionMode also has ReadOnly.
    /// </summary>
    public enum TransactionMode
    {
        Manual
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.ApplicationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class ArgumentException : System.ApplicationException
    {
        public ArgumentException(string message) : base(message)
        {
        }
    }

    /// <summary>What a pick throws when the user presses Esc.</summary>
    public class OperationCanceledException : System.ApplicationException
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Revit's Result also has Cancelled, which this stub lacks.
    /// </summary>
    public enum Result
    {
        Succeeded,
        Failed
    }

    /// <summary>What Revit calls when the user clicks a button that names the class.</summary>
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }

        internal static PushButton createPushButton(PushButtonData data, bool isInSplitButton, string parentId) =>
            new PushButton(data, new Autodesk.Windows.RibbonItem { Id = $"{parentId}%{data.Name}", Text = data.Text });
    }

    public class PushButton
    {
        private readonly PushButtonData _data;
        private readonly Autodesk.Windows.RibbonItem _ribbonItem;

        internal PushButton(PushButtonData data, Autodesk.Windows.RibbonItem ribbonItem)
        {
            _data = data;
            _ribbonItem = ribbonItem;
        }

        public ImageSource LargeImage
        {
            get => _ribbonItem.LargeImage;
            set => _ribbonItem.LargeImage = value;
        }

        public ImageSource Image
        {
            get => _ribbonItem.Image;
            set => _ribbonItem.Image = value;
        }

        public string ToolTip
        {
            get => _ribbonItem.ToolTip;
            set => _ribbonItem.ToolTip = value;
        }

        /// <summary>The user clicks the button: Revit creates the class the button names and runs it.</summary>
        public Result Click(ExternalCommandData commandData)
        {
            var command = (IExternalCommand)Assembly.LoadFrom(_data.AssemblyName).CreateInstance(_data.ClassName);
            var message = string.Empty;
            return command.Execute(commandData, ref message, new ElementSet());
        }

        internal Autodesk.Windows.RibbonItem getRibbonItem() => _ribbonItem;
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
    }

    public enum ObjectType
    {
        Element
    }

    /// <summary>The user's picks, in the order made: a click gives one element, a rectangle several. What the user
    /// does in a window while a pick waits runs in its turn, as in Revit's message loop. A pick that finds Esc
    /// pressed, or nothing more from the user, is cancelled.</summary>
    public class Selection
    {
        private readonly Queue<Func<IList<Element>>> _userInput = new Queue<Func<IList<Element>>>();
        private bool _escapePressed;

        public void QueueUserPick(params Element[] elements) => Queue(() => elements);

        public void QueueWindowAction(Action action) => Queue(() =>
        {
            action();
            return null;
        });

        public void PressEscape()
        {
            lock (_userInput)
            {
                _escapePressed = true;
            }
        }

        /// <summary>
        /// The object type and status prompt are ignored here, while Revit shows the prompt on its
        /// status bar and picks by the object type.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                if (NextPick().FirstOrDefault(selectionFilter.AllowElement) is Element element)
                {
                    return new Reference(element.Id);
                }
            }
        }

        /// <summary>
        /// The status prompt is ignored here as well, while Revit shows it on its status bar.
        /// </summary>
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt) =>
            NextPick().Where(selectionFilter.AllowElement).ToList();

        private void Queue(Func<IList<Element>> input)
        {
            lock (_userInput)
            {
                _userInput.Enqueue(input);
            }
        }

        private IList<Element> NextPick()
        {
            while (true)
            {
                Func<IList<Element>> input;
                lock (_userInput)
                {
                    if (_escapePressed || _userInput.Count == 0)
                    {
                        _escapePressed = false;
                        throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
                    }
                    input = _userInput.Dequeue();
                }
                if (input() is IList<Element> picked)
                {
                    return picked;
                }
            }
        }
    }
}

namespace Autodesk.Windows
{
    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public string ToolTip { get; set; }
    }
}
