// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The callbacks of a 2D export; the stand-in exporter walks the elements a view shows.</summary>
    public interface IExportContext2D
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
        RenderNodeAction OnElementBegin2D(ElementNode node);
        void OnElementEnd2D(ElementNode node);
        RenderNodeAction OnFaceEdge2D(FaceEdgeNode node);
        RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node);
        RenderNodeAction OnCurve(CurveNode node);
        RenderNodeAction OnPolyline(PolylineNode node);
        void OnLineSegment(LineSegment segment);
        void OnPolylineSegments(PolylineSegments segments);
        void OnText(TextNode node);
    }

    /// <summary>Exports a view to a context: every element the view shows, in document order.</summary>
    public class CustomExporter : APIObject
    {
        private readonly Document document;
        private readonly IExportContext2D context;

        public CustomExporter(Document document, IExportContext2D context)
        {
            this.document = document;
            this.context = context;
        }

        public bool IncludeGeometricObjects { get; set; } = true;

        public bool Export2DIncludingAnnotationObjects { get; set; }

        public bool Export2DGeometricObjectsIncludingPatternLines { get; set; }

        public bool ShouldStopOnError { get; set; }

        /// <summary>
        /// This stub makes only the view and element callbacks and ignores what OnElementBegin2D
        /// returns. Revit's exporter also reports instances, links, faces, curves, polylines and
        /// text for each element, and the property settings above shape that output. Here no line
        /// reads those settings.
        /// </summary>
        public void Export(View view)
        {
            if (!context.Start())
            {
                return;
            }
            try
            {
                if (context.OnViewBegin(new ViewNode(view.Id)) == RenderNodeAction.Proceed)
                {
                    foreach (Element e in new FilteredElementCollector(document, view.Id).ToElements())
                    {
                        if (context.IsCanceled())
                        {
                            break;
                        }
                        if (context.OnElementBegin(e.Id) == RenderNodeAction.Proceed)
                        {
                            var node = new ElementNode(e.Id);
                            context.OnElementBegin2D(node);
                            context.OnElementEnd2D(node);
                        }
                        context.OnElementEnd(e.Id);
                    }
                }
                context.OnViewEnd(view.Id);
            }
            finally
            {
                context.Finish();
            }
        }

        public void Export(IList<ElementId> viewIds)
        {
            foreach (ElementId id in viewIds)
            {
                if (document.GetElement(id) is View v)
                {
                    Export(v);
                }
            }
        }
    }

    public abstract class RenderNode : APIObject
    {
        public string NodeName { get; set; } = string.Empty;
    }

    public class ViewNode : RenderNode
    {
        internal ViewNode(ElementId viewId)
        {
            ViewId = viewId;
        }

        public ElementId ViewId { get; }
        public int LevelOfDetail => 8;
    }

    public class ElementNode : RenderNode
    {
        internal ElementNode(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }
        public ElementId LinkInstanceId => ElementId.InvalidElementId;
        public Document Document { get; internal set; }
    }

    public class InstanceNode : RenderNode
    {
        /// <summary>
        /// This is the identity for every instance in this stub; in Revit it is the instance's own
        /// transform.
        /// </summary>
        public Transform GetTransform() => Transform.Identity;
        public ElementId GetSymbolGeometryId() => ElementId.InvalidElementId;
    }

    public class LinkNode : InstanceNode
    {
        /// <summary>
        /// This is always null in this stub; in Revit it returns the linked document.
        /// </summary>
        public Document GetDocument() => null;
    }

    public class FaceNode : RenderNode
    {
        public Face GetFace() => null;
    }

    public class RPCNode : RenderNode
    {
    }

    public class LightNode : RenderNode
    {
    }

    public class MaterialNode : RenderNode
    {
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public class PolymeshTopology : APIObject
    {
        public int NumberOfPoints => 0;
    }

    public class CurveNode : RenderNode
    {
        public Curve GetCurve() => null;
    }

    public class PolylineNode : RenderNode
    {
        public PolyLine GetPolyline() => null;
    }

    public class FaceEdgeNode : RenderNode
    {
        public Edge GetFaceEdge() => null;
    }

    public class FaceSilhouetteNode : RenderNode
    {
        public Face GetFace() => null;
    }

    public class TextNode : RenderNode
    {
        public string Text { get; set; } = string.Empty;
        public XYZ Position { get; set; } = XYZ.Zero;
    }

    public class LineSegment : APIObject
    {
        public XYZ StartPoint { get; set; } = XYZ.Zero;
        public XYZ EndPoint { get; set; } = XYZ.Zero;
    }

    public class PolylineSegments : APIObject
    {
        public IList<XYZ> GetVertices() => new List<XYZ>();
    }
}
