/*
 * Gathers the MEP elements visible in a view and turns each into a flat record for annotation
 * planning. Linear records hold paper-space end points, elevations, section size, insulation,
 * slope, flow and underground state; point records hold a paper-space location and tag text.
 * Collect walks the enabled disciplines and their enabled category rules in settings order. It
 * runs one view-scoped collector per rule and sends each element either to CollectLinear, for MEP
 * curves with a location curve, or to CollectPoint. A shared seen-set keeps each element in at
 * most one record. Per-element failures drop only that element, and failed property reads fall
 * back to zero or empty values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.Enums.SmartAnnotation;
using EvraVio.CYROREX.Model.SmartAnnotation;

namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation;

/// <summary>
/// One pipe, duct or other MEP curve as collected from the view. Paper points come from the sheet
/// mapper, Z values stay in model feet, and values that could not be read stay zero, false or
/// empty.
/// </summary>
internal sealed class CollectedLinear
{
    public Element Element = null!;
    public string UniqueId = "";
    public MEPDiscipline Discipline;
    public SmartAnnotationCategoryRule Rule = null!;
    public SmartAnnotationDisciplineSettings DisciplineSettings = null!;
    /// <summary>
    /// Paper-space projection of the curve's first end point, with EndPaper from the second end
    /// point, so the order follows the curve's own direction.
    /// </summary>
    public Point2D StartPaper;
    public Point2D EndPaper;
    public double StartZFeet;
    public double EndZFeet;
    /// <summary>
    /// Round connectors give the diameter here and other profiles give the connector height; zero
    /// when the curve has no end connector.
    /// </summary>
    public double SectionHeightFeet;
    public double WallThicknessFeet;
    public double InsulationFeet;
    public double ParameterSlope;
    public bool FlowDefined;
    public bool IsVertical;
    public bool IsUnderground;
    public string SizeText = "";
    public string SystemText = "";
}

/// <summary>
/// A non-curve element, such as a fitting, fixture or piece of equipment, reduced to one anchor
/// point in paper space and one label.
/// </summary>
internal sealed class CollectedPoint
{
    public Element Element = null!;
    public string UniqueId = "";
    public MEPDiscipline Discipline;
    public SmartAnnotationCategoryRule Rule = null!;
    public SmartAnnotationDisciplineSettings DisciplineSettings = null!;
    public Point2D LocationPaper;
    public double ZFeet;
    public string TagText = "";
    public bool IsEquipment;
}

/// <summary>
/// Reads the model only and creates or changes nothing, so it can run without a transaction.
/// </summary>
internal static class SmartAnnotationCollector
{
    public static (List<CollectedLinear> Linears, List<CollectedPoint> Points) Collect(
        Document doc, View view, SheetSpaceMapper mapper,
        SmartAnnotationSettings settings, HashSet<int>? selectedCategories = null)
    {
        var linears = new List<CollectedLinear>();
        var points = new List<CollectedPoint>();
        // Shared across every discipline and rule, so the first rule in settings order that
        // accepts an element claims it, and later rules for the same category skip it.
        var seen = new HashSet<ElementId>();
        double referenceLevelZ = ReferenceLevelZ(view);
        // A null or empty selection means every enabled rule is collected.
        bool filterBySelection = selectedCategories is { Count: > 0 };

        foreach (var discipline in settings.Disciplines.Where(d => d.Enabled))
        {
            foreach (var rule in discipline.CategoryRules.Where(r => r.Enabled))
            {
                if (filterBySelection && !selectedCategories!.Contains(rule.CategoryId))
                    continue;

                FilteredElementCollector collector;
                try
                {
                    // Casting a stored integer to BuiltInCategory can yield a category the
                    // collector rejects; that throws here, and the catch below skips only this
                    // rule.
                    collector = new FilteredElementCollector(doc, view.Id)
                        .OfCategory((BuiltInCategory)rule.CategoryId)
                        .WhereElementIsNotElementType();
                }
                catch (Exception)
                {
                    continue;
                }

                foreach (var element in collector)
                {
                    // A null result means the element's system could not be determined, so it is
                    // accepted under whichever discipline is being walked.
                    var ruleDiscipline = ResolveDiscipline(element);
                    // An element owned by another discipline is skipped before it is added to
                    // seen, so the matching discipline's own pass can still claim it later.
                    if ((ruleDiscipline ?? discipline.Discipline) != discipline.Discipline)
                        continue;
                    if (!seen.Add(element.Id))
                        continue;

                    if (element is MEPCurve mepCurve
                        && mepCurve.Location is LocationCurve locationCurve)
                    {
                        CollectLinear(doc, view, mapper, discipline, rule, mepCurve,
                            locationCurve, referenceLevelZ, linears);
                    }
                    else
                    {
                        CollectPoint(view, mapper, discipline, rule, element, points);
                    }
                }
            }
        }

        return (linears, points);
    }

    /// <summary>
    /// Elevation of the view's associated level, used as the reference for the BelowReferenceLevel
    /// underground rule. Views without a level, or any read failure, give 0.
    /// </summary>
    private static double ReferenceLevelZ(View view)
    {
        try
        {
            return view.GenLevel?.Elevation ?? 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Derives the discipline from the element's actual system rather than its category. A pipe
    /// uses its piping system, a duct is always Hvac, and a family instance uses the first
    /// connector attached to a piping system. Anything else, including a pipe with no piping
    /// system, returns null.
    /// </summary>
    internal static MEPDiscipline? ResolveDiscipline(Element element)
    {
        try
        {
            if (element is Pipe pipe && pipe.MEPSystem is PipingSystem pipingSystem)
                return FromPipeSystem(pipingSystem.SystemType.ToString());
            if (element is Duct)
                return MEPDiscipline.Hvac;
            if (element is FamilyInstance { MEPModel.ConnectorManager: { } connectors })
            {
                foreach (Connector connector in connectors.Connectors)
                {
                    if (connector.MEPSystem is PipingSystem system)
                        return FromPipeSystem(system.SystemType.ToString());
                }
            }
        }
        catch (Exception)
        {
            // Ownership cannot be established; the caller falls back to the
            // rule's own discipline.
        }

        return null;
    }

    /// <summary>
    /// Matching is by the system type's enum name. Any name not recognised as plumbing or fire
    /// protection maps to Piping / Hydronic.
    /// </summary>
    private static MEPDiscipline FromPipeSystem(string systemType)
    {
        // Examples: "Sanitary" and any name starting with "Domestic", such as DomesticHotWater,
        // give PlumbingDrainage; "FireProtectWet" gives FireProtection; "SupplyHydronic" gives
        // PipingHydronic.
        if (systemType == "Sanitary" || systemType == "Vent"
            || systemType.StartsWith("Domestic", StringComparison.Ordinal))
            return MEPDiscipline.PlumbingDrainage;
        if (systemType.StartsWith("FireProtect", StringComparison.Ordinal))
            return MEPDiscipline.FireProtection;
        return MEPDiscipline.PipingHydronic;
    }

    /// <summary>
    /// Fills one linear record from the curve's end points and connector data and appends it. Any
    /// exception before the Add means no record is added for this element.
    /// </summary>
    private static void CollectLinear(
        Document doc, View view, SheetSpaceMapper mapper,
        SmartAnnotationDisciplineSettings discipline,
        SmartAnnotationCategoryRule rule, MEPCurve mepCurve,
        LocationCurve locationCurve, double referenceLevelZ,
        List<CollectedLinear> linears)
    {
        try
        {
            Curve curve = locationCurve.Curve;
            XYZ p0 = curve.GetEndPoint(0);
            XYZ p1 = curve.GetEndPoint(1);

            var element = new CollectedLinear
            {
                Element = mepCurve,
                UniqueId = mepCurve.UniqueId,
                Discipline = discipline.Discipline,
                Rule = rule,
                DisciplineSettings = discipline,
                StartPaper = mapper.ToPaper(p0),
                EndPaper = mapper.ToPaper(p1),
                StartZFeet = p0.Z,
                EndZFeet = p1.Z,
            };

            // Vertical means the rise is larger than the plan length. For example, ends (0,0,0)
            // and (1,0,3) give a horizontal length of 1 against a rise of 3, so the curve is
            // vertical.
            double horizontal = Math.Sqrt(Math.Pow(p1.X - p0.X, 2) + Math.Pow(p1.Y - p0.Y, 2));
            element.IsVertical = Math.Abs(p1.Z - p0.Z) > horizontal;

            Connector? endConnector = FirstEndConnector(mepCurve);
            if (endConnector != null)
            {
                element.SectionHeightFeet = endConnector.Shape == ConnectorProfileType.Round
                    ? endConnector.Radius * 2
                    : endConnector.Height;
            }

            element.SizeText = SizeText(mepCurve, endConnector);
            element.SystemText = SystemText(mepCurve);
            // The section height is passed as the outside diameter, so the wall thickness depends
            // on the end connector read just above.
            element.WallThicknessFeet = PipeWallThickness(mepCurve, element.SectionHeightFeet);
            element.InsulationFeet = InsulationThickness(doc, mepCurve);
            element.ParameterSlope = ParameterSlope(mepCurve);
            element.FlowDefined = HasDefinedFlow(mepCurve);
            // The higher of the two end elevations is passed, so a sloped run counts as below the
            // level only when its top end is also below it.
            element.IsUnderground = IsUnderground(mepCurve, discipline, referenceLevelZ,
                Math.Max(p0.Z, p1.Z));

            linears.Add(element);
        }
        catch (Exception)
        {
            // Degenerate elements are skipped.
        }
    }

    /// <summary>
    /// Anchors at the location point when there is one, or otherwise at the centre of the element's
    /// bounding box in this view. Elements with neither are dropped.
    /// </summary>
    private static void CollectPoint(View view, SheetSpaceMapper mapper,
        SmartAnnotationDisciplineSettings discipline,
        SmartAnnotationCategoryRule rule, Element element, List<CollectedPoint> points)
    {
        try
        {
            XYZ? point = (element.Location as LocationPoint)?.Point;
            if (point == null)
            {
                BoundingBoxXYZ? box = element.get_BoundingBox(view);
                if (box == null)
                    return;
                point = (box.Min + box.Max) / 2;
            }

            // The equipment flag comes from the rule's category, not from the element's own
            // category.
            bool equipment = rule.CategoryId == (int)BuiltInCategory.OST_MechanicalEquipment
                || rule.CategoryId == (int)BuiltInCategory.OST_ElectricalEquipment;

            points.Add(new CollectedPoint
            {
                Element = element,
                UniqueId = element.UniqueId,
                Discipline = discipline.Discipline,
                Rule = rule,
                DisciplineSettings = discipline,
                LocationPaper = mapper.ToPaper(point),
                ZFeet = point.Z,
                TagText = PointTagText(element),
                IsEquipment = equipment,
            });
        }
        catch (Exception)
        {
            // Degenerate elements are skipped.
        }
    }

    /// <summary>
    /// Returns the first connector of type End in enumeration order, or null. The same connector
    /// supplies both the section height and the fallback size text.
    /// </summary>
    private static Connector? FirstEndConnector(MEPCurve mepCurve)
    {
        try
        {
            foreach (Connector connector in mepCurve.ConnectorManager.Connectors)
            {
                if (connector.ConnectorType == ConnectorType.End)
                    return connector;
            }
        }
        catch (Exception)
        {
            // No connector geometry.
        }

        return null;
    }

    /// <summary>
    /// Uses the calculated size parameter as stored when it is non-empty. Otherwise the text is
    /// built from connector geometry converted from feet to millimetres. For example, radius 0.25
    /// ft gives 0.5 × 304.8 = 152.4, shown as "152 mmø".
    /// </summary>
    private static string SizeText(MEPCurve mepCurve, Connector? endConnector)
    {
        try
        {
            Parameter? parameter = mepCurve.get_Parameter(
                BuiltInParameter.RBS_CALCULATED_SIZE);
            string? text = parameter?.AsString();
            if (!string.IsNullOrEmpty(text))
                return text;
        }
        catch (Exception)
        {
            // Fall through to the connector geometry.
        }

        if (endConnector == null)
            return "";
        if (endConnector.Shape == ConnectorProfileType.Round)
            return $"{Math.Round(endConnector.Radius * 2 * 304.8)} mmø";
        return $"{Math.Round(endConnector.Width * 304.8)}x{Math.Round(endConnector.Height * 304.8)} mm";
    }

    /// <summary>
    /// Prefers a parameter named "System Abbreviation", then the system's name, then an empty
    /// string.
    /// </summary>
    private static string SystemText(MEPCurve mepCurve)
    {
        try
        {
            Parameter? abbreviation = mepCurve.LookupParameter("System Abbreviation");
            string? text = abbreviation?.AsString();
            if (!string.IsNullOrEmpty(text))
                return text;
            return mepCurve.MEPSystem?.Name ?? "";
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Half the difference between the outside diameter and the calculated inner diameter. For
    /// example, 0.5 ft outside and 0.4 ft inside gives 0.05 ft. Returns 0 when the inner diameter
    /// is missing or not positive, or when it is not smaller than the outside diameter.
    /// </summary>
    private static double PipeWallThickness(MEPCurve mepCurve, double outsideDiameter)
    {
        try
        {
            Parameter? parameter = mepCurve.get_Parameter(
                BuiltInParameter.RBS_PIPE_CALCULATED_INNER_DIAMETER);
            double? innerDiameter = parameter?.AsDouble();
            if (innerDiameter.HasValue && innerDiameter.Value > 0 && outsideDiameter > innerDiameter.Value)
                return (outsideDiameter - innerDiameter.Value) / 2;
        }
        catch (Exception)
        {
            // No wall data.
        }

        return 0;
    }

    /// <summary>
    /// Takes the thickness of the first attached insulation element found. Returns 0 when there is
    /// none.
    /// </summary>
    private static double InsulationThickness(Document doc, MEPCurve mepCurve)
    {
        try
        {
            foreach (ElementId id in InsulationLiningBase.GetInsulationIds(doc, mepCurve.Id))
            {
                if (doc.GetElement(id) is InsulationLiningBase insulation)
                    return insulation.Thickness;
            }
        }
        catch (Exception)
        {
            // No insulation data.
        }

        return 0;
    }

    private static double ParameterSlope(MEPCurve mepCurve)
    {
        try
        {
            Parameter? parameter = mepCurve.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
            // Returns the raw internal value of the slope parameter, or 0 when the curve has no
            // slope parameter.
            return parameter?.AsDouble() ?? 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Flow counts as defined as soon as one End connector has a direction other than
    /// Bidirectional.
    /// </summary>
    private static bool HasDefinedFlow(MEPCurve mepCurve)
    {
        try
        {
            foreach (Connector connector in mepCurve.ConnectorManager.Connectors)
            {
                if (connector.ConnectorType == ConnectorType.End
                    && connector.Direction != FlowDirectionType.Bidirectional)
                    return true;
            }
        }
        catch (Exception)
        {
            // No flow data.
        }

        return false;
    }

    private static bool IsUnderground(MEPCurve mepCurve,
        SmartAnnotationDisciplineSettings discipline, double referenceLevelZ, double topZ)
    {
        try
        {
            // Unrecognised rule values fall out of the switch and return false.
            switch (discipline.UndergroundRule)
            {
                case UndergroundRule.BelowReferenceLevel:
                    return topZ < referenceLevelZ;
                case UndergroundRule.ParameterFlag:
                    if (string.IsNullOrEmpty(discipline.UndergroundParameterName))
                        return false;
                    Parameter? parameter = mepCurve.LookupParameter(discipline.UndergroundParameterName);
                    // Only a stored integer value of exactly 1 marks the curve as underground; a
                    // parameter that is missing or holds any other value does not.
                    return parameter != null && parameter.AsInteger() == 1;
            }
        }
        catch (Exception)
        {
            // Unreadable elevation.
        }

        return false;
    }

    /// <summary>
    /// Uses the Mark value when it is non-empty. Reading the name sits outside the try, so a
    /// failure there is caught by CollectPoint, which then drops the element.
    /// </summary>
    private static string PointTagText(Element element)
    {
        try
        {
            Parameter? mark = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
            string? text = mark?.AsString();
            if (!string.IsNullOrEmpty(text))
                return text;
        }
        catch (Exception)
        {
            // Fall back to the family and type name.
        }

        return element.Name;
    }
}

/// <summary>
/// One planned annotation to create, together with the host data that later goes into its ownership
/// mark. The tag and spot fields are filled according to Kind.
/// </summary>
internal sealed class CreationOrder
{
    public PlannedAnnotation Plan = null!;
    public OrderKind Kind;
    public Element? HostElement;
    public string HostUniqueId = "";
    public string HostHash = "";
    public string Text = "";
    public string TagTypeUniqueId = "";
    public double RotationRadians;
    public string SpotTypeUniqueId = "";
    public Reference? SpotReference;
    public XYZ? SpotOrigin;
}

/// <summary>
/// Per-view result: annotations to create, review entries, existing elements to delete, and a count
/// of existing annotations kept.
/// </summary>
internal sealed class ViewAnnotationPlan
{
    public View View = null!;
    public List<CreationOrder> Orders = new();
    public List<ReviewEntry> Review = new();
    public List<ElementId> ToDelete = new();
    public int KeptExisting;
}
