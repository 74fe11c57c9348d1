/*
 * Builds the ReferenceArray for dimensioning cable trays, ducts, pipes, fabrication pipework and
 * fabrication hangers from a list of DimElement items. Every method walks its list in order and
 * handles grids first, through ReferenceExtractorUtil.GetElementReference. For any other item it
 * picks a reference in this priority: the selected face, then a rebuilt reference for a linked
 * element, then the endpoints or reference of a selected line, then a reference to the whole
 * element. The array follows input order, but a selected line can add two entries where other
 * items add one. Cable trays and pipes that run vertically are dimensioned to a point on their
 * view geometry.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences
{
    public static class MEPReferenceExtractor
    {
        /// <summary>
        /// Cable trays follow the shared priority order, with one extra case for trays whose
        /// location curve runs vertically, where the whole-element reference is swapped for a point
        /// taken from the tray's geometry in this view.
        /// </summary>
        public static ReferenceArray GetCableReferenceReferences(View view, IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                // Grids get a reference from GetElementReference, which prefers the grid line
                // drawn in this view. If that comes back null, nothing is added. The continue
                // skips the face, link and line branches below.
                if (dimElement.ModelElement?.Element is Grid)
                {
                    var gridReference = ReferenceExtractorUtil.GetElementReference(dimElement, view);
                    if (gridReference != null)
                    {
                        referenceArray.Append(gridReference);
                    }
                    continue;
                }

                Reference reference;
                // A selected face always wins. The link and line branches are only tried when no
                // face was picked.
                if (dimElement.Face != null)
                {
                    reference = dimElement.Face.Reference;
                }
                else if (dimElement.ModelElement.IsLinkedElement)
                {
                    // The reference is parsed in the host document (RevitState.Document) from the
                    // link-based string that GetStableRepresentationString builds with id 0.
                    reference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                }
                else
                {
                    // A line that carries endpoint references adds two entries, begin and then
                    // end, and the continue stops the element reference from also being added.
                    if (dimElement.LineWithEndPointReferences != null)
                    {
                        var begin = dimElement.LineWithEndPointReferences.GetEndPointReference(0);
                        var end = dimElement.LineWithEndPointReferences.GetEndPointReference(1);
                        referenceArray.Append(begin);
                        referenceArray.Append(end);
                        continue;
                    }

                    // This is the default whole-element reference. The vertical check below may
                    // replace it.
                    reference = new Reference(dimElement.ModelElement.Element);
                    var cableTray = dimElement.ModelElement.Element as CableTray;
                    // A tray counts as vertical when its curve direction is parallel to the Z
                    // axis, so it shows in plan as a point rather than a run. If its geometry
                    // holds no Line, the whole-element reference is kept.
                    if (cableTray?.Location is LocationCurve locationCurve && locationCurve.Curve != null && locationCurve.Curve.Direction().IsParallel(XYZ.BasisZ))
                    {
                        // ComputeReferences is needed so that the returned lines carry references.
                        // IncludeNonVisibleObjects lets hidden lines qualify. Setting View gives
                        // the geometry as it is shown in this view. A null geometry leaves
                        // elements null, and the branch is skipped.
                        var elements = dimElement.ModelElement.Element.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true, View = view })?.Cast<GeometryObject>();
                        if (elements != null && elements.Any(x => x is Line))
                        {
                            var lineGeometry = (elements.OfType<Line>()).FirstOrDefault();
                            if (lineGeometry != null)
                            {
                                // The start point (index 0) of the first Line found becomes the
                                // reference, which gives the dimension a single point to measure
                                // to.
                                reference = lineGeometry.GetEndPointReference(0);
                            }
                        }
                    }
                }

                referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// Ducts follow the same priority order as cable trays but have no vertical special case,
        /// so a duct with no face and no line always gets a whole-element reference.
        /// </summary>
        public static ReferenceArray GetDuctElementReferences(View view, IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                if (dimElement.ModelElement?.Element is Grid)
                {
                    var gridReference = ReferenceExtractorUtil.GetElementReference(dimElement, view);
                    if (gridReference != null)
                    {
                        referenceArray.Append(gridReference);
                    }
                    continue;
                }

                Reference reference;
                if (dimElement.Face != null)
                {
                    reference = dimElement.Face.Reference;
                }
                else if (dimElement.ModelElement.IsLinkedElement)
                {
                    reference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                }
                else
                {
                    if (dimElement.LineWithEndPointReferences != null)
                    {
                        var begin = dimElement.LineWithEndPointReferences.GetEndPointReference(0);
                        var end = dimElement.LineWithEndPointReferences.GetEndPointReference(1);
                        referenceArray.Append(begin);
                        referenceArray.Append(end);
                        continue;
                    }

                    reference = new Reference(dimElement.ModelElement.Element);
                }

                referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// Pipes are handled exactly like cable trays: a pipe whose location curve is parallel to Z
        /// is dimensioned to the start point of the first Line in its view geometry.
        /// </summary>
        public static ReferenceArray GetPipeReferences(View view, IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                if (dimElement.ModelElement?.Element is Grid)
                {
                    var gridReference = ReferenceExtractorUtil.GetElementReference(dimElement, view);
                    if (gridReference != null)
                    {
                        referenceArray.Append(gridReference);
                    }
                    continue;
                }

                Reference reference;
                if (dimElement.Face != null)
                {
                    reference = dimElement.Face.Reference;
                }
                else if (dimElement.ModelElement.IsLinkedElement)
                {
                    reference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                }
                else
                {
                    if (dimElement.LineWithEndPointReferences != null)
                    {
                        var begin = dimElement.LineWithEndPointReferences.GetEndPointReference(0);
                        var end = dimElement.LineWithEndPointReferences.GetEndPointReference(1);
                        referenceArray.Append(begin);
                        referenceArray.Append(end);
                        continue;
                    }

                    reference = new Reference(dimElement.ModelElement.Element);
                    var pipe = dimElement.ModelElement.Element as Pipe;
                    if (pipe?.Location is LocationCurve locationCurve && locationCurve.Curve != null && locationCurve.Curve.Direction().IsParallel(XYZ.BasisZ))
                    {
                        var elements = dimElement.ModelElement.Element.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true, View = view })?.Cast<GeometryObject>();
                        if (elements != null && elements.Any(x => x is Line))
                        {
                            var lineGeometry = (elements.OfType<Line>()).FirstOrDefault();
                            if (lineGeometry != null)
                            {
                                reference = lineGeometry.GetEndPointReference(0);
                            }
                        }
                    }
                }

                referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// Fabrication pipework differs from the methods above in two ways. A selected line adds
        /// only its own reference instead of its two endpoints. And no whole-element fallback
        /// exists, so an element that is not linked and has no face or line adds nothing.
        /// </summary>
        public static ReferenceArray GetFabricationPipeworkReferences(View view, IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                if (dimElement.ModelElement?.Element is Grid)
                {
                    var gridReference = ReferenceExtractorUtil.GetElementReference(dimElement, view);
                    if (gridReference != null)
                    {
                        referenceArray.Append(gridReference);
                    }
                    continue;
                }

                // The reference starts as null so that the guard at the end can drop items that
                // matched no branch.
                Reference reference = null;
                if (dimElement.Face != null)
                {
                    reference = dimElement.Face.Reference;
                }
                else if (dimElement.ModelElement.IsLinkedElement)
                {
                    reference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                }
                else
                {
                    if (dimElement.LineWithEndPointReferences != null)
                    {
                        var begin = dimElement.LineWithEndPointReferences.Reference;
                        referenceArray.Append(begin);
                        continue;
                    }
                }

                if (reference != null)
                {
                    referenceArray.Append(reference);
                }
            }

            return referenceArray;
        }

        /// <summary>
        /// Fabrication hangers follow the pipework rules, but a selected point is checked before a
        /// selected line, and that point is re-addressed through the hanger element.
        /// </summary>
        public static ReferenceArray GetFabricationHangersReferences(View view, IList<DimElement> dimElements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in dimElements)
            {
                if (dimElement.ModelElement?.Element is Grid)
                {
                    var gridReference = ReferenceExtractorUtil.GetElementReference(dimElement, view);
                    if (gridReference != null)
                    {
                        referenceArray.Append(gridReference);
                    }
                    continue;
                }

                Reference reference = null;
                if (dimElement.Face != null)
                {
                    reference = dimElement.Face.Reference;
                }
                else if (dimElement.ModelElement.IsLinkedElement)
                {
                    reference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                }
                else
                {
                    if (dimElement.PointWithReference != null)
                    {
                        // The point's reference is turned into its stable string in the element's
                        // own document, which is also the document it is parsed back in below.
                        var stableRef = dimElement.PointWithReference.Reference.ConvertToStableRepresentation(dimElement.ModelElement.Element.Document);
                        // The new string is the element UniqueId, then ":0:INSTANCE:", then the
                        // point's stable string.
                        var representation = $"{dimElement.ModelElement.Element.UniqueId}:0:INSTANCE:{stableRef}";
                        var begin = Reference.ParseFromStableRepresentation(dimElement.ModelElement.Element.Document, representation);
                        referenceArray.Append(begin);
                        continue;
                    }

                    // This is reached only when no point was selected. The line's own reference is
                    // added once.
                    if (dimElement.LineWithEndPointReferences != null)
                    {
                        var begin = dimElement.LineWithEndPointReferences.Reference;
                        referenceArray.Append(begin);
                        continue;
                    }
                }

                if (reference != null)
                {
                    referenceArray.Append(reference);
                }
            }

            return referenceArray;
        }


    }
}
