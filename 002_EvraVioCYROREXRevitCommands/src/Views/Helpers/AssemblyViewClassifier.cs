using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Views.Helpers
{
    /// <summary>
    /// Assembly view classification helpers.
    /// Collects the views that belong to an assembly and determines whether
    /// an exact-same orientation view is already covered.
    /// </summary>
    public static class AssemblyViewClassifier
    {
        /// <summary>
        /// Per-axis absolute tolerance applied to unit vectors after normalizing, so it compares
        /// directions, not lengths: (0, 0, 1) and (0, 0.00005, 1) match.
        /// </summary>
        private const double Tolerance = 0.0001;

        /// <summary>
        /// Returns true if the given view type is an assembly-relevant view type
        /// that can be associated with an assembly instance.
        /// </summary>
        public static bool IsAssemblyViewType(ViewType viewType)
        {
            // Types not listed here, including new enum members, fall through to false.
            switch (viewType)
            {
                case ViewType.ThreeD:
                case ViewType.FloorPlan:
                case ViewType.CeilingPlan:
                case ViewType.Elevation:
                case ViewType.Section:
                case ViewType.Detail:
                case ViewType.Rendering:
                case ViewType.Walkthrough:
                case ViewType.DrawingSheet:
                case ViewType.Legend:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds an existing assembly view with the same orientation as the reference view.
        /// Returns the first match or null if no exact match exists.
        /// </summary>
        public static View FindViewWithSameOrientation(
            View referenceView, List<View> existingAssemblyViews)
        {
            // Null or empty input means there is nothing to match, so this returns null.
            if (referenceView == null || existingAssemblyViews == null || !existingAssemblyViews.Any())
                return null;

            foreach (var candidate in existingAssemblyViews)
            {
                // Skipping the reference view's own Id keeps it from matching itself when it is
                // already in the list.
                if (candidate == null ||
                    candidate.Id == referenceView.Id)
                    continue;

                // The first match in list order is returned, so with several matching views the
                // caller's ordering decides which one comes back.
                if (ViewsHaveSameOrientation(referenceView, candidate))
                    return candidate;
            }

            return null;
        }

        /// <summary>
        /// Determines whether two views have the same orientation based on
        /// ViewDirection and UpDirection vectors (within tolerance).
        /// </summary>
        public static bool ViewsHaveSameOrientation(View view1, View view2)
        {
            if (view1 == null || view2 == null)
                return false;

            // Both must be the same type category
            bool is3D1 = view1 is View3D;
            bool is3D2 = view2 is View3D;
            // A 3D view never matches a non-3D view, even when their directions are identical.
            if (is3D1 != is3D2)
                return false;

            // 3D views match on view direction alone, so two 3D views that look the same way but
            // are rolled differently still count as the same orientation.
            if (is3D1 && is3D2)
            {
                // For 3D views compare ViewDirection only
                var dir1 = ((View3D)view1).ViewDirection;
                var dir2 = ((View3D)view2).ViewDirection;
                if (dir1 == null || dir2 == null)
                    return false;
                return AreVectorsEqual(dir1.Normalize(), dir2.Normalize());
            }
            else
            {
                var dir1 = view1.ViewDirection;
                var dir2 = view2.ViewDirection;
                var up1 = view1.UpDirection;
                var up2 = view2.UpDirection;
                if (dir1 == null || dir2 == null || up1 == null || up2 == null)
                    return false;

                var normalDir1 = dir1.Normalize();
                var normalDir2 = dir2.Normalize();
                var normalUp1 = up1.Normalize();
                var normalUp2 = up2.Normalize();

                // Direction and up are compared first; the cross product then compares the
                // right-hand axis, so only views with all three axes aligned count as the same
                // orientation.
                return AreVectorsEqual(normalDir1, normalDir2) &&
                       AreVectorsEqual(normalUp1, normalUp2) &&
                       AreVectorsEqual(normalDir1.CrossProduct(normalUp1).Normalize(),
                                       normalDir2.CrossProduct(normalUp2).Normalize());
            }
        }

        /// <summary>
        /// Collects all assembly views associated with an assembly instance.
        /// </summary>
        public static List<View> GetExistingAssemblyViews(
            AssemblyInstance assembly, List<View> allViews)
        {
            // Missing input yields an empty list rather than null, so callers can iterate the
            // result without a null check.
            if (assembly == null || allViews == null || !allViews.Any())
                return new List<View>();

            return allViews
                .Where(v => v != null &&
                            !v.IsTemplate &&
                            v.AssociatedAssemblyInstanceId != null &&
                            v.AssociatedAssemblyInstanceId == assembly.Id)
                .ToList();
        }

        private static bool AreVectorsEqual(XYZ a, XYZ b)
        {
            return a != null && b != null &&
                   Math.Abs(a.X - b.X) < Tolerance &&
                   Math.Abs(a.Y - b.Y) < Tolerance &&
                   Math.Abs(a.Z - b.Z) < Tolerance;
        }
    }
}
