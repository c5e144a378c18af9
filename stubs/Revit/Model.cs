// Stand-in for Autodesk Revit's model (Autodesk.Revit.DB): a document of elements, the active view's graphic
// overrides, transactions with failure handling, and element moves. Written for this plug-in from what it calls;
// not Autodesk's code. Sizes are in feet; MEP curves carry their outer width and height and their insulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId left, ElementId right) => left?.Equals(right) ?? right is null;
        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public Location Location { get; protected set; }
    }

    public class ElementSet : List<Element>
    {
    }

    public class Reference
    {
        public Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }
    }

    public abstract class Location
    {
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }
    }

    public abstract class MEPCurve : Element
    {
        protected MEPCurve(Line line, double width, double height)
        {
            Location = new LocationCurve(line);
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
        public double InsulationThickness { get; set; }
        /// <summary>
        /// ConnectedCurves and ConnectTo exist only in this stub; in Revit, curves are joined
        /// through their connectors.
        /// </summary>
        public IList<MEPCurve> ConnectedCurves { get; } = new List<MEPCurve>();

        public void ConnectTo(MEPCurve other)
        {
            ConnectedCurves.Add(other);
            other.ConnectedCurves.Add(this);
        }
    }

    public class FillPatternElement : Element
    {
        public FillPatternElement(bool isSolidFill)
        {
            IsSolidFill = isSolidFill;
        }

        public bool IsSolidFill { get; }
    }

    public class Document
    {
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();

        public Document()
        {
            ActiveView = Add(new View());
            Add(new FillPatternElement(true));
        }

        public View ActiveView { get; }
        public IEnumerable<Element> Elements => _elements.Values;
        internal List<FailureMessageAccessor> PendingFailures { get; } = new List<FailureMessageAccessor>();

        /// <summary>Puts an element into the model, as the user draws it.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_elements.Count + 1);
            element.Document = this;
            _elements[element.Id] = element;
            return element;
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id, out var element) ? element : null;
    }

    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides =
            new Dictionary<ElementId, OverrideGraphicSettings>();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            _overrides[elementId] = overrideGraphicSettings;
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class OverrideGraphicSettings
    {
        private Color _cutLineColor;
        private Color _projectionLineColor;
        private Color _fillColor;
        private ElementId _fillPatternId;
        private int _surfaceTransparency;

        public OverrideGraphicSettings Duplicate() => (OverrideGraphicSettings)MemberwiseClone();
        public OverrideGraphicSettings SetCutLineColor(Color color) => Set(() => _cutLineColor = color);
        public OverrideGraphicSettings SetProjectionLineColor(Color color) => Set(() => _projectionLineColor = color);
        public OverrideGraphicSettings SetFillColor(Color color) => Set(() => _fillColor = color);
        public OverrideGraphicSettings SetFillPatternId(ElementId fillPatternId) => Set(() => _fillPatternId = fillPatternId);
        /// <summary>
        /// Any transparency is stored here, while Revit throws for a value outside 0 to 100.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) => Set(() => _surfaceTransparency = transparency);

        private OverrideGraphicSettings Set(Action set)
        {
            set();
            return this;
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation) =>
            Relocate(document, elementId, point => point.Add(translation));

        /// <summary>Rotates the element's line about the axis; a rotated MEP curve loses its connections (a failure).</summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            var rotation = Transform.CreateRotation(axis.Direction, angle);
            var element = Relocate(document, elementId, point => axis.Origin.Add(rotation.OfVector(point.Subtract(axis.Origin))));
            if (!(element is MEPCurve curve))
            {
                return;
            }
            foreach (var connected in curve.ConnectedCurves)
            {
                document.PendingFailures.Add(new FailureMessageAccessor(new[] { curve.Id, connected.Id }, () =>
                {
                    curve.ConnectedCurves.Remove(connected);
                    connected.ConnectedCurves.Remove(curve);
                }));
            }
        }

        private static Element Relocate(Document document, ElementId elementId, Func<XYZ, XYZ> map)
        {
            var element = document.GetElement(elementId);
            var location = (LocationCurve)element.Location;
            var line = (Line)location.Curve;
            location.Curve = Line.CreateBound(map(line.GetEndPoint(0)), map(line.GetEndPoint(1)));
            return element;
        }
    }

    public enum TransactionStatus
    {
        Committed,
        RolledBack
    }

    /// <summary>One named change of the model: failures raised in it go to its preprocessor on commit; a failure left
    /// unresolved rolls it back, as when the user cancels Revit's failure dialog.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private IFailuresPreprocessor _failuresPreprocessor;
        private Dictionary<Element, Curve> _startState;

        public Transaction(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Revit's Start returns a TransactionStatus; this one returns nothing.
        /// </summary>
        public void Start()
        {
            _startState = _document.Elements.Where(element => element.Location is LocationCurve)
                                   .ToDictionary(element => element, element => ((LocationCurve)element.Location).Curve);
            _document.PendingFailures.Clear();
        }

        /// <summary>
        /// Revit's Transaction has no such method; there the preprocessor is set through the
        /// transaction's failure handling options.
        /// </summary>
        public void SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) => _failuresPreprocessor = preprocessor;

        public TransactionStatus Commit()
        {
            var failures = _document.PendingFailures.ToList();
            _document.PendingFailures.Clear();
            if (failures.Any())
            {
                // The preprocessor's returned result is ignored here, and the outcome rests only
                // on which failures it resolved, while Revit acts on the returned value.
                _failuresPreprocessor?.PreprocessFailures(new FailuresAccessor(failures));
            }
            if (failures.Any(failure => !failure.IsResolved))
            {
                return RollBack();
            }
            failures.ForEach(failure => failure.Resolution?.Invoke());
            _startState = null;
            return TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            // Only the curves of elements with a curve location are restored here, while Revit's
            // rollback undoes every change made in the transaction, such as insulation or view
            // overrides.
            foreach (var pair in _startState ?? new Dictionary<Element, Curve>())
            {
                ((LocationCurve)pair.Key.Location).Curve = pair.Value;
            }
            _startState = null;
            _document.PendingFailures.Clear();
            return TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_startState != null)
            {
                RollBack();
            }
        }
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        private readonly ICollection<ElementId> _failingElementIds;

        internal FailureMessageAccessor(ICollection<ElementId> failingElementIds, Action resolution)
        {
            _failingElementIds = failingElementIds;
            Resolution = resolution;
        }

        internal Action Resolution { get; }
        internal bool IsResolved { get; set; }

        public bool HasResolutions() => Resolution != null;
        public ICollection<ElementId> GetFailingElementIds() => _failingElementIds;
    }

    public class FailuresAccessor
    {
        private readonly IList<FailureMessageAccessor> _failureMessages;

        internal FailuresAccessor(IList<FailureMessageAccessor> failureMessages)
        {
            _failureMessages = failureMessages;
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => _failureMessages;
        public void ResolveFailure(FailureMessageAccessor failure) => failure.IsResolved = true;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        /// <summary>
        /// Revit's Pipe has no public constructor and is made with Pipe.Create, as ducts, cable
        /// trays and conduits are made with their own Create methods.
        /// </summary>
        public Pipe(Line line, double diameter) : base(line, diameter, diameter)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public Duct(Line line, double width, double height) : base(line, width, height)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        public CableTray(Line line, double width, double height) : base(line, width, height)
        {
        }
    }

    public class Conduit : MEPCurve
    {
        public Conduit(Line line, double diameter) : base(line, diameter, diameter)
        {
        }
    }
}
