using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Revit.Commands.DirectContext;
using EvraVio.CYROREX.Revit.Commands.DirectContext3D.Dimensions;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions;

/// <summary>
/// Rubber-band line for dimensioning "by line": from the picked base point to the cursor. Each time the
/// cursor moves (Track), the line is tested against the element curves of the container, the outlines of
/// the crossed elements become the lines to draw, and a live dimension over the crossed elements is shown.
/// The live dimension stays in LiveDimension until the command deletes it.
/// </summary>
public class LineJig : IDisposable
{
    private readonly UIApplication _uiApplication;
    private bool _isDrawing;

    /// <summary>
    /// The live dimension on screen and the line it was built from; default when there is none.
    /// </summary>
    public static (ElementId dimensionId, Line line) LiveDimension { get; set; }

    public ElementCurvesDC3DContainer ElementCurvesContainer { get; set; }

    public LineJigDrawingServer DrawingServer { get; } = new LineJigDrawingServer();

    /// <summary>
    /// What the live dimension needs: document, view, dimension type, the selected reference indexes, custom
    /// reference names, category id, tie condition and wall location reference.
    /// </summary>
    public (Document document, View view, Element dimensionType, List<int> references, List<string> customReferences,
        int categoryId, DimStringTieCondition tieCondition, WallLocationReference wallLocationReference) DimensionSettings { get; set; }

    public LineJig(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
    }

    /// <summary>
    /// Starts drawing: from now on Track follows the cursor.
    /// </summary>
    public void DrawJig()
    {
        if (DrawingServer.BasePoint == null)
            throw new InvalidOperationException("The jig has no base point.");

        _isDrawing = true;
        DrawingServer.RenderLines = new List<RenderableLine>();
    }

    /// <summary>
    /// Follows the cursor: updates the line, the outlines to draw and the live dimension. Does nothing before
    /// DrawJig, after Dispose, or when the cursor is on the base point.
    /// </summary>
    public void Track(XYZ cursorPoint)
    {
        if (!_isDrawing || cursorPoint == null) return;

        var document = DimensionSettings.document ?? _uiApplication.ActiveUIDocument?.Document;
        if (document == null) return;

        var basePoint = DrawingServer.BasePoint;
        if (basePoint.DistanceTo(cursorPoint) <= document.Application.ShortCurveTolerance) return;

        var line = Line.CreateBound(basePoint, cursorPoint);
        DrawingServer.CurrentLine = line;
        DrawingServer.RenderLines = ElementCurvesContainer?.GenerateRenderLines(line) ?? new List<RenderableLine>();

        UpdateLiveDimension(document, line);
    }

    private void UpdateLiveDimension(Document document, Line line)
    {
        DeleteLiveDimension(document, LiveDimension.dimensionId);
        LiveDimension = default;

        var view = DimensionSettings.view;
        var crossing = ElementCurvesDC3DContainer.LineAndElementsCrossingLine.elementsCrossingLine;
        if (view == null || crossing == null || crossing.Count < 2) return;

        var curves = ElementCurvesContainer.ElementCurvesDC3D;
        var dimElements = crossing
            .Select(element => new DimElement(new ModelElement(element),
                curves.FirstOrDefault(x => x.Element.Id == element.Id)?.ElementCurve))
            .ToList();
        var refinery = new DimensionRefinery(line, dimElements);

        using var transaction = new Transaction(document, "Live Dimension");
        transaction.Start();
        try
        {
            var references = DimReferencesOrchestrator.GetDimElementReferences(view, refinery,
                DimensionSettings.references ?? new List<int>(), DimensionSettings.customReferences ?? new List<string>(),
                DimensionSettings.tieCondition, DimensionSettings.wallLocationReference,
                DimensionSettings.categoryId, null);
            if (references == null || references.Size < 2)
            {
                transaction.RollBack();
                return;
            }

            var dimension = DimensionSettings.dimensionType is DimensionType dimensionType
                ? document.Create.NewDimension(view, line, references, dimensionType)
                : document.Create.NewDimension(view, line, references);
            transaction.Commit();
            LiveDimension = (dimension.Id, line);
        }
        catch (Exception)
        {
            // A live dimension is only a preview; a line whose references cannot be dimensioned shows none.
            if (transaction.HasStarted() && !transaction.HasEnded()) transaction.RollBack();
        }
    }

    /// <summary>
    /// Deletes the live dimension if it is still in the document.
    /// </summary>
    public static void DeleteLiveDimension(Document document, ElementId dimensionId)
    {
        if (document == null || dimensionId == null || dimensionId == ElementId.InvalidElementId) return;
        if (document.GetElement(dimensionId) == null) return;

        using var transaction = new Transaction(document, "Delete Live Dimension");
        transaction.Start();
        document.Delete(dimensionId);
        transaction.Commit();
    }

    public void Dispose()
    {
        _isDrawing = false;
        DrawingServer.RenderLines = new List<RenderableLine>();
        DrawingServer.CurrentLine = null;
    }
}

/// <summary>
/// What the jig draws: the base point, the line to the cursor and the outlines of the crossed elements.
/// </summary>
public class LineJigDrawingServer
{
    public XYZ BasePoint { get; set; }

    public Line CurrentLine { get; set; }

    public IList<RenderableLine> RenderLines { get; set; } = new List<RenderableLine>();
}
