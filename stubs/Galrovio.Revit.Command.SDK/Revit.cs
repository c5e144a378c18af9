// Stand-in for the Galrovio SDK's Revit helpers (Braletor.Galrovio.Revit): geometry and element extensions,
// transactions with options, and delegate-based filters and failure preprocessors. Written for this plug-in from
// what it calls; not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class GeometryExtensions
    {
        private const double Tolerance = 1e-6;

        /// <summary>The point dropped onto the plane z = 0.</summary>
        public static XYZ JustToZ0(this XYZ point) => new XYZ(point.X, point.Y, 0);

        public static bool IsPerpendicularWith(this XYZ vector, XYZ other) =>
            Math.Abs(vector.Normalize().DotProduct(other.Normalize())) < Tolerance;

        /// <summary>Whether the lines run the same or opposite way.</summary>
        public static bool IsParalleledWith(this Line line, Line other) =>
            line.Direction.CrossProduct(other.Direction).GetLength() < Tolerance;

        /// <summary>Runs the action on the infinite line through the bound one.</summary>
        public static void TemporaryUnbound(this Line line, Action<Line> action) =>
            action(Line.CreateUnbound(line.GetEndPoint(0), line.Direction));

        public static double MillimeterToInternal(this double millimeters) => millimeters / 304.8;

        public static double RadToDeg(this double radians) => radians * 180 / Math.PI;
    }

    public static class PlaneExtensions
    {
        public static Plane Create(XYZ origin, XYZ normal) => Plane.CreateByNormalAndOrigin(normal, origin);

        /// <summary>The foot of the perpendicular from the point onto the plane.</summary>
        public static XYZ Project(this Plane plane, XYZ point) =>
            point.Subtract(plane.Normal.Multiply(point.Subtract(plane.Origin).DotProduct(plane.Normal)));
    }

    public static class ElementExtensions
    {
        public static double GetWidth(this MEPCurve curve) => curve.Width;
        public static double GetHeight(this MEPCurve curve) => curve.Height;
        public static double GetInsulationThickness(this MEPCurve curve) => curve.InsulationThickness;

        public static IEnumerable<T> GetConnectedCurves<T>(this MEPCurve curve) where T : MEPCurve =>
            curve.ConnectedCurves.OfType<T>().ToList();

        /// <summary>The element's graphic overrides in the active view.</summary>
        public static OverrideGraphicSettings GetOverrides(this Element element) =>
            element.Document.ActiveView.GetElementOverrides(element.Id);

        public static ElementId GetSolidFillPatternId(this Document document) =>
            document.Elements.OfType<FillPatternElement>().FirstOrDefault(pattern => pattern.IsSolidFill)?.Id
         ?? ElementId.InvalidElementId;

        /// <summary>Runs the action as one transaction named by the options, whose preprocessor meets its failures.</summary>
        public static TransactionStatus Transaction(this Document document, Action action, TransactionOptions options)
        {
            using (var transaction = new Transaction(document, options.Name))
            {
                transaction.Start();
                transaction.SetFailuresPreprocessor(options.FailuresPreprocessor);
                action();
                return transaction.Commit();
            }
        }
    }
}

namespace Braletor.Galrovio.Revit.Options
{
    public class TransactionOptions
    {
        public TransactionOptions(string name, IFailuresPreprocessor failuresPreprocessor)
        {
            Name = name;
            FailuresPreprocessor = failuresPreprocessor;
        }

        public string Name { get; }
        public IFailuresPreprocessor FailuresPreprocessor { get; }
    }
}

namespace Braletor.Galrovio.Revit.Exceptions
{
    /// <summary>On a command's DoJob: an exception of this type and English message is shown to the user translated,
    /// and the command restarts when Restart is set.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class TaskDialogTranslationExceptionHandlerAttribute : Attribute
    {
        public TaskDialogTranslationExceptionHandlerAttribute(Type exceptionType, string englishMessage, string translation)
        {
            ExceptionType = exceptionType;
            EnglishMessage = englishMessage;
            Translation = translation;
        }

        public Type ExceptionType { get; }
        public string EnglishMessage { get; }
        public string Translation { get; }
        public bool Restart { get; set; }

        public bool Handles(Exception exception) =>
            ExceptionType.IsInstanceOfType(exception) && exception.Message == EnglishMessage;
    }
}

namespace Braletor.Galrovio.Revit.FailuresPreprocessors
{
    public class DelegateFailuresPreprocessor : IFailuresPreprocessor
    {
        private readonly Func<FailuresAccessor, FailureProcessingResult> _preprocess;

        public DelegateFailuresPreprocessor(Func<FailuresAccessor, FailureProcessingResult> preprocess)
        {
            _preprocess = preprocess;
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor) => _preprocess(failuresAccessor);
    }
}

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class DelegateElementSelectionFilter : ISelectionFilter
    {
        private readonly Func<Element, bool> _allowElement;

        public DelegateElementSelectionFilter(Func<Element, bool> allowElement)
        {
            _allowElement = allowElement;
        }

        public bool AllowElement(Element elem) => _allowElement(elem);
    }
}

namespace Braletor.Galrovio.Revit.UI.Interfaces
{
    /// <summary>What the platform hands a CAD command to build its ribbon item with; the commands here build theirs
    /// through Revit's own button.</summary>
    public interface IRibbonFactory
    {
    }
}
