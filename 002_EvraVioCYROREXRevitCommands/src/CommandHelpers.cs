/*
 * Builds element and sheet names from naming schemes, and maps linked-model geometry and
 * visibility into the host document. GetElementSheetName turns id strings into elements and passes
 * them to GetSettingString, which reads each parameter unit through GetParameterFromNamingUnit.
 * The linked-element helpers share RevitState.Document as the host document and use its link
 * instances, via TransformPointToCurrentDocumentCoordinates and
 * TransformCurveToCurrentDocumentCoordinates, to bring link coordinates into host coordinates. The
 * view helpers decide whether a point falls inside a view's extents, build a view's bounding box,
 * and thin stacked rebar before tagging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Core.State;
using Document = Autodesk.Revit.DB.Document;
using EvraVio.CYROREX.Core.Parameters;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Exceptions;
using View = Autodesk.Revit.DB.View;
using System.Numerics;
using Plane = Autodesk.Revit.DB.Plane;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Tags.Helpers;
using EvraVio.CYROREX.Core.Elements;

namespace EvraVio.CYROREX.Revit.Commands
{
    /// <summary>
    /// Every member is static and no state is kept between calls, apart from what RevitState holds.
    /// </summary>
    public class CommandHelpers
    {
        /// <summary>
        /// Widens each side of the crop-loop box in IsPointInsideCurveLoop, so a projected point
        /// lying on the boundary within rounding error still counts as inside.
        /// </summary>
        private const double TOLERANCE = 0.000001;

        /// <summary>
        /// Each id is either a plain string looked up in doc through GetElement's string overload,
        /// or "id@documentTitle", looked up in the open document with that title. Malformed ids and
        /// unknown titles are logged as failed and skipped. Ids that resolve to no element are
        /// skipped without a log. The resolved elements, in input order, become the candidates that
        /// GetSettingString reads parameters from.
        /// </summary>
        public static string GetElementSheetName(Document doc, NamingScheme SheetNaming, string[] ids)
        {
            List<Element> elements = [];
            foreach (string id in ids)
            {
                if (id.Contains("@"))
                {
                    var subs = id.Split('@');
                    // A second '@' gives more than two pieces, so "a@b@c" splits into three and is
                    // rejected here.
                    if (subs.Length != 2)
                    {
                        new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = $"Invalid format for id '{id}'. Expected format 'elementId@documentTitle'."
                        }.Log();
                        continue;
                    }
                    // Open documents come from RevitState.Document's application, not from doc.
                    // The title comparison is exact and case-sensitive, and the first match wins.
                    var selectedDoc = RevitState.Document.Application.Documents.OfType<Document>().FirstOrDefault(x => x.Title.Equals(subs.ElementAt(1)));
                    if (selectedDoc == null)
                    {
                        new TaskLog() { Status = Status.Failed, Notes = "Document selected is invalid." }.Log();
                        continue;
                    }

                    var el = selectedDoc.GetElement(subs.FirstOrDefault());
                    if (el != null)
                    {
                        elements.Add(el);
                    }
                }
                else
                {
                    var el = doc.GetElement(id);
                    if (el != null)
                    {
                        elements.Add(el);
                    }
                }
            }

            var els = elements.Any() ? elements.ToArray() : [];

            var sb = new StringBuilder();
            sb.Append(GetSettingString(SheetNaming, els));
            return sb.ToString();
        }

        /// <summary>
        /// Units are processed in scheme order. A parameter unit takes its value from the first
        /// element that has the parameter, with every prohibited character replaced by '-'. A user
        /// unit adds its fixed text. A missing parameter is logged and then thrown as
        /// CYROREXException, so no partial name is returned. Example without separators: values "A"
        /// and "B" give parts ["A", " ", "B", " "]. Dropping the last part leaves "A B", which
        /// becomes "A B" again under AllCaps.
        /// </summary>
        public static string GetSettingString(NamingScheme ns, params Element[] elements)
        {
            IList<string> parts = [];
            foreach (var item in ns.GetNamingSchemeUnits())
            {
                // A unit of any other type keeps this empty string, yet it is still added, along
                // with its trailing space when separators are off.
                string part = "";
                if (item is ParameterNamingUnit pvm)
                {
                    var param = GetParameterFromNamingUnit(pvm, elements);
                    if (param == null)
                    {
                        new TaskLog()
                        {
                            ElementAction = ElementAction.Error,
                            Notes = $"Could not find parameter '{pvm.ParameterName}' for naming view.",
                            Status = Status.Failed
                        }.Log();
                        throw new CYROREXException($"Could not find parameter '{pvm.ParameterId}' '{pvm.ParameterName}' for naming view.");
                    }

                    var parameterValue = param.ParameterToString();
                    // A null value skips the whole unit, including its trailing space, so no
                    // double space appears.
                    if (parameterValue == null)
                        continue;

                    part = new string(parameterValue.Select(c => NamingSchemeUtil.ProhibitedViewAndSheetNameCharacters.Contains(c) ? '-' : c).ToArray());
                }
                else if (item is UserNamingUnit unit)
                {
                    part = unit.Value;
                }

                parts.Add(part);

                // Without separators a space follows every part, and the last one is removed after
                // the loop.
                if (!ns.UseSeparators)
                {
                    parts.Add(" ");
                }
            }
            // The Any check stops an empty scheme from calling RemoveAt(-1).
            if (!ns.UseSeparators && parts.Any())
            {
                parts.RemoveAt(parts.Count - 1);
            }
            if (!ns.AllCaps)
            {
                return string.Concat(parts);
            }
            return string.Concat(parts).ToUpper();
        }

        /// <summary>
        /// Linked elements are grouped by the title of their source document. For each link
        /// instance matching that title, the elements of categoryId that are visible in the host
        /// view through that link are collected. Only those whose UniqueId matches an element in
        /// the group are kept, each wrapped with its instance. An element placed through two
        /// visible instances therefore yields two entries. If viewId is not a View, every input is
        /// wrapped without visibility filtering.
        /// </summary>
        public static List<ModelElement> GetLinkedElementsVisibleInView(ElementId viewId, ElementId categoryId, List<Element> linkedElements)
        {
            List<ModelElement> splittedColumns = [];
            var linksGroup = linkedElements.GroupBy(x => x.Document.Title);
            if (RevitState.Document.GetElement(viewId) is not View view)
            {
                return linkedElements.Select(x => new ModelElement(x)).ToList();
            }
            foreach (var group in linksGroup)
            {
                var columns = group.ToList();
                foreach (var instance in RevitState.Document.GetLinkInstancesFromString(group.Key))
                {
                    if (instance != null &&
                        instance.IsValidObject &&
                        instance.GetLinkDocument() != null)
                    {

                        // This overload of the collector takes the host document, the host view
                        // and a link instance id, and returns the linked document's elements
                        // visible in that host view.
                        var linkColumns = new FilteredElementCollector(RevitState.Document, viewId, instance.Id)
                            .OfCategoryId(categoryId)
                            .WhereElementIsNotElementType()
                            .WhereElementIsViewIndependent()
                            .ToList();

                        foreach (var elementId in linkColumns)
                        {
                            if (columns.Any(x => x.UniqueId.Equals(elementId.UniqueId)))
                            {
                                splittedColumns.Add(new ModelElement(instance, elementId));
                            }
                        }
                    }
                }
            }

            return splittedColumns;
        }

        /// <summary>
        /// Returns null when the element has no box for the view, and returns host-element boxes
        /// unchanged. For linked elements the box returned by get_BoundingBox is modified in place.
        /// If linkedNameAndId matches no instance in view.Document, the corners come back
        /// untransformed.
        /// </summary>
        public static BoundingBoxXYZ GetLinkedElementBoundingBox(Element el, View view, bool isLinkedElement, string linkedNameAndId)
        {
            BoundingBoxXYZ bb = el.get_BoundingBox(view);
            if (bb == null)
            {
                return null;
            }
            if (!isLinkedElement)
                return bb;

            // Min and Max are transformed separately; under a rotated link each axis takes the
            // lower and the upper of the two.
            var transformedMinPoint = TransformPointToCurrentDocumentCoordinates(bb.Min, view.Document, linkedNameAndId);
            var transformedMaxPoint = TransformPointToCurrentDocumentCoordinates(bb.Max, view.Document, linkedNameAndId);
            bb.Min = new XYZ(Math.Min(transformedMinPoint.X, transformedMaxPoint.X), Math.Min(transformedMinPoint.Y, transformedMaxPoint.Y), Math.Min(transformedMinPoint.Z, transformedMaxPoint.Z));
            bb.Max = new XYZ(Math.Max(transformedMinPoint.X, transformedMaxPoint.X), Math.Max(transformedMinPoint.Y, transformedMaxPoint.Y), Math.Max(transformedMinPoint.Z, transformedMaxPoint.Z));
            return bb;
        }

        /// <summary>
        /// Returns null for anything other than a room. A host room returns its own Level. For a
        /// linked room a host level is searched for, first by exact name, then by the room level's
        /// elevation after the link transform. Example: a linked level at 10.0 in a link raised by
        /// 2.0 matches a host level whose ProjectElevation equals 12.0. Because the elevation
        /// comparison is exact double equality, a difference from rounding gives null.
        /// </summary>
        public static Level GetLevelIdOfRoom(ModelElement modelElement)
        {
            if (modelElement.Element is not Room room)
                return null;

            if (!modelElement.IsLinkedElement)
            {
                return room.Level;
            }

            var levels = new FilteredElementCollector(RevitState.Document)
                .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels))
                .ToElements()
                .OfType<Level>()
                .ToList();

            // Levels are matched by name first; elevation is only the fallback.
            var levelByName = levels.FirstOrDefault(l => l.Name.Equals(room.Level.Name));

            if (levelByName != null)
            {
                return levelByName;
            }

            // The identifier is rebuilt as "linkTitle@instanceId", the same shape
            // TransformPointToCurrentDocumentCoordinates resolves. Only Z is used, and the link's
            // rotation about Z does not change it.
            var elevationTransformed = TransformPointToCurrentDocumentCoordinates(
                new XYZ(0, 0, room.Level.ProjectElevation),
                RevitState.Document,
                $"{ modelElement.RevitLinkInstance.GetLinkDocument().Title}@{ modelElement.RevitLinkInstance.Id}"
            );

            var levelByElevation = levels.FirstOrDefault(x => x.ProjectElevation.Equals(elevationTransformed.Z));

            return levelByElevation ?? null;
        }

        /// <summary>
        /// Applies the total transform of the link instance named by linkedNameAndId in document.
        /// Example: a pure translation of (10,0,0) maps (1,2,3) to (11,2,3). When no instance is
        /// found the point is returned unchanged, so callers cannot tell a host point from an
        /// unresolved link.
        /// </summary>
        public static XYZ TransformPointToCurrentDocumentCoordinates(XYZ point, Document document, string linkedNameAndId)
        {
            var revitLinkInstance = document.GetLinkInstanceFromString(linkedNameAndId);
            if (revitLinkInstance != null)
            {
                Transform transform = revitLinkInstance.GetTotalTransform();

                return transform.OfPoint(point);
            }
            return point;
        }

        /// <summary>
        /// A null instance means the curve already lies in host coordinates. Otherwise a new
        /// transformed curve is returned.
        /// </summary>
        public static Curve TransformCurveToCurrentDocumentCoordinates(RevitLinkInstance revitLinkInstance, Curve curve)
        {
            if (revitLinkInstance == null)
                return curve;

            Autodesk.Revit.DB.Transform totalTransform = revitLinkInstance.GetTotalTransform();

            return curve.CreateTransformed(totalTransform);
        }

        /// <summary>
        /// Non-grids give null. A host grid uses its view-specific extent, the first curve, so the
        /// result follows the grid ends as drawn in this view. A linked grid uses its model curve
        /// moved into host coordinates.
        /// </summary>
        public static Curve GetGridCurveBasedOnModelElement(ModelElement modelElement, View view)
        {
            if (modelElement.Element is not Grid grid)
                return null;

            if (!modelElement.IsLinkedElement)
                return grid.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();

            Curve curve = grid.Curve;
            return CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, curve);
        }

        /// <summary>
        /// Same pattern for edges: host edges return AsCurve directly, and linked edges are
        /// transformed by their instance.
        /// </summary>
        public static Curve GetEdgeCurveBasedOnModelElement(ModelElement modelElement, Edge edge)
        {
            if (!modelElement.IsLinkedElement)
            {
                return edge.AsCurve();
            }
            var curve = edge.AsCurve();
            return CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, curve);
        }

        /// <summary>
        /// Plan views, whose up direction is not Z, are handled first. With the VIEWER_CROP_REGION
        /// parameter nonzero they use a full 3D box test. Otherwise only Z is checked, with 0.5 of
        /// slack above the top: for Max.Z 10, a point at z 10.4 passes and one at 10.6 fails. Other
        /// views project the point onto the plane of the first crop loop and return false when
        /// there is no crop shape.
        /// </summary>
        public static bool IsPointInsideView(View view, BoundingBoxXYZ viewBoundingBoxXyz, XYZ testPoint)
        {
            if (!view.UpDirection.IsParallel(XYZ.BasisZ) && view is ViewPlan plan)
            {
                if (plan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() != 0)
                {
                    return viewBoundingBoxXyz.Contains(testPoint);
                }
                return viewBoundingBoxXyz.Min.Z <= testPoint.Z &&
                       testPoint.Z <= viewBoundingBoxXyz.Max.Z + 0.5;
            }

            var shape = view.GetCropRegionShapeManager();
            var curveLoop = shape.GetCropShape().FirstOrDefault();
            if (curveLoop == null)
            {
                return false;
            }

            var plane = curveLoop.GetPlane();
            // With the crop active, the projected point passes if it lies within the box of any
            // crop loop.
            if (view.CropBoxActive)
            {
                var projectedPos = plane.ProjectOnto(testPoint);
                var cropShape = shape.GetCropShape();
                if (cropShape != null && cropShape.Any())
                {
                    foreach (var curveLoopItem in cropShape)
                    {
                        if (IsPointInsideCurveLoop(projectedPos, curveLoopItem))
                            return true;
                    }
                    return false;
                }
                return viewBoundingBoxXyz.Contains(projectedPos);
            }
            else
            {
                // With the crop inactive, the point must lie on the side of the crop plane facing
                // away from the view direction, and within the far-clip offset when far clipping
                // is on.
                var viewDepthParam = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_ACTIVE_FAR);
                var activeViewDepth = viewDepthParam.AsInteger();
                var projectedPos = plane.ProjectOnto(testPoint);
                // The target vector uses testPoint's X and Y with Z set to 0. The normal is the
                // negated ViewDirection.
                if (!IsPointVisibleInView(new Vector3((float)testPoint.X, (float)testPoint.Y, (float)0),
                        new Vector3((float)projectedPos.X, (float)projectedPos.Y, (float)projectedPos.Z),
                        new Vector3((float)view.ViewDirection.Negate().X, (float)view.ViewDirection.Negate().Y, (float)view.ViewDirection.Negate().Z)))
                {
                    return false;
                }
                if (activeViewDepth != 0)
                {
                    var viewDepth = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).AsDouble();
                    return projectedPos.DistanceTo(testPoint) <= viewDepth;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Approximates the loop by the axis-aligned box of its curves' start points, widened by
        /// TOLERANCE. A point inside that box but outside a non-rectangular loop still returns
        /// true. Any exception from building the box returns false.
        /// </summary>
        private static bool IsPointInsideCurveLoop(XYZ point, CurveLoop curveLoop)
        {
            if (curveLoop == null)
                return false;

            try
            {
                var boundingBox = BoundingBoxUtil.CreateBoundingBoxFromPoints(
                    curveLoop.Select(c => c.GetEndPoint(0)).ToList());

                return point.X >= boundingBox.Min.X - TOLERANCE && point.X <= boundingBox.Max.X + TOLERANCE &&
                       point.Y >= boundingBox.Min.Y - TOLERANCE && point.Y <= boundingBox.Max.Y + TOLERANCE &&
                       point.Z >= boundingBox.Min.Z - TOLERANCE && point.Z <= boundingBox.Max.Z + TOLERANCE;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// distance is the signed offset of the point from viewPlane along the normalized
        /// viewDirection. Example: plane through the origin, viewDirection (0,1,0) and point
        /// (3,-2,5) give projection (3,0,5) and distance -2.
        /// </summary>
        public static bool IsPointInsideView(View view, Plane viewPlane, XYZ viewDirection, XYZ testPoint)
        {

            const double tolerance = 0.000001;
            viewDirection = viewDirection.Normalize();


            XYZ projectedPos = viewPlane.ProjectOnto(testPoint);
            double distance = (testPoint - projectedPos).DotProduct(viewDirection);

            // For plan views, testPoint.Z is compared directly with the cut-plane and bottom-clip
            // offsets from the view range.
            if (!view.UpDirection.IsParallel(XYZ.BasisZ) && view is ViewPlan viewPlan)
            {
                var vr = viewPlan.GetViewRange();

                var top = vr.GetOffset(PlanViewPlane.CutPlane);
                var bottom = vr.GetOffset(PlanViewPlane.BottomClipPlane);

                var z = testPoint.Z;

                return z <= top && z >= bottom;
            }

            // With the crop active, any point on the plane or on the side opposite viewDirection
            // passes, and no lateral check is made.
            if (view.CropBoxActive)
            {
                return distance <= tolerance;
            }

            var viewDepthParam = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_ACTIVE_FAR);
            var activeViewDepth = viewDepthParam.AsInteger();

            if (distance > tolerance)
                return false;

            // Continuing the example, a far-clip offset of 1.5 rejects the point, since its
            // distance to the projection is 2.
            if (activeViewDepth != 0)
            {
                var viewDepth = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).AsDouble();
                return projectedPos.DistanceTo(testPoint) <= viewDepth;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the target lies on the plane or on the side the normal points to.
        /// Example: normal (0,0,1), plane point at the origin and target (0,0,-1) give a dot
        /// product of -1, which returns false.
        /// </summary>
        public static bool IsPointVisibleInView(Vector3 targetPoint, Vector3 planePoint, Vector3 planeNormal)
        {
            Vector3 vectorFromViewerToPoint = targetPoint - planePoint;
            double distance = Vector3.Dot(planeNormal, vectorFromViewerToPoint);
            return distance >= 0;
        }

        /// <summary>
        /// Sections with an active crop and Z as up get the box of the crop-loop start points. When
        /// there is a single loop and far clipping is on, Max is moved along -ViewDirection by the
        /// far offset. Other views with Z as up, and non-plan views, return the view's own box
        /// unchanged. Plans keep the view box's X and Y, but Z becomes the cut-plane and
        /// bottom-clip elevations.
        /// </summary>
        public static BoundingBoxXYZ GetViewBoundingBox(View view)
        {
            if (view.CropBoxActive &&
                view.UpDirection.IsParallel(XYZ.BasisZ) &&
                view is ViewSection)
            {
                var crops = view.GetCropRegionShapeManager().GetCropShape().ToList();

                if (crops == null || !crops.Any())
                    return null;

                var points = crops.SelectMany(x => x).Select(e => e.GetEndPoint(0)).ToList();
                var boundingBoxCrop = BoundingBoxUtil.CreateBoundingBoxFromPoints(points);

                // With more than one crop loop, no depth is added.
                if (crops.Count() == 1 &&
                    view.get_Parameter(BuiltInParameter.VIEWER_BOUND_ACTIVE_FAR).AsInteger() != 0)
                {
                    var dept = view.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).AsDouble();
                    boundingBoxCrop.Max = boundingBoxCrop.Max.MovePointByVectorAndDistance(view.ViewDirection.Negate(), dept);
                }
                return boundingBoxCrop;
            }

            var bb = view.get_BoundingBox(null);

            if (view.UpDirection.IsParallel(XYZ.BasisZ))
            {
                return bb;
            }

            ViewPlan viewPlan = null;

            if (!view.UpDirection.IsParallel(XYZ.BasisZ) && view is ViewPlan viewPlanNotXY)
            {
                viewPlan = viewPlanNotXY;
            }

            if (viewPlan == null)
            {
                return bb;
            }

            // For view planes, get or calculate a bounding box

            var cropManager0 = viewPlan.GetViewRange();

            var topLevelOffset = 0.0;
            // When a plane's level id resolves to no Level, the elevation stays 0 and the offset
            // alone is used. Example: a cut plane on a level at 10 with offset 4 gives a top of
            // 14.
            var topLevelId = cropManager0.GetLevelId(PlanViewPlane.CutPlane);
            Level levelTop = null;
            if (topLevelId != null)
            {
                levelTop = view.Document.GetElement(topLevelId) as Level;
            }

            if (levelTop != null)
            {
                topLevelOffset = levelTop.ProjectElevation;
            }
            var topProjectedZ = topLevelOffset + cropManager0.GetOffset(PlanViewPlane.CutPlane);

            var bottomLevelOffset = 0.0;
            var bottomLevelId = cropManager0.GetLevelId(PlanViewPlane.BottomClipPlane);
            Level levelBottom = null;
            if (bottomLevelId != null)
            {
                levelBottom = view.Document.GetElement(bottomLevelId) as Level;
            }
            if (levelBottom != null)
            {
                bottomLevelOffset = levelBottom.ProjectElevation;
            }

            var bottomProjectedZ = bottomLevelOffset + cropManager0.GetOffset(PlanViewPlane.BottomClipPlane);

            bb.Max = new XYZ(bb.Max.X, bb.Max.Y, topProjectedZ);
            bb.Min = new XYZ(bb.Min.X, bb.Min.Y, bottomProjectedZ);

            return bb;
        }

        /// <summary>
        /// Expects at least one element, since elements[0] is read before the loop. Elements are
        /// tried in the given order, and the first non-null parameter with the unit's ParameterId
        /// wins. Returns null if none has it.
        /// </summary>
        private static Parameter GetParameterFromNamingUnit(ParameterNamingUnit pvm, params Element[] elements)
        {
            var doc = elements[0].Document;
            Queue<Element> queue = new(elements);

            Parameter param = null;
            while (param == null && queue.Count > 0)
            {
                param = queue.Dequeue().GetParameterById(pvm.ParameterId);
            }

            return param;
        }

        /// <summary>
        /// In plan views, rebar are grouped by their box centre snapped to a 0.55 grid in X and Y,
        /// and each group keeps the rebar with the highest box top. Example: centres (1.0, 2.0) and
        /// (1.2, 2.1) both snap to (1.1, 2.2), so only one survives. Rebar without a box are
        /// dropped.
        /// </summary>
        public static List<TagElement> FilterOutStackedRebarElements(View view, List<TagElement> rebarElements)
        {
            List<TagElement> filteredRebars = new();

            if (view is ViewPlan)
            {
                double roundingUnit = 0.55;

                Dictionary<(double, double), List<TagElement>> rebarGroups = new();

                foreach (TagElement rebar in rebarElements)
                {
                    BoundingBoxXYZ bb = rebar.ElementBeingTagged.get_BoundingBox(null);

                    if (bb != null)
                    {
                        XYZ center = (bb.Min + bb.Max) / 2;

                        var roundedCenter = (
                            Math.Round(center.X / roundingUnit) * roundingUnit,
                            Math.Round(center.Y / roundingUnit) * roundingUnit
                        );

                        if (!rebarGroups.ContainsKey(roundedCenter))
                        {
                            rebarGroups[roundedCenter] = new List<TagElement>();
                        }

                        rebarGroups[roundedCenter].Add(rebar);
                    }
                }

                foreach (var group in rebarGroups.Values)
                {
                    if (group.Count > 1)
                    {
                        TagElement highestRebar = group.OrderByDescending(rebar => rebar.ElementBeingTagged.get_BoundingBox(null).Max.Z).First();

                        filteredRebars.Add(highestRebar);
                    }
                    else
                    {
                        filteredRebars.Add(group.FirstOrDefault());
                    }
                }

                return filteredRebars;
            }

            // Views that are neither plans nor have Z as up return an empty list, so every input
            // is dropped.
            if (!view.UpDirection.IsParallel(XYZ.BasisZ))
            {
                return filteredRebars;
            }

            // Views with Z as up group rebar by centre Z snapped to 0.55, and each group keeps its
            // first rebar in input order rather than the highest.
            double unit = 0.55;
            Dictionary<double, List<TagElement>> rebarGroups2 = new();
            foreach (TagElement rebar in rebarElements)
            {
                BoundingBoxXYZ bb = rebar.ElementBeingTagged.get_BoundingBox(null);

                if (bb != null)
                {
                    XYZ center = (bb.Min + bb.Max) / 2;
                    double roundedZ = Math.Round(center.Z / unit) * unit;

                    if (!rebarGroups2.ContainsKey(roundedZ))
                    {
                        rebarGroups2[roundedZ] = new List<TagElement>();
                    }

                    rebarGroups2[roundedZ].Add(rebar);
                }
            }

            foreach (var group in rebarGroups2.Values)
            {
                filteredRebars.Add(group.FirstOrDefault());
            }
            return filteredRebars;
        }
    }
}
