/*
 * Supplies the geometry steps used to place spot elevations. It collects faces that carry
 * references from an element's solids, including nested instance geometry, and picks the top or
 * bottom face from those lists. It also finds a point on a face near a target and computes leader
 * bend and end points. The point and face-ranking helpers rely on GetFaceCentroid, and the leader
 * helper works from the view's scale and directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.SpotAnnotations
{
    internal static class SpotGeometryHelper
    {
        public static List<PlanarFace> GetHorizontalFaces(Element element)
        {
            var faces = new List<PlanarFace>();
            // ComputeReferences is needed so that faces carry the Reference that spot elevation
            // creation takes.
            Options options = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            var geometryElement = element.get_Geometry(options);
            if (geometryElement == null)
            {
                return faces;
            }
            CollectHorizontalFaces(geometryElement, faces);
            return faces;
        }

        private static void CollectHorizontalFaces(GeometryElement geometryElement, List<PlanarFace> faces)
        {
            foreach (GeometryObject geometryObject in geometryElement)
            {
                // A solid with no faces falls through to the instance check and is skipped.
                // Instances are expanded recursively through their instance geometry.
                if (geometryObject is Solid solid && solid.Faces.Size > 0)
                {
                    foreach (Face face in solid.Faces)
                    {
                        // Keeps faces whose normal has an absolute Z above 0.9, pointing up or
                        // down. Example: a normal of (0.3, 0, 0.95) passes, while (0.5, 0, 0.87)
                        // does not.
                        if (face is PlanarFace planarFace && planarFace.Reference != null && Math.Abs(planarFace.FaceNormal.Z) > 0.9)
                        {
                            faces.Add(planarFace);
                        }
                    }
                    continue;
                }
                if (geometryObject is GeometryInstance instance)
                {
                    var nested = instance.GetInstanceGeometry();
                    if (nested != null)
                    {
                        CollectHorizontalFaces(nested, faces);
                    }
                }
            }
        }

        public static PlanarFace GetTopFace(List<PlanarFace> faces)
        {
            // PlanarFace.Origin lies on the face's plane, so for a horizontal face its Z is the
            // face's height. An empty list gives null.
            return faces.Where(f => f.FaceNormal.Z > 0.9).OrderByDescending(f => f.Origin.Z).FirstOrDefault();
        }

        public static PlanarFace GetBottomFace(List<PlanarFace> faces)
        {
            return faces.Where(f => f.FaceNormal.Z < -0.9).OrderBy(f => f.Origin.Z).FirstOrDefault();
        }

        public static List<Face> GetAllReferencedFaces(Element element)
        {
            var faces = new List<Face>();
            var options = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            var geometryElement = element.get_Geometry(options);
            if (geometryElement == null)
            {
                return faces;
            }
            CollectReferencedFaces(geometryElement, faces);
            return faces;
        }

        private static void CollectReferencedFaces(GeometryElement geometryElement, List<Face> faces)
        {
            foreach (GeometryObject geometryObject in geometryElement)
            {
                if (geometryObject is Solid solid && solid.Faces.Size > 0)
                {
                    foreach (Face face in solid.Faces)
                    {
                        // Unlike the horizontal collector, this keeps every face that has a
                        // reference, whatever its orientation, so the fallbacks can pick sloped or
                        // curved faces.
                        if (face.Reference != null)
                        {
                            faces.Add(face);
                        }
                    }
                    continue;
                }
                if (geometryObject is GeometryInstance instance)
                {
                    var nested = instance.GetInstanceGeometry();
                    if (nested != null)
                    {
                        CollectReferencedFaces(nested, faces);
                    }
                }
            }
        }
        public static Face GetHighestFace(List<Face> faces)
        {
            // Ranks faces by centroid height. Ties keep the first collected face because OrderBy
            // is stable, and an empty list gives null.
            return faces.OrderByDescending(f => GetFaceCentroid(f).Z).FirstOrDefault();
        }

        public static Face GetLowestFace(List<Face> faces)
        {
            return faces.OrderBy(f => GetFaceCentroid(f).Z).FirstOrDefault();
        }

        public static XYZ GetPointOnFace(Face face, XYZ target)
        {
            var center = GetFaceCentroid(face);
            // Moves the target 2% of the way toward the centroid before projecting. Example: a
            // target X of 10 and a centroid X of 0 give an inset X of 9.8.
            var inset = target.Add(center.Subtract(target).Multiply(0.02));
            var projection = face.Project(inset);
            // When projection yields no result, the centroid is returned, so the method always
            // returns a point.
            if (projection is null)
            {
                return center;
            }
            return projection.XYZPoint;
        }

        public static void GetLeaderPoints(View view, XYZ point, bool withShoulder, double horizontalSign, double verticalSign, out XYZ bend, out XYZ end)
        {
            // The offsets are 5 and 15 paper millimetres, converted to feet and multiplied by the
            // view scale; a scale of 0 or less falls back to 50. Example: at 1:50 the vertical
            // offset is 50 * 5 / 304.8 ≈ 0.82 ft and the horizontal offset is ≈ 2.46 ft.
            double scale = view.Scale > 0 ? view.Scale : 50;
            double verticalOffset = scale * (5 / 304.8);
            double horizontalOffset = scale * (15 / 304.8);
            var horizontal = view.RightDirection.Multiply(horizontalSign * horizontalOffset);
            var vertical = view.UpDirection.Multiply(verticalSign * verticalOffset);
            // A zero vertical sign gives a straight leader along the right direction, with the
            // bend halfway along it.
            if (verticalSign == 0)
            {
                end = point.Add(horizontal);
                bend = point.Add(horizontal.Multiply(0.5));
                return;
            }
            // With a shoulder, the leader rises vertically to the bend and then runs horizontally
            // to the end. Without one, it runs diagonally, with the bend at the midpoint.
            if (withShoulder)
            {
                bend = point.Add(vertical);
                end = bend.Add(horizontal);
                return;
            }
            end = point.Add(vertical).Add(horizontal);
            bend = point.Add(end.Subtract(point).Multiply(0.5));
        }

        public static XYZ GetFaceCentroid(Face face)
        {
            var box = face.GetBoundingBox();
            // The middle of the UV bounding box can fall outside a trimmed face, such as an
            // L-shaped one, and projecting the evaluated point moves it onto the face. If
            // projection throws or returns null, the raw surface point is used instead.
            var uv = new UV((box.Min.U + box.Max.U) / 2, (box.Min.V + box.Max.V) / 2);
            IntersectionResult projection = null;
            try
            {
                projection = face.Project(face.Evaluate(uv));
            }
            catch (Exception) { }
            if (projection is null)
            {
                return face.Evaluate(uv);
            }
            return projection.XYZPoint;
        }
    }
}
