using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Helpers
{
    /// <summary>
    /// Includes functions for creating specialized views.
    /// </summary>
    public static class ViewCreation
    {
        /// <summary>
        /// Creates a 3D view of the given element.
        /// </summary>
        /// <param name="r">The element to create a view for.</param>
        /// <param name="threeDViewType">The type of 3D view to create.</param>
        /// <param name="cropOffset">The offset to use on each side of the element's boundings box, when
        /// setting its 3D view's section box.</param>
        /// <returns>The 3D view for the element.</returns>
        public static View3D CreateElement3DView(Element r, ElementId threeDViewType, double cropOffset)
        {
            // Each side of the element's bounding box is pushed out by cropOffset along the box's
            // own axes before it becomes the section box.
            View3D result = View3D.CreateIsometric(r.Document, threeDViewType);
            BoundingBoxXYZ bbox = r.get_BoundingBox(null);
            XYZ XDir = bbox.Transform.BasisX * cropOffset;
            XYZ YDir = bbox.Transform.BasisY * cropOffset;
            XYZ ZDir = bbox.Transform.BasisZ * cropOffset;

            bbox.Max = bbox.Max + XDir + YDir + ZDir;
            bbox.Min = bbox.Min - XDir - YDir - ZDir;
            result.SetSectionBox(bbox);
            return result;
        }

        /// <summary>
        /// Make CurveLoop from a ScopeBox, following its Geometry Settings
        /// even if it is a rectangular-shaped scope box.
        /// </summary>
        /// <param name="levelPlan">In which Level this Scope Box is located at</param>
        /// <param name="scopeBox">The Scope Box into which the geometry is to be constructed.</param>
        /// <returns>Resulting CurveLoop</returns>
        public static CurveLoop MakeCurveLoopFromScopeBoxInPlanView(ViewPlan levelPlan, Element scopeBox)
        {

            Options gOptions = new Options();
            gOptions.View = levelPlan;

            // The cast assumes that every geometry object of the scope box in this view is a
            // curve.
            List<Curve> curves = scopeBox.get_Geometry(gOptions).Cast<Curve>().ToList();
            // All lines are flattened to the lowest start-point Z so that the loop lies in one
            // plane.
            double zOffset = curves.Min(c => c.GetEndPoint(0).Z);

            IList<Curve> curvesForCurveLoop = new List<Curve>();

            // Curves that are not lines are skipped, so scope boxes with arcs lose those edges.
            foreach (Curve c in curves)
            {
                Line l = c as Line;
                if (l != null)
                {
                    XYZ s = l.GetEndPoint(0);
                    XYZ sPt = new XYZ(s.X, s.Y, zOffset);
                    XYZ eP = l.GetEndPoint(1);
                    XYZ ePt = new XYZ(eP.X, eP.Y, zOffset);
                    Line li = Line.CreateBound(sPt, ePt);
                    curvesForCurveLoop.Add(li);
                }
            }
            CurveLoop cl = CurveUtil.OrderCurvesIntoContinuousCurveLoop(curvesForCurveLoop);

            return cl;
        }

        /// <summary>
        /// Create Cube solid from a ScopeBox. The Scope Box must be a rectangular form.
        /// </summary>
        /// <param name="levelPlan">In which Level this Scope Box is located at</param>
        /// <param name="scopeBox">The Scope Box to build the solid from</param>
        public static Solid MakeCubeFromScopeBox(ViewPlan levelPlan, Element scopeBox)
        {
            Options gOptions = new Options();
            gOptions.View = levelPlan;

            List<Curve> curves = scopeBox.get_Geometry(gOptions).Cast<Curve>().ToList();
            double zOffsetBottom = curves.Min(c => c.GetEndPoint(0).Z);
            double zOffsetTop = curves.Max(c => c.GetEndPoint(0).Z);

            // Create CurveLoop of the Scope Box
            List<CurveLoop> loopList = new List<CurveLoop>();
            CurveLoop curveLoop = MakeCurveLoopFromScopeBoxInPlanView(levelPlan, scopeBox);
            loopList.Add(curveLoop);

            // The extrusion height is the spread between the lowest and highest curve start
            // points, measured up from the flattened loop.
            return GeometryCreationUtilities.CreateExtrusionGeometry(loopList, XYZ.BasisZ, zOffsetTop - zOffsetBottom);
        }

        /// <summary>
        /// Create a 3d that Crop around given Level. This method always set the view Slopped 
        /// to level Max top, else if there is no level above this level, set slopped to 10 Ft
        /// </summary>
        public static View3D CreateLevel3DView(Level level, ElementId threeDViewType, double cropOffset)
        {
            Document doc = level.Document;
            View3D view;
            using (Transaction trans = new Transaction(doc).SetErrorHandling() as Transaction)
            {
                // A transaction is only started when none is open; otherwise the caller's open
                // transaction holds the changes and commits them.
                if (!doc.IsModifiable) trans.Start("CreateLevel3DView");
                view = View3D.CreateIsometric(doc, threeDViewType);

                // The document is regenerated so the new view exists before the level's bounding
                // box is read in it.
                doc.Regenerate();
                BoundingBoxXYZ bbox = level.get_BoundingBox(view);

                Level upperLevel = doc.GetElement(level.get_Parameter(BuiltInParameter.LEVEL_UP_TO_LEVEL).AsElementId()) as Level;

                XYZ min = bbox.Min - new XYZ(cropOffset, cropOffset, cropOffset);
                // With no level above, the top is the level box plus 10 feet. The offset is
                // added to the top, so the box grows at the top as well as at the bottom.
                XYZ max = (upperLevel == null ? bbox.Max + 10 * XYZ.BasisZ : upperLevel.get_BoundingBox(view).Max) + new XYZ(cropOffset, cropOffset, cropOffset);
                BoundingBoxXYZ newbbox = new BoundingBoxXYZ
                {
                    Enabled = true,
                    Max = max,
                    Min = min
                };

                view.SetSectionBox(newbbox);

                if (trans.HasStarted()) trans.Commit();
            }
            return view;
        }

        public static ElevationMarker CreateElevationMarkerAtFace(Face face, ViewPlan plan, ElementId elevationViewTypeId, int scale, double findAngleToRotate)
        {
            Document doc = plan.Document;
            // The marker is placed one foot out along the face normal, at the plan's level
            // elevation.
            UV normalisedFacePoint = face.GetFaceCenter();
            XYZ faceNormal = face.ComputeNormal(normalisedFacePoint);
            XYZ facePoint = face.Evaluate(normalisedFacePoint);
            XYZ locationPt = new XYZ(facePoint.X, facePoint.Y, plan.GenLevel.ProjectElevation) + faceNormal.Normalize();

            ElevationMarker em = ElevationMarker.CreateElevationMarker(doc, elevationViewTypeId, locationPt, scale);

            if (em == null) return null;

            Line axis = Line.CreateBound(locationPt, locationPt + XYZ.BasisZ);
            // For angles just under pi (between 3 and 3.3), the angle is halved and the rotation
            // is applied twice, giving the same total turn in two steps.
            if (findAngleToRotate > 3 && findAngleToRotate < 3.3)
            {
                findAngleToRotate /= 2;
                ElementTransformUtils.RotateElement(doc, em.Id, axis, findAngleToRotate);
            }
            ElementTransformUtils.RotateElement(doc, em.Id, axis, findAngleToRotate);

            return em;
        }

        private static Transform GenerateSectionTransform(XYZ pt, XYZ viewDir)
        {
            Transform t = Transform.Identity;
            t.Origin = pt;
            XYZ right = viewDir.FindRightDirection();
            XYZ up = viewDir.FindUpDirection();

            // The section box uses columns right, up and view direction as X, Y and Z, so a box Z
            // of 0 to depth runs forward from the centre.
            t.set_Basis(0, right);
            t.set_Basis(1, up);
            t.set_Basis(2, viewDir);
            return t;
        }

        private static BoundingBoxXYZ GenerateSectionBoundingBox(XYZ centerPt, XYZ viewDirection, double width, double height, double depth)
        {
            BoundingBoxXYZ bb = new BoundingBoxXYZ();
            bb.Enabled = true;

            // The box is centred across its width and height, with its depth measured from the
            // section plane only.
            XYZ Max = new XYZ(width / 2, height / 2, depth);
            XYZ Min = new XYZ(-width / 2, -height / 2, 0);

            bb.Max = Max;
            bb.Min = Min;
            Transform t = GenerateSectionTransform(centerPt, viewDirection);
            if (t == null) return null;
            bb.Transform = t;
            return bb;
        }

        public static ViewSection CreateSection(Document doc, ElementId viewFamilyTypeId,
            XYZ centerPt, XYZ viewDir, double width, double height, double depth)
        {
            BoundingBoxXYZ box = GenerateSectionBoundingBox(centerPt, viewDir, width, height, depth);
            if (box == null) return null;
            return ViewSection.CreateSection(doc, viewFamilyTypeId, box);
        }
    }
}
