/*
 * Finds which elements are actually drawn in a view. A Revit CustomExporter walks the view and
 * calls back into this context: every callback only returns Proceed or does nothing, except
 * OnElementBegin2D, which records the element's id. The static helper builds a fresh context, runs
 * the export to the end, then appends the caller's extra ids. Each call needs its own context,
 * because the id set is instance state filled as the export runs.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Views.Helpers
{
    public class ExportContext2D : IExportContext2D
    {
        /// <summary>
        /// Filled during CustomExporter.Export; being a set, an element reported more than once by
        /// the exporter is stored only once.
        /// </summary>
        public HashSet<ElementId> VisibleElementIds { get; } = new HashSet<ElementId>();

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId)
        {
        }

        public void OnEndView(ElementId elementId)
        {
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
        }

        public RenderNodeAction OnCurve(CurveNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public RenderNodeAction OnPolyline(PolylineNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnLineSegment(LineSegment segment)
        {
        }

        public void OnPolylineSegments(PolylineSegments segments)
        {
        }

        public void OnText(TextNode node)
        {
        }

        /// <summary>
        /// Returning true lets the export go ahead; returning false here would stop the exporter
        /// before any element callbacks run.
        /// </summary>
        public bool Start()
        {
            return true;
        }

        public void Finish()
        {
        }

        /// <summary>
        /// Always false, so the export is never cut short and the set covers the whole view.
        /// </summary>
        public bool IsCanceled()
        {
            return false;
        }

        /// <summary>
        /// Proceed is what lets the exporter go on into the view's contents, so the 2D element
        /// callbacks below get reached.
        /// </summary>
        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public void OnRPC(RPCNode node)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {
        }

        public void OnPolymesh(PolymeshTopology node)
        {
        }

        public void OnElementEnd2D(ElementNode node)
        {
        }

        public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
        {
            return RenderNodeAction.Proceed;
        }

        /// <summary>
        /// The only callback with an effect: each element the exporter begins drawing in 2D adds
        /// its id to VisibleElementIds.
        /// </summary>
        public RenderNodeAction OnElementBegin2D(ElementNode node)
        {
            VisibleElementIds.Add(node.ElementId);
            return RenderNodeAction.Proceed;
        }

        internal static List<ElementId> GetVisibleElementIdsInView(View view, IEnumerable<ElementId> elementIdsToInclude)
        {
            var exportContext = new ExportContext2D();
            // The using block disposes the exporter once the ids have been read.
            using (CustomExporter customExporter = new CustomExporter(view.Document, exportContext))
            {
                customExporter.Export(view);
                // Concat does not deduplicate, so an id that was both exported and passed in shows
                // up twice, with the passed-in ids following the set's contents.
                return exportContext.VisibleElementIds.Concat(elementIdsToInclude).ToList();
            }
        }
    }
}
