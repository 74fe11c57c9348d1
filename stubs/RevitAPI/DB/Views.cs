// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A view. Keeps its orientation, crop box, scale, hidden elements and category settings.</summary>
    public class View : Element
    {
        /// <summary>
        /// Element overrides are not stored here: SetElementOverrides has an empty body and
        /// GetElementOverrides always returns fresh default settings. Revit, by contrast, keeps the
        /// overrides set for an element and returns them afterwards.
        /// </summary>
        private readonly HashSet<ElementId> hiddenElements = new HashSet<ElementId>();
        private readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> categoryOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private BoundingBoxXYZ cropBox = new BoundingBoxXYZ { Min = new XYZ(-50, -50, -50), Max = new XYZ(50, 50, 50) };
        private readonly ViewCropRegionShapeManager cropManager;

        public View()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Views);
            cropManager = new ViewCropRegionShapeManager(this);
        }

        /// <summary>Stand-in host hook: the view type; subclasses set it when created.</summary>
        public ViewType ViewType { get; set; } = ViewType.Undefined;

        /// <summary>The family name shown in the title (for example "Floor Plan").</summary>
        internal virtual string FamilyLabel
        {
            get
            {
                switch (ViewType)
                {
                    case ViewType.FloorPlan: return "Floor Plan";
                    case ViewType.CeilingPlan: return "Reflected Ceiling Plan";
                    case ViewType.EngineeringPlan: return "Structural Plan";
                    case ViewType.AreaPlan: return "Area Plan";
                    case ViewType.Elevation: return "Elevation";
                    case ViewType.Section: return "Section";
                    case ViewType.Detail: return "Detail View";
                    case ViewType.ThreeD: return "3D View";
                    case ViewType.DrawingSheet: return "Sheet";
                    case ViewType.Schedule: return "Schedule";
                    case ViewType.Legend: return "Legend";
                    case ViewType.DraftingView: return "Drafting View";
                    default: return ViewType.ToString();
                }
            }
        }

        public virtual string Title => FamilyLabel + ": " + Name;

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public bool IsTemplate { get; set; }

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public bool CropBoxActive { get; set; }

        public bool CropBoxVisible { get; set; } = true;

        /// <summary>The crop box; the getter answers a copy, as a value.</summary>
        public BoundingBoxXYZ CropBox
        {
            get => cropBox?.Copy();
            set
            {
                Document?.RequireModifiable();
                cropBox = value?.Copy();
                Document?.MarkModified(this);
            }
        }

        internal void SetCropBoxQuietly(BoundingBoxXYZ box)
        {
            cropBox = box?.Copy();
        }

        internal void HideElementsQuietly(IEnumerable<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
                hiddenElements.Add(id);
            }
        }

        public ElementId GenLevelId { get; set; } = ElementId.InvalidElementId;

        public Level GenLevel => Document?.GetElement(GenLevelId) as Level;

        public ElementId AssociatedAssemblyInstanceId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Kept in VIEW_DETAIL_LEVEL, which the views the API creates hold writable.</summary>
        public ViewDetailLevel DetailLevel
        {
            get => (ViewDetailLevel)get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).AsInteger();
            set => EnsureBuiltIn(BuiltInParameter.VIEW_DETAIL_LEVEL, "Detail Level", StorageType.Integer, (int)value);
        }

        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;

        public ViewDiscipline Discipline { get; set; } = ViewDiscipline.Coordination;

        public int Scale
        {
            get => get_Parameter(BuiltInParameter.VIEW_SCALE)?.AsInteger() ?? 100;
            set
            {
                Document?.RequireModifiable();
                EnsureBuiltIn(BuiltInParameter.VIEW_SCALE, "View Scale", StorageType.Integer, value);
                Document?.MarkModified(this);
            }
        }

        public SketchPlane SketchPlane { get; set; }

        public bool IsModifiable => true;

        public bool CanBePrinted => ViewType != ViewType.Schedule && ViewType != ViewType.ProjectBrowser;

        /// <summary>The view's outline on paper (in feet); stand-in: the crop box scaled.</summary>
        public BoundingBoxUV Outline
        {
            get
            {
                if (OutlineOverride != null)
                {
                    return OutlineOverride;
                }
                double s = Scale <= 0 ? 1 : Scale;
                BoundingBoxXYZ box = cropBox ?? new BoundingBoxXYZ();
                return new BoundingBoxUV(box.Min.X / s, box.Min.Y / s, box.Max.X / s, box.Max.Y / s);
            }
        }

        /// <summary>Stand-in host hook: the outline the view answers.</summary>
        public BoundingBoxUV OutlineOverride { get; set; }

        public ViewCropRegionShapeManager GetCropRegionShapeManager() => cropManager;

        public bool CanViewBeDuplicated(ViewDuplicateOption duplicateOption) =>
            ViewType != ViewType.DrawingSheet && ViewType != ViewType.ProjectBrowser && ViewType != ViewType.SystemBrowser && ViewType != ViewType.Internal
            && !(duplicateOption == ViewDuplicateOption.AsDependent && (ViewType == ViewType.ThreeD || ViewType == ViewType.Schedule || ViewType == ViewType.Legend || ViewType == ViewType.DraftingView));

        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            if (!CanViewBeDuplicated(duplicateOption))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The view cannot be duplicated.");
            }
            var copy = (View)Document.CopyElement(this);
            copy.Name = UniqueName(Document, Name + (duplicateOption == ViewDuplicateOption.AsDependent ? " - Dependent" : " Copy"));
            if (duplicateOption == ViewDuplicateOption.AsDependent)
            {
                copy.PrimaryViewId = Id;
            }
            if (duplicateOption == ViewDuplicateOption.WithDetailing)
            {
                foreach (Element owned in Document.AllElements.Where(e => e.OwnerViewId == Id).ToList())
                {
                    Element c = Document.CopyElement(owned);
                    c.OwnerViewId = copy.Id;
                }
            }
            return copy.Id;
        }

        public ElementId PrimaryViewId { get; set; } = ElementId.InvalidElementId;

        public ElementId GetPrimaryViewId() => PrimaryViewId;

        public ICollection<ElementId> GetDependentViewIds() =>
            (Document?.AllElements ?? Enumerable.Empty<Element>()).OfType<View>().Where(v => v.PrimaryViewId == Id).Select(v => v.Id).ToList();

        internal static string UniqueName(Document document, string wanted)
        {
            string name = wanted;
            int n = 1;
            while (document.AllElements.OfType<View>().Any(v => v.Name == name))
            {
                name = wanted + " " + n++;
            }
            return name;
        }

        // ----- visibility -----

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            Document?.RequireModifiable();
            foreach (ElementId id in elementIdSet)
            {
                hiddenElements.Add(id);
            }
            Document?.MarkModified(this);
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            Document?.RequireModifiable();
            foreach (ElementId id in elementIdSet)
            {
                hiddenElements.Remove(id);
            }
            Document?.MarkModified(this);
        }

        public bool IsElementHidden(ElementId id) => hiddenElements.Contains(id);

        /// <summary>Stand-in host hook: the ids hidden in this view.</summary>
        public ICollection<ElementId> HiddenElementIds => hiddenElements.ToList();

        /// <summary>
        /// This stub answers true for every category id. Revit answers false for categories that
        /// cannot be hidden in the view.
        /// </summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => true;

        /// <summary>
        /// This stub changes the hidden set and calls MarkModified without RequireModifiable, so
        /// the call succeeds outside a transaction. Revit throws when a document is modified with
        /// no open transaction. It also hides the category without checking CanCategoryBeHidden.
        /// </summary>
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide)
            {
                hiddenCategories.Add(categoryId);
            }
            else
            {
                hiddenCategories.Remove(categoryId);
            }
            Document?.MarkModified(this);
        }

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.DrawingSheet && ViewType != ViewType.Schedule;

        /// <summary>
        /// The settings are stored without RequireModifiable, so this works outside a transaction
        /// in this stub. Revit throws when the document is changed with no transaction open.
        /// </summary>
        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings)
        {
            categoryOverrides[categoryId] = overrideGraphicSettings;
            Document?.MarkModified(this);
        }

        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) =>
            categoryOverrides.TryGetValue(categoryId, out OverrideGraphicSettings o) ? o : new OverrideGraphicSettings();

        /// <summary>
        /// The body is empty, so the arguments are ignored. Revit applies the overrides to the
        /// element in this view.
        /// </summary>
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) { }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => new OverrideGraphicSettings();

        /// <summary>Which elements a collector on this view answers: its own annotation plus unhidden model elements.</summary>
        internal virtual bool ShowsElement(Element e)
        {
            if (e is ElementType || e == this || hiddenElements.Contains(e.Id) || hiddenCategories.Contains(e.CategoryId))
            {
                return false;
            }
            if (e.ViewSpecific)
            {
                return e.OwnerViewId == Id;
            }
            if (e is View || e is Family || e is Phase || e is Material || e is GraphicsStyle || e is SketchPlane
                || e is Autodesk.Revit.DB.ExtensibleStorage.DataStorage || e is FillPatternElement || e is ProjectLocation)
            {
                return false;
            }
            if (VisibleElementIds != null)
            {
                return VisibleElementIds.Contains(e.Id);
            }
            return true;
        }

        /// <summary>Stand-in host hook: when set, the model elements this view shows (otherwise all of them).</summary>
        public HashSet<ElementId> VisibleElementIds { get; set; }

        protected internal override IEnumerable<ElementId> DependsOn() =>
            base.DependsOn().Concat(new[] { PrimaryViewId, AssociatedAssemblyInstanceId });

        internal override IEnumerable<object> OwnedState()
        {
            yield return cropManager;
        }

        protected override void OnNameChanged(string newName)
        {
            if (ParameterList.Any(p => p.Definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.VIEW_NAME))
            {
                EnsureBuiltIn(BuiltInParameter.VIEW_NAME, "View Name", StorageType.String, newName);
            }
        }

        protected override Parameter ComputedParameter(BuiltInParameter parameterId)
        {
            switch (parameterId)
            {
                case BuiltInParameter.VIEW_NAME:
                    return TransientParameter(parameterId, StorageType.String, Name);
                case BuiltInParameter.VIEW_FAMILY:
                    return TransientParameter(parameterId, StorageType.String, FamilyLabel);
                case BuiltInParameter.VIEW_TEMPLATE:
                case BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE:
                    return TransientParameter(parameterId, StorageType.ElementId, ViewTemplateId);
                case BuiltInParameter.VIEW_DETAIL_LEVEL:
                    return TransientParameter(parameterId, StorageType.Integer, (int)ViewDetailLevel.Medium);
                default:
                    return base.ComputedParameter(parameterId);
            }
        }

        /// <summary>The viewer parameters of a graphical view: its scope box, annotation crop and far clip.</summary>
        internal void AddViewerParameters()
        {
            EnsureBuiltIn(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP, "Scope Box", StorageType.ElementId, ElementId.InvalidElementId);
            EnsureBuiltIn(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE, "Annotation Crop", StorageType.Integer, 0);
            EnsureBuiltIn(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR, "Far Clip Offset", StorageType.Double, 30.0);
        }

        /// <summary>Sets up a view created by an API call in the given document.</summary>
        internal static T Setup<T>(Document document, T view, ElementId viewFamilyTypeId, ViewType viewType, string baseName) where T : View
        {
            view.ViewType = viewType;
            if (viewFamilyTypeId != null && viewFamilyTypeId != ElementId.InvalidElementId)
            {
                view.SetTypeId(viewFamilyTypeId);
            }
            document.AddNew(view);
            view.Name = UniqueName(document, baseName);
            view.EnsureBuiltIn(BuiltInParameter.VIEW_SCALE, "View Scale", StorageType.Integer, 100);
            if (viewType != ViewType.DrawingSheet && viewType != ViewType.Schedule)
            {
                view.AddViewerParameters();
                view.EnsureBuiltIn(BuiltInParameter.VIEW_DETAIL_LEVEL, "Detail Level", StorageType.Integer, (int)ViewDetailLevel.Medium);
                document.AddNew(new ViewCropBoxElement(view.Id));
            }
            return view;
        }
    }

    /// <summary>
    /// The crop region element a graphical view owns: its ID_PARAM answers the view's id (which is how the
    /// add-in finds it), and it goes when the view is deleted.
    /// </summary>
    internal class ViewCropBoxElement : Element
    {
        private readonly ElementId viewId;

        internal ViewCropBoxElement(ElementId viewId)
        {
            this.viewId = viewId;
        }

        protected override Parameter ComputedParameter(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.ID_PARAM ? TransientParameter(parameterId, StorageType.ElementId, viewId) : base.ComputedParameter(parameterId);

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { viewId });
    }

    /// <summary>The crop shape of a view.</summary>
    public class ViewCropRegionShapeManager : APIObject
    {
        private readonly View view;
        private List<CurveLoop> shape;

        internal ViewCropRegionShapeManager(View view)
        {
            this.view = view;
        }

        public double BottomAnnotationCropOffset { get; set; }
        public double TopAnnotationCropOffset { get; set; }
        public double LeftAnnotationCropOffset { get; set; }
        public double RightAnnotationCropOffset { get; set; }

        public bool CanHaveAnnotationCrop => view.ViewType != ViewType.ThreeD;

        public bool CanHaveShape => view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan || view.ViewType == ViewType.Section || view.ViewType == ViewType.Elevation;

        public bool ShapeSet => shape != null;

        /// <summary>The crop shape; without a set shape, the crop box rectangle in model coordinates.</summary>
        public IList<CurveLoop> GetCropShape()
        {
            if (shape != null)
            {
                return shape.Select(CurveLoop.CreateViaCopy).ToList();
            }
            BoundingBoxXYZ box = view.CropBox;
            if (box == null)
            {
                return new List<CurveLoop>();
            }
            Transform t = box.Transform ?? Transform.Identity;
            XYZ p0 = t.OfPoint(new XYZ(box.Min.X, box.Min.Y, box.Min.Z));
            XYZ p1 = t.OfPoint(new XYZ(box.Max.X, box.Min.Y, box.Min.Z));
            XYZ p2 = t.OfPoint(new XYZ(box.Max.X, box.Max.Y, box.Min.Z));
            XYZ p3 = t.OfPoint(new XYZ(box.Min.X, box.Max.Y, box.Min.Z));
            if (p0.IsAlmostEqualTo(p1) || p1.IsAlmostEqualTo(p2))
            {
                return new List<CurveLoop>();
            }
            return new List<CurveLoop>
            {
                CurveLoop.Create(new List<Curve> { Line.CreateBound(p0, p1), Line.CreateBound(p1, p2), Line.CreateBound(p2, p3), Line.CreateBound(p3, p0) }),
            };
        }

        /// <summary>
        /// This stub returns the same loops as GetCropShape and ignores the four annotation crop
        /// offsets. In Revit, the annotation crop shape is the crop shape grown by those offsets.
        /// </summary>
        public IList<CurveLoop> GetAnnotationCropShape() => GetCropShape();

        public bool IsCropRegionShapeValid(CurveLoop boundary) => boundary != null && !boundary.IsOpen() && boundary.HasPlane();

        public void SetCropShape(CurveLoop boundary)
        {
            view.Document?.RequireModifiable();
            if (!IsCropRegionShapeValid(boundary))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The crop shape is not valid.");
            }
            shape = new List<CurveLoop> { CurveLoop.CreateViaCopy(boundary) };
            view.Document?.MarkModified(view);
        }

        /// <summary>
        /// The shape is cleared without RequireModifiable or MarkModified, so this works outside a
        /// transaction and records no change. Revit requires an open transaction for this change.
        /// </summary>
        public void RemoveCropRegionShape()
        {
            shape = null;
        }
    }

    /// <summary>Graphic overrides; only held.</summary>
    public class OverrideGraphicSettings : APIObject
    {
        public Color CutForegroundPatternColor { get; private set; }
        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color ProjectionLineColor { get; private set; }
        public int Transparency { get; private set; }
        public bool Halftone { get; private set; }

        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color)
        {
            CutForegroundPatternColor = color;
            return this;
        }

        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId fillPatternId)
        {
            CutForegroundPatternId = fillPatternId;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            Transparency = transparency;
            return this;
        }

        public OverrideGraphicSettings SetHalftone(bool halftone)
        {
            Halftone = halftone;
            return this;
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; } = ViewFamily.FloorPlan;

        public ElementId DefaultTemplateId { get; set; } = ElementId.InvalidElementId;

        public ElementId PlanViewDirection { get; set; } = ElementId.InvalidElementId;
    }

    public class ViewPlan : View
    {
        private PlanViewRange viewRange = new PlanViewRange();

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            var level = document.GetElement(levelId) as Level;
            if (type == null || level == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view family type or level is not valid.");
            }
            ViewType viewType;
            switch (type.ViewFamily)
            {
                case ViewFamily.CeilingPlan: viewType = ViewType.CeilingPlan; break;
                case ViewFamily.StructuralPlan: viewType = ViewType.EngineeringPlan; break;
                case ViewFamily.AreaPlan: viewType = ViewType.AreaPlan; break;
                case ViewFamily.FloorPlan: viewType = ViewType.FloorPlan; break;
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("The view family type is not a plan type.");
            }
            var plan = new ViewPlan
            {
                GenLevelId = levelId,
                Origin = new XYZ(0, 0, level.Elevation),
                ViewDirection = viewType == ViewType.CeilingPlan ? XYZ.BasisZ.Negate() : XYZ.BasisZ,
            };
            plan.viewRange = new PlanViewRange(levelId);
            return Setup(document, plan, viewFamilyTypeId, viewType, level.Name);
        }

        public static ViewPlan CreateAreaPlan(Document document, ElementId areaSchemeId, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level;
            var plan = new ViewPlan { GenLevelId = levelId, Origin = new XYZ(0, 0, level?.Elevation ?? 0) };
            return Setup(document, plan, ElementId.InvalidElementId, ViewType.AreaPlan, level?.Name ?? "Area Plan");
        }

        public PlanViewRange GetViewRange() => viewRange.Copy();

        public void SetViewRange(PlanViewRange newViewRange)
        {
            Document?.RequireModifiable();
            viewRange = newViewRange.Copy();
            Document?.MarkModified(this);
        }

        internal void SetViewRangeQuietly(PlanViewRange range)
        {
            viewRange = range.Copy();
        }

        /// <summary>
        /// This stub always returns ElementId.InvalidElementId. Revit returns the id of the
        /// underlay base level when one is set.
        /// </summary>
        public ElementId GetUnderlayBaseLevel() => ElementId.InvalidElementId;
    }

    /// <summary>The view range of a plan: a level and offset for each plane.</summary>
    public class PlanViewRange : APIObject
    {
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>
        {
            { PlanViewPlane.TopClipPlane, 7.5 },
            { PlanViewPlane.CutPlane, 4.0 },
            { PlanViewPlane.BottomClipPlane, 0.0 },
            { PlanViewPlane.ViewDepthPlane, 0.0 },
            { PlanViewPlane.UnderlayBottom, 0.0 },
        };

        private readonly Dictionary<PlanViewPlane, ElementId> levels = new Dictionary<PlanViewPlane, ElementId>();

        public PlanViewRange() : this(ElementId.InvalidElementId) { }

        internal PlanViewRange(ElementId levelId)
        {
            foreach (PlanViewPlane p in Enum.GetValues(typeof(PlanViewPlane)))
            {
                levels[p] = levelId;
            }
        }

        public double GetOffset(PlanViewPlane planViewPlane) => offsets[planViewPlane];

        public void SetOffset(PlanViewPlane planViewPlane, double offset) => offsets[planViewPlane] = offset;

        public ElementId GetLevelId(PlanViewPlane planViewPlane) => levels[planViewPlane];

        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId) => levels[planViewPlane] = levelId;

        internal PlanViewRange Copy()
        {
            var c = new PlanViewRange();
            foreach (KeyValuePair<PlanViewPlane, double> kv in offsets)
            {
                c.offsets[kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<PlanViewPlane, ElementId> kv in levels)
            {
                c.levels[kv.Key] = kv.Value;
            }
            return c;
        }
    }

    public class ViewSection : View
    {
        /// <summary>The elevation marker hosting this view, if any.</summary>
        internal ElementId MarkerId { get; set; } = ElementId.InvalidElementId;

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { MarkerId });

        /// <summary>A section whose crop box is the given box (its transform gives the orientation).</summary>
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            ViewSection section = Oriented(sectionBox);
            return Setup(document, section, viewFamilyTypeId, ViewType.Section, "Section");
        }

        public static ViewSection CreateDetail(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            ViewSection section = Oriented(sectionBox);
            return Setup(document, section, viewFamilyTypeId, ViewType.Detail, "Detail");
        }

        public static View CreateCallout(Document document, ElementId parentViewId, ElementId viewFamilyTypeId, XYZ point1, XYZ point2)
        {
            var parent = document.GetElement(parentViewId) as View;
            View callout = parent is ViewPlan ? (View)new ViewPlan { GenLevelId = parent.GenLevelId } : new ViewSection();
            callout.Origin = parent?.Origin ?? XYZ.Zero;
            callout.RightDirection = parent?.RightDirection ?? XYZ.BasisX;
            callout.UpDirection = parent?.UpDirection ?? XYZ.BasisY;
            callout.ViewDirection = parent?.ViewDirection ?? XYZ.BasisZ;
            callout.PrimaryViewId = ElementId.InvalidElementId;
            callout.CropBox = new BoundingBoxXYZ
            {
                Min = new XYZ(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Min(point1.Z, point2.Z)),
                Max = new XYZ(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y), Math.Max(point1.Z, point2.Z)),
            };
            callout.CropBoxActive = true;
            return Setup(document, callout, viewFamilyTypeId, parent?.ViewType ?? ViewType.Detail, "Callout of " + (parent?.Name ?? "View"));
        }

        /// <summary>
        /// The parent view, the referenced view and both points are ignored here. The result is a
        /// plain section with no orientation set, named "Reference Section". Revit places the
        /// reference section from the head point to the tail point in the parent view.
        /// </summary>
        public static ViewSection CreateReferenceSection(Document document, ElementId parentViewId, ElementId viewIdToReference, XYZ headPoint, XYZ tailPoint)
        {
            var section = new ViewSection();
            return Setup(document, section, ElementId.InvalidElementId, ViewType.Section, "Reference Section");
        }

        private static ViewSection Oriented(BoundingBoxXYZ box)
        {
            Transform t = box.Transform ?? Transform.Identity;
            var section = new ViewSection
            {
                Origin = t.Origin,
                RightDirection = t.BasisX,
                UpDirection = t.BasisY,
                ViewDirection = t.BasisZ,
            };
            section.CropBox = box;
            section.CropBoxActive = true;
            return section;
        }
    }

    public class View3D : View
    {
        private BoundingBoxXYZ sectionBox;

        public bool IsPerspective { get; private set; }

        public bool IsSectionBoxActive { get; set; }

        public bool IsLocked { get; set; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var view = new View3D();
            view.SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 0), new XYZ(-1, 1, 2).Normalize() * 1, new XYZ(1, -1, -1).Normalize()));
            return Setup(document, view, viewFamilyTypeId, ViewType.ThreeD, "{3D}");
        }

        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId)
        {
            View3D view = CreateIsometric(document, viewFamilyTypeId);
            view.IsPerspective = true;
            view.Name = UniqueName(document, "3D View");
            return view;
        }

        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ)
        {
            Document?.RequireModifiable();
            sectionBox = boundingBoxXYZ?.Copy();
            IsSectionBoxActive = sectionBox != null;
            Document?.MarkModified(this);
        }

        public BoundingBoxXYZ GetSectionBox() => sectionBox?.Copy();

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            Origin = newViewOrientation3D.EyePosition;
            ViewDirection = newViewOrientation3D.ForwardDirection.Negate();
            UpDirection = newViewOrientation3D.UpDirection;
            RightDirection = UpDirection.CrossProduct(ViewDirection).Normalize();
            if (RightDirection.IsZeroLength())
            {
                RightDirection = XYZ.BasisX;
            }
        }

        public ViewOrientation3D GetOrientation() => new ViewOrientation3D(Origin, UpDirection, ViewDirection.Negate());

        /// <summary>
        /// This stub only sets IsLocked. Revit also saves the current orientation with the view
        /// when it locks it.
        /// </summary>
        public void SaveOrientationAndLock()
        {
            IsLocked = true;
        }
    }

    public class ViewOrientation3D : APIObject
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; set; }
        public XYZ UpDirection { get; set; }
        public XYZ ForwardDirection { get; set; }
    }

    public class ViewDrafting : View
    {
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId) =>
            Setup(document, new ViewDrafting(), viewFamilyTypeId, ViewType.DraftingView, "Drafting 1");
    }

    /// <summary>A sheet. Its views are placed through Viewport and ScheduleSheetInstance.</summary>
    public class ViewSheet : View
    {
        public ViewSheet()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Sheets);
        }

        internal override string FamilyLabel => "Sheet";

        public override string Title => "Sheet: " + SheetNumber + " - " + Name;

        public string SheetNumber
        {
            get => get_Parameter(BuiltInParameter.SHEET_NUMBER)?.AsString() ?? string.Empty;
            set
            {
                Document?.RequireModifiable();
                if (Document != null && Document.AllElements.OfType<ViewSheet>().Any(s => s != this && s.SheetNumber == value))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("Sheet number is already in use.");
                }
                EnsureBuiltIn(BuiltInParameter.SHEET_NUMBER, "Sheet Number", StorageType.String, value);
                Document?.MarkModified(this);
            }
        }

        public bool IsPlaceholder { get; set; }

        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            var sheet = new ViewSheet { ViewType = ViewType.DrawingSheet };
            document.AddNew(sheet);
            int n = document.AllElements.OfType<ViewSheet>().Count();
            string number = "A" + n.ToString(System.Globalization.CultureInfo.InvariantCulture);
            while (document.AllElements.OfType<ViewSheet>().Any(s => s.SheetNumber == number))
            {
                number = "A" + (++n).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            sheet.EnsureBuiltIn(BuiltInParameter.SHEET_NUMBER, "Sheet Number", StorageType.String, number);
            sheet.EnsureBuiltIn(BuiltInParameter.SHEET_NAME, "Sheet Name", StorageType.String, "Unnamed");
            sheet.Name = "Unnamed";
            if (titleBlockTypeId != null && titleBlockTypeId != ElementId.InvalidElementId)
            {
                // The title block stands at the sheet's origin.
                var titleBlock = new FamilyInstance { CategoryId = new ElementId(BuiltInCategory.OST_TitleBlocks), OwnerViewId = sheet.Id, Location = new LocationPoint(XYZ.Zero) };
                titleBlock.SetTypeId(titleBlockTypeId);
                titleBlock.Name = document.GetElement(titleBlockTypeId)?.Name ?? "Title Block";
                document.AddNew(titleBlock);
            }
            return sheet;
        }

        public static ViewSheet CreatePlaceholder(Document document)
        {
            ViewSheet sheet = Create(document, ElementId.InvalidElementId);
            sheet.IsPlaceholder = true;
            return sheet;
        }

        public ISet<ElementId> GetAllPlacedViews() =>
            new HashSet<ElementId>((Document?.AllElements ?? Enumerable.Empty<Element>()).OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));

        public ICollection<ElementId> GetAllViewports() =>
            (Document?.AllElements ?? Enumerable.Empty<Element>()).OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToList();

        protected override void OnNameChanged(string newName)
        {
            if (ParameterList.Any(p => p.Definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.SHEET_NAME))
            {
                EnsureBuiltIn(BuiltInParameter.SHEET_NAME, "Sheet Name", StorageType.String, newName);
            }
        }

        protected internal override void OnParameterChanged(Parameter parameter)
        {
            if (parameter.Definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.SHEET_NAME)
            {
                SetNameQuietly(parameter.AsString());
            }
        }
    }

    /// <summary>A view placed on a sheet.</summary>
    public class Viewport : Element
    {
        private XYZ boxCenter = XYZ.Zero;

        public Viewport()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Viewports);
        }

        public ElementId ViewId { get; internal set; } = ElementId.InvalidElementId;

        public ElementId SheetId { get; internal set; } = ElementId.InvalidElementId;

        public ViewportRotation Rotation { get; set; } = ViewportRotation.None;

        public XYZ LabelOffset { get; set; } = XYZ.Zero;

        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId)
        {
            var view = document.GetElement(viewId) as View;
            if (view == null || !(document.GetElement(viewSheetId) is ViewSheet) || view is ViewSheet || view is ViewSchedule || view.IsTemplate)
            {
                return false;
            }
            bool placed = document.AllElements.OfType<Viewport>().Any(v => v.ViewId == viewId);
            return !placed || view.ViewType == ViewType.Legend;
        }

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(document, viewSheetId, viewId))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view cannot be added to the sheet.");
            }
            var viewport = new Viewport { ViewId = viewId, SheetId = viewSheetId, OwnerViewId = viewSheetId, boxCenter = point };
            return document.AddNew(viewport);
        }

        public XYZ GetBoxCenter() => boxCenter;

        public void SetBoxCenter(XYZ newCenterPoint)
        {
            Document?.RequireModifiable();
            boxCenter = newCenterPoint;
            Document?.MarkModified(this);
        }

        /// <summary>The viewport's box on the sheet: the view's outline centred on the box centre.</summary>
        public Outline GetBoxOutline()
        {
            var view = Document?.GetElement(ViewId) as View;
            BoundingBoxUV o = view?.Outline ?? new BoundingBoxUV();
            double halfU = (o.Max.U - o.Min.U) / 2;
            double halfV = (o.Max.V - o.Min.V) / 2;
            return new Outline(new XYZ(boxCenter.X - halfU, boxCenter.Y - halfV, 0), new XYZ(boxCenter.X + halfU, boxCenter.Y + halfV, 0));
        }

        /// <summary>The label sits under the box.</summary>
        public Outline GetLabelOutline()
        {
            Outline box = GetBoxOutline();
            double height = 0.02;
            XYZ min = new XYZ(box.MinimumPoint.X, box.MinimumPoint.Y - height * 2, 0) + LabelOffset;
            XYZ max = new XYZ(box.MinimumPoint.X + Math.Max(0.1, (box.MaximumPoint.X - box.MinimumPoint.X) / 2), box.MinimumPoint.Y - height, 0) + LabelOffset;
            return new Outline(min, max);
        }

        internal override void MoveOwnGeometry(Transform t)
        {
            boxCenter = t.OfPoint(boxCenter);
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { ViewId, SheetId });
    }

    public enum ViewportRotation
    {
        None = 0,
        Clockwise = 1,
        Counterclockwise = 2,
    }

    /// <summary>A schedule placed on a sheet.</summary>
    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; internal set; } = ElementId.InvalidElementId;

        public XYZ Point { get; set; } = XYZ.Zero;

        public bool IsTitleblockRevisionSchedule { get; set; }

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            if (!(document.GetElement(scheduleId) is ViewSchedule))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a schedule.");
            }
            var instance = new ScheduleSheetInstance
            {
                ScheduleId = scheduleId,
                OwnerViewId = viewSheetId,
                Point = origin,
                CategoryId = new ElementId(BuiltInCategory.OST_Schedules),
            };
            return document.AddNew(instance);
        }

        internal override void MoveOwnGeometry(Transform t)
        {
            Point = t.OfPoint(Point);
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { ScheduleId });
    }

    /// <summary>An elevation marker hosting up to four elevation views.</summary>
    public class ElevationMarker : Element
    {
        private readonly ElementId[] views = { ElementId.InvalidElementId, ElementId.InvalidElementId, ElementId.InvalidElementId, ElementId.InvalidElementId };

        public int MaximumViewCount => 4;

        public int CurrentViewCount => views.Count(v => v != ElementId.InvalidElementId);

        public XYZ Point { get; private set; } = XYZ.Zero;

        public ElementId ViewFamilyTypeId { get; private set; } = ElementId.InvalidElementId;

        public int MarkerScale { get; private set; } = 100;

        public static ElevationMarker CreateElevationMarker(Document document, ElementId viewFamilyTypeId, XYZ origin, int initialViewScale)
        {
            var marker = new ElevationMarker
            {
                Point = origin,
                ViewFamilyTypeId = viewFamilyTypeId,
                MarkerScale = initialViewScale,
                CategoryId = new ElementId(BuiltInCategory.OST_Viewers),
                Location = new LocationPoint(origin),
            };
            return document.AddNew(marker);
        }

        /// <summary>
        /// An elevation from the marker looking west (-X) at index 0, then clockwise: north (+Y), east (+X),
        /// south (-Y), as the callers place their markers (index 0 outside an east face, 1 outside a south face).
        /// </summary>
        public ViewSection CreateElevation(Document document, ElementId viewPlanId, int index)
        {
            if (index < 0 || index > 3 || views[index] != ElementId.InvalidElementId)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The index is not free.");
            }
            XYZ center = (Location as LocationPoint)?.Point ?? Point;
            double angle = Math.PI - index * Math.PI / 2;
            // Index 0 looks west: the view direction points back toward the viewer.
            var look = new XYZ(Math.Cos(angle), Math.Sin(angle), 0);
            var elevation = new ViewSection
            {
                ViewDirection = look.Negate(),
                UpDirection = XYZ.BasisZ,
                RightDirection = XYZ.BasisZ.CrossProduct(look.Negate()).Normalize(),
                Origin = center,
            };
            elevation.ViewDirection = look.Negate();
            ViewSection result = View.Setup(document, elevation, ViewFamilyTypeId, ViewType.Elevation, "Elevation " + (index + 1));
            result.Scale = MarkerScale;
            var plan = document.GetElement(viewPlanId) as View;
            result.GenLevelId = plan?.GenLevelId ?? ElementId.InvalidElementId;
            result.MarkerId = Id;
            views[index] = result.Id;
            return result;
        }

        public bool IsAvailableIndex(int index) => index >= 0 && index < 4 && views[index] == ElementId.InvalidElementId;

        public ElementId GetViewId(int index) => views[index];

        public bool HasElevations() => CurrentViewCount > 0;

        /// <summary>Turning the marker turns the elevations it hosts: their directions, origin and crop.</summary>
        internal void TurnViews(Transform t)
        {
            foreach (View view in views.Select(id => Document.GetElement(id)).OfType<View>())
            {
                view.Origin = t.OfPoint(view.Origin);
                view.ViewDirection = t.OfVector(view.ViewDirection);
                view.RightDirection = t.OfVector(view.RightDirection);
                view.UpDirection = t.OfVector(view.UpDirection);
                BoundingBoxXYZ crop = view.CropBox;
                if (crop != null)
                {
                    crop.Transform = t.Multiply(crop.Transform);
                    view.SetCropBoxQuietly(crop);
                }
                Document.MarkModified(view);
            }
        }

        internal override IEnumerable<object> OwnedState()
        {
            yield break;
        }
    }

    /// <summary>A table view (schedules).</summary>
    public class TableView : View
    {
    }

    public class ViewSchedule : TableView
    {
        public ViewSchedule()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Schedules);
            ViewType = ViewType.Schedule;
        }

        public ScheduleDefinition Definition { get; } = new ScheduleDefinition();

        public bool IsTitleblockRevisionSchedule { get; set; }

        public bool IsInternalKeynoteSchedule { get; set; }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var schedule = new ViewSchedule();
            schedule.Definition.CategoryId = categoryId;
            return Setup(document, schedule, ElementId.InvalidElementId, ViewType.Schedule, "Schedule");
        }
    }

    /// <summary>The fields and filters of a schedule.</summary>
    public class ScheduleDefinition : APIObject
    {
        private readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        private readonly List<ScheduleField> fields = new List<ScheduleField>();

        public ElementId CategoryId { get; set; } = ElementId.InvalidElementId;

        public bool IsItemized { get; set; } = true;

        public IList<ScheduleFilter> GetFilters() => filters.ToList();

        public int GetFilterCount() => filters.Count;

        public ScheduleFilter GetFilter(int index) => filters[index];

        public void SetFilter(int index, ScheduleFilter filter) => filters[index] = filter;

        public ScheduleFilter AddFilter(ScheduleFilter filter)
        {
            filters.Add(filter);
            return filter;
        }

        public void RemoveFilter(int index) => filters.RemoveAt(index);

        public int GetFieldCount() => fields.Count;

        public ScheduleField GetField(int index) => fields[index];

        public ScheduleField GetField(ScheduleFieldId fieldId) => fields.FirstOrDefault(f => f.FieldId.IntegerValue == fieldId.IntegerValue);

        public IList<ScheduleFieldId> GetFieldOrder() => fields.Select(f => f.FieldId).ToList();

        /// <summary>
        /// The field type argument is ignored in this stub, so a type or count field is created
        /// just like an instance field. The column heading is the parameter id's text rather than
        /// the parameter's name.
        /// </summary>
        public ScheduleField AddField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            var field = new ScheduleField(new ScheduleFieldId(fields.Count), parameterId, parameterId.ToString());
            fields.Add(field);
            return field;
        }

        /// <summary>Stand-in host hook: adds a named field.</summary>
        public ScheduleField AddField(string name, ElementId parameterId)
        {
            var field = new ScheduleField(new ScheduleFieldId(fields.Count), parameterId, name);
            fields.Add(field);
            return field;
        }
    }

    public enum ScheduleFieldType
    {
        Instance = 0,
        ElementType = 1,
        Count = 2,
    }

    public class ScheduleFieldId : APIObject
    {
        public ScheduleFieldId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
    }

    public class ScheduleField : APIObject
    {
        private readonly string name;

        internal ScheduleField(ScheduleFieldId fieldId, ElementId parameterId, string name)
        {
            FieldId = fieldId;
            ParameterId = parameterId;
            this.name = name;
            ColumnHeading = name;
        }

        public ScheduleFieldId FieldId { get; }
        public ElementId ParameterId { get; }
        public string ColumnHeading { get; set; }
        public bool IsHidden { get; set; }
        public string GetName() => name;
    }

    public enum ScheduleFilterType
    {
        Equal = 0,
        NotEqual = 1,
        GreaterThan = 2,
        GreaterThanOrEqual = 3,
        LessThan = 4,
        LessThanOrEqual = 5,
        Contains = 6,
        NotContains = 7,
        BeginsWith = 8,
        HasValue = 14,
    }

    /// <summary>One schedule filter: a field, a comparison and a value of one of four kinds.</summary>
    public class ScheduleFilter : APIObject
    {
        private object value;

        public ScheduleFilter() { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType)
        {
            FieldId = fieldId;
            FilterType = filterType;
        }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value) : this(fieldId, filterType) => SetValue(value);
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value) : this(fieldId, filterType) => SetValue(value);
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, double value) : this(fieldId, filterType) => SetValue(value);
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, ElementId value) : this(fieldId, filterType) => SetValue(value);

        public ScheduleFieldId FieldId { get; set; }
        public ScheduleFilterType FilterType { get; set; }

        public bool IsNullValue => value == null;
        public bool IsStringValue => value is string;
        public bool IsIntegerValue => value is int;
        public bool IsDoubleValue => value is double;
        public bool IsElementIdValue => value is ElementId;

        public void SetValue(string value) => this.value = value;
        public void SetValue(int value) => this.value = value;
        public void SetValue(double value) => this.value = value;
        public void SetValue(ElementId value) => this.value = value;
        public void SetNullValue() => value = null;

        public string GetStringValue() => value as string;
        public int GetIntegerValue() => value is int i ? i : 0;
        public double GetDoubleValue() => value is double d ? d : 0;
        public ElementId GetElementIdValue() => value as ElementId ?? ElementId.InvalidElementId;
    }

    /// <summary>Views for assemblies: each creates a view associated with the assembly.</summary>
    public static class AssemblyViewUtils
    {
        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation direction)
        {
            XYZ look;
            XYZ up = XYZ.BasisZ;
            switch (direction)
            {
                case AssemblyDetailViewOrientation.ElevationTop: look = XYZ.BasisZ.Negate(); up = XYZ.BasisY; break;
                case AssemblyDetailViewOrientation.ElevationBottom: look = XYZ.BasisZ; up = XYZ.BasisY; break;
                case AssemblyDetailViewOrientation.HorizontalDetail: look = XYZ.BasisZ.Negate(); up = XYZ.BasisY; break;
                case AssemblyDetailViewOrientation.ElevationLeft: look = XYZ.BasisX; break;
                case AssemblyDetailViewOrientation.ElevationRight: look = XYZ.BasisX.Negate(); break;
                case AssemblyDetailViewOrientation.ElevationBack: look = XYZ.BasisY.Negate(); break;
                case AssemblyDetailViewOrientation.DetailSectionB: look = XYZ.BasisX; break;
                default: look = XYZ.BasisY; break;
            }
            var section = new ViewSection
            {
                ViewDirection = look.Negate(),
                UpDirection = up,
                RightDirection = up.CrossProduct(look.Negate()).Normalize(),
                AssociatedAssemblyInstanceId = assemblyInstanceId,
            };
            ViewType viewType = direction == AssemblyDetailViewOrientation.DetailSectionA || direction == AssemblyDetailViewOrientation.DetailSectionB
                || direction == AssemblyDetailViewOrientation.HorizontalDetail ? ViewType.Detail : ViewType.Elevation;
            return View.Setup(document, section, ElementId.InvalidElementId, viewType, direction.ToString());
        }

        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId)
        {
            View3D view = View3D.CreateIsometric(document, ElementId.InvalidElementId);
            view.AssociatedAssemblyInstanceId = assemblyInstanceId;
            return view;
        }

        public static ViewSchedule CreateSingleCategorySchedule(Document document, ElementId assemblyInstanceId, ElementId scheduleCategoryId)
        {
            ViewSchedule schedule = ViewSchedule.CreateSchedule(document, scheduleCategoryId);
            schedule.AssociatedAssemblyInstanceId = assemblyInstanceId;
            return schedule;
        }

        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId)
        {
            ViewSchedule schedule = ViewSchedule.CreateSchedule(document, ElementId.InvalidElementId);
            schedule.AssociatedAssemblyInstanceId = assemblyInstanceId;
            schedule.Name = View.UniqueName(document, "Parts List");
            return schedule;
        }

        public static ViewSchedule CreateMaterialTakeoff(Document document, ElementId assemblyInstanceId)
        {
            ViewSchedule schedule = ViewSchedule.CreateSchedule(document, ElementId.InvalidElementId);
            schedule.AssociatedAssemblyInstanceId = assemblyInstanceId;
            schedule.Name = View.UniqueName(document, "Material Takeoff");
            return schedule;
        }

        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId)
        {
            ViewSheet sheet = ViewSheet.Create(document, titleBlockId);
            sheet.AssociatedAssemblyInstanceId = assemblyInstanceId;
            return sheet;
        }
    }

    /// <summary>Options for image export; only held.</summary>
    public class ImageExportOptions : APIObject
    {
        private IList<ElementId> views = new List<ElementId>();

        public ZoomFitType ZoomType { get; set; }
        public int PixelSize { get; set; } = 512;
        public string FilePath { get; set; } = string.Empty;
        public string ViewName { get; set; } = string.Empty;
        public ImageResolution ImageResolution { get; set; } = ImageResolution.DPI_72;
        public ImageFileType ShadowViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageFileType HLRandWFViewsFileType { get; set; } = ImageFileType.PNG;
        public ExportRange ExportRange { get; set; } = ExportRange.CurrentView;
        public FitDirectionType FitDirection { get; set; }

        public void SetViewsAndSheets(IList<ElementId> viewsAndSheets) => views = viewsAndSheets.ToList();

        public IList<ElementId> GetViewsAndSheets() => views.ToList();
    }
}
