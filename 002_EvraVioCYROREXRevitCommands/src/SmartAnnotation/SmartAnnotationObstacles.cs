/*
 * Fills an occupancy grid with the paper-space areas that new annotations must avoid, and tags
 * created annotations with ownership data so later runs can find them. Seed marks three kinds of
 * area: bounding boxes of model elements and existing annotations, a square at each grid-line end,
 * and bands outside the view's crop frame. Elements in the excluded set are left out of the grid.
 * The ownership part stores an owner key, host unique id and host position hash in extensible
 * storage on each annotation, and reads them back from tags, text notes and spot dimensions in a
 * view.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.SmartAnnotation;

namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation;

internal static class SmartAnnotationObstacles
{
    private const double GridBubbleRadiusMm = 6;
    private const double CropMarginMm = 3;

    public static void Seed(Document doc, View view, SheetSpaceMapper mapper,
        OccupancyGrid grid, HashSet<ElementId> excluded)
    {
        // The three seeding passes are independent, so their order only changes the order of
        // insertion into the grid.
        SeedElements(doc, view, mapper, grid, excluded);
        SeedDatums(doc, view, mapper, grid);
        SeedCropFrame(view, mapper, grid);
    }

    private static void SeedElements(Document doc, View view, SheetSpaceMapper mapper,
        OccupancyGrid grid, HashSet<ElementId> excluded)
    {
        foreach (Element element in new FilteredElementCollector(doc, view.Id)
            .WhereElementIsNotElementType())
        {
            try
            {
                if (excluded.Contains(element.Id))
                    continue;

                ObstacleKind kind;
                // Existing annotations and model geometry are inserted under different kinds.
                // Every other element, such as one with no category or a non-model category, adds
                // no obstacle.
                if (element is IndependentTag or TextNote or Dimension or SpotDimension
                    or AnnotationSymbol)
                {
                    kind = ObstacleKind.ExistingAnnotation;
                }
                else if (element.Category is { CategoryType: CategoryType.Model })
                {
                    kind = ObstacleKind.ModelGeometry;
                }
                else
                {
                    continue;
                }

                BoundingBoxXYZ? box = element.get_BoundingBox(view);
                if (box == null)
                    continue;
                // The whole view-space bounding box is mapped to paper space, so diagonal or
                // irregular elements block their full enclosing rectangle.
                grid.Insert(mapper.ToPaper(box), kind);
            }
            catch (Exception)
            {
                // Elements without sheet-space geometry are skipped.
            }
        }
    }

    private static void SeedDatums(Document doc, View view, SheetSpaceMapper mapper,
        OccupancyGrid grid)
    {
        foreach (Element element in new FilteredElementCollector(doc, view.Id)
            .OfClass(typeof(Grid)))
        {
            try
            {
                if (element is not Grid gridLine)
                    continue;
                Curve curve = gridLine.Curve;
                // Each end of the grid line gets a square as wide as the bubble's diameter, 12 ×
                // 12 around the end point, whether or not a bubble is shown there.
                foreach (int index in new[] { 0, 1 })
                {
                    Point2D end = mapper.ToPaper(curve.GetEndPoint(index));
                    grid.Insert(Rect2D.FromCenter(end,
                        GridBubbleRadiusMm * 2, GridBubbleRadiusMm * 2), ObstacleKind.ExistingAnnotation);
                }
            }
            catch (Exception)
            {
                // A datum without an end point is skipped.
            }
        }
    }

    private static void SeedCropFrame(View view, SheetSpaceMapper mapper, OccupancyGrid grid)
    {
        try
        {
            if (!view.CropBoxActive)
                return;
            BoundingBoxXYZ? crop = view.CropBox;
            if (crop == null)
                return;

            // Crop corners are in the crop box's own coordinates, so they are transformed to model
            // space before mapping; a null transform is treated as identity.
            Transform transform = crop.Transform ?? Transform.Identity;
            Point2D first = mapper.ToPaper(transform.OfPoint(crop.Min));
            Point2D second = mapper.ToPaper(transform.OfPoint(crop.Max));
            // Pulls the usable frame inward by the margin on every side. For example, a paper
            // frame from (0,0) to (100,50) becomes (3,3)–(97,47).
            double minX = Math.Min(first.X, second.X) + CropMarginMm;
            double minY = Math.Min(first.Y, second.Y) + CropMarginMm;
            double maxX = Math.Max(first.X, second.X) - CropMarginMm;
            double maxY = Math.Max(first.Y, second.Y) - CropMarginMm;

            // Top and bottom bands span the full width plus this extent on both sides, and left
            // and right strips fill the gap between them. Together they block everything outside
            // the inner frame for 2000 units.
            const double Band = 2000;
            grid.Insert(new Rect2D(minX - Band, maxY, maxX + Band, maxY + Band), ObstacleKind.CropMargin);
            grid.Insert(new Rect2D(minX - Band, minY - Band, maxX + Band, minY), ObstacleKind.CropMargin);
            grid.Insert(new Rect2D(minX - Band, minY, minX, maxY), ObstacleKind.CropMargin);
            grid.Insert(new Rect2D(maxX, minY, maxX + Band, maxY), ObstacleKind.CropMargin);
        }
        catch (Exception)
        {
            // No crop volume or an unreadable transform.
        }
    }
}

internal static class SmartAnnotationOwnership
{
    private static readonly Guid SchemaGuid = new("b5a1c7e2-4f3d-4a8b-9c6e-1d2f3a4b5c6d");
    private const string SchemaName = "EvraVioSmartAnnotation";
    private const string FieldOwnerKey = "OwnerKey";
    private const string FieldHostUid = "HostUid";
    private const string FieldHostHash = "HostHash";

    /// <summary>
    /// Returns the registered schema, or registers it with three string fields that any add-in can
    /// read and write.
    /// </summary>
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema GetOrCreateSchema()
    {
        var schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(SchemaGuid);
        if (schema != null)
            return schema;

        var builder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(SchemaGuid);
        builder.SetSchemaName(SchemaName);
        builder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
        builder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
        builder.AddSimpleField(FieldOwnerKey, typeof(string));
        builder.AddSimpleField(FieldHostUid, typeof(string));
        builder.AddSimpleField(FieldHostHash, typeof(string));
        return builder.Finish();
    }

    /// <summary>
    /// Replaces any earlier entity of this schema on the annotation. Because the element is
    /// modified, the call must run inside an open transaction.
    /// </summary>
    public static void Mark(Element annotation, string ownerKey, string hostUid, string hostHash)
    {
        var entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(GetOrCreateSchema());
        entity.Set(FieldOwnerKey, ownerKey);
        entity.Set(FieldHostUid, hostUid);
        entity.Set(FieldHostHash, hostHash);
        annotation.SetEntity(entity);
    }

    /// <summary>
    /// If the schema has never been registered, no annotation can carry it, so an empty list is
    /// returned. Only tags, text notes and spot dimensions are searched, so a mark on any other
    /// type is never read back.
    /// </summary>
    public static List<OwnedAnnotation> CollectOwned(Document doc, View view)
    {
        var result = new List<OwnedAnnotation>();
        var schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(SchemaGuid);
        if (schema == null)
            return result;

        var filter = new ElementMulticlassFilter(new List<Type>
        {
            typeof(IndependentTag), typeof(TextNote), typeof(SpotDimension),
        });

        foreach (Element element in new FilteredElementCollector(doc, view.Id).WherePasses(filter))
        {
            try
            {
                Autodesk.Revit.DB.ExtensibleStorage.Entity entity = element.GetEntity(schema);
                if (entity == null || !entity.IsValid())
                    continue;
                result.Add(new OwnedAnnotation
                {
                    Annotation = element,
                    OwnerKey = entity.Get<string>(FieldOwnerKey) ?? "",
                    HostUid = entity.Get<string>(FieldHostUid) ?? "",
                    HostHash = entity.Get<string>(FieldHostHash) ?? "",
                });
            }
            catch (Exception)
            {
                // Annotations without a readable ownership entity are skipped.
            }
        }

        return result;
    }

    /// <summary>
    /// Position fingerprint of the host: the bounding-box centre with each coordinate rounded to 3
    /// decimals, such as (1.23456, 2, -0.5) giving "1.235|2|-0.5". It falls back to the model
    /// bounding box when the element has none in the view. It is empty when there is no box or a
    /// read fails, and it changes once the host moves beyond the rounding.
    /// </summary>
    public static string HashHost(Element element, View view)
    {
        try
        {
            BoundingBoxXYZ? box = element.get_BoundingBox(view)
                ?? element.get_BoundingBox(null);
            if (box == null)
                return "";
            XYZ center = (box.Min + box.Max) / 2;
            return $"{Math.Round(center.X, 3)}|{Math.Round(center.Y, 3)}|{Math.Round(center.Z, 3)}";
        }
        catch (Exception)
        {
            return "";
        }
    }

    public sealed class OwnedAnnotation
    {
        public Element Annotation = null!;
        public string OwnerKey = "";
        public string HostUid = "";
        public string HostHash = "";
    }
}
