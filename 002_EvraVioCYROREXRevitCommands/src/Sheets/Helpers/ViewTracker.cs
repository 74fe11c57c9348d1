/*
 * Measures how much room a view takes on a sheet by placing it there for a moment, reading its
 * outline, and then rolling all changes back. SetViewportSize creates a schedule instance or a
 * viewport at the sheet origin. A plain viewport may first be switched to a type that shows a
 * title. The method then hands the width and height to SetSize and stores the offset from the
 * measured center to the placement point. PlacementPoint applies that offset to the rectangle's
 * Center, so it needs the offset from SetViewportSize or from a caller first. Failures are logged
 * or wrapped as CYROREXException.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
	public class ViewTracker : Rectangle
	{
		public ElementId RevitId { get; }

		public ElementId ViewportTypeId { get; set; }

		/// <summary>
		/// Center minus the offset: with center (5, 3) and offset (0.2, -0.1), the point is (4.8,
		/// 3.1).
		/// </summary>
		public XYZ PlacementPoint => CenterPoint - CenterPointToPlacementPointTranslation;

		public XYZ CenterPointToPlacementPointTranslation { get; set; }

		/// <summary>
		/// Z is fixed at 0 because sheet positions are two-dimensional.
		/// </summary>
		public XYZ CenterPoint => new XYZ(Center.U, Center.V, 0);

		public bool IsViewportSizeCalculated => HasSize;

		public bool IsInOverflow { get; set; }

		public ViewTracker(ElementId viewId)
		{
			RevitId = viewId;
		}

		public void SetViewportSize(Document doc, ElementId sheetId, ElementId viewportTypeId)
		{
			// The group collects the inner transactions so one rollback at the end removes every
			// temporary element and type change. Only the measured numbers remain.
			using (var trans = new TransactionGroup(doc))
			{
				try
				{
					trans.Start("Create Temporary Viewport");
					var element = doc.GetElement(RevitId);
					if (element == null)
					{
						// Leaves the size and offset unset when the view id does not resolve.
						return;
					}

					// Each step commits on its own so the new element exists before it is
					// measured.
					var timeTrans = new Transaction(doc).SetFailureHandling();
					double maximumX, maximumY;
					if (element is ViewSchedule)
					{
						timeTrans.Start("Create Temporary Viewport");
						var instance = ScheduleSheetInstance.Create(doc, sheetId, RevitId, XYZ.Zero);
						timeTrans.Commit();

						var bbxyz = instance.get_BoundingBox(doc.GetElement(sheetId) as View);

						maximumX = bbxyz.Max.X - bbxyz.Min.X;
						maximumY = bbxyz.Max.Y - bbxyz.Min.Y;
						var minimumX = bbxyz.Min.X;
						// X is the box's center. With Min.X 0.1 and width 0.4 it is 0.3. Y is
						// minus half the height, so a height of 0.2 gives -0.1.
						CenterPointToPlacementPointTranslation = new XYZ((maximumX / 2) + minimumX, -(maximumY / 2), 0);
					}
					else
					{
						timeTrans.Start("Create Temporary Viewport");
						var viewport = Viewport.Create(doc, sheetId, RevitId, XYZ.Zero);
						timeTrans.Commit();

						// Uses the requested type only when it shows the title and has a title tag
						// chosen.
						if (viewportTypeId != null &&
						    doc.GetElement(viewportTypeId) is ElementType type && type != null &&
						    type.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).AsInteger().Equals(1) &&
						    !type.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).AsElementId().Equals(ElementId.InvalidElementId))
						{
							timeTrans.Start("Change Viewport Type");
							viewport.ChangeTypeId(viewportTypeId);
							timeTrans.Commit();
						}
						else if (viewport != null &&
						         doc.GetElement(viewport.GetTypeId()) is ElementType otherViewportType &&
						         otherViewportType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).AsElementId().Equals(ElementId.InvalidElementId))
						{
							var validVpType = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).OfType<ElementType>()
								.Where(q => q.FamilyName == LanguageConverter.ViewportString()).ToList()
								.FirstOrDefault(x => x.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).AsInteger().Equals(1) &&
								                     !x.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).AsElementId().Equals(ElementId.InvalidElementId));
							if (validVpType == null)
							{
								throw new CYROREXException(Status.Failed, "Please have at least one viewport type that has the title turned on and a title type selected");
							}

							timeTrans.Start("Change Viewport Type");
							viewport.ChangeTypeId(validVpType.Id);
							timeTrans.Commit();
						}
						else if (viewport != null)
						{
							var validVpType = new FilteredElementCollector(doc).OfClass(typeof(ElementType)).OfType<ElementType>()
								.Where(q => q.FamilyName == LanguageConverter.ViewportString()).ToList()
								.FirstOrDefault(x => x.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).AsInteger().Equals(1) &&
								                     !x.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).AsElementId().Equals(ElementId.InvalidElementId));
							if (validVpType == null)
							{
								throw new CYROREXException(Status.Failed, "Please have at least one viewport type that has the title turned on and a title type selected");
							}

							timeTrans.Start("Change Viewport Type");
							viewport.ChangeTypeId(validVpType.Id);
							timeTrans.Commit();
						}

						// The outline includes the label, so the size covers the title as well as
						// the view box. The offset is label-outline center minus box center. For
						// example, (1, 0.9) − (1, 1) = (0, −0.1).
						var boxAndLabelOutline = ViewportUtil.GetBoxAndLabelOutline(viewport);
						var boxAndLabelCenter = XYZMath.FindMidPoint(boxAndLabelOutline.MinimumPoint, boxAndLabelOutline.MaximumPoint);

						var viewportBoxOutline = viewport.GetBoxOutline();
						var viewportBoxCenter = XYZMath.FindMidPoint(viewportBoxOutline.MinimumPoint, viewportBoxOutline.MaximumPoint);

						CenterPointToPlacementPointTranslation = boxAndLabelCenter - viewportBoxCenter;
						maximumX = boxAndLabelOutline.MaximumPoint.X - boxAndLabelOutline.MinimumPoint.X;
						maximumY = boxAndLabelOutline.MaximumPoint.Y - boxAndLabelOutline.MinimumPoint.Y;
					}

					SetSize(maximumX, maximumY);
					// Removes the temporary instance, keeping only the values already stored on
					// this object.
					trans.RollBack();
				}
				catch (CYROREXException e)
				{
					// Rolls back only if the group actually started, then logs and rethrows
					// unchanged.
					if (trans.HasStarted())
					{
						trans.RollBack();
					}
					var log = new TaskLog();
					log.Status = Status.Failed;
					log.Notes = e.Message;
					CYROREXLogger.Log(log);
					throw;
				}
				catch (Exception e)
				{
					if (trans.HasStarted())
					{
						trans.RollBack();
					}
					// Other failures are wrapped, so callers only handle CYROREXException.
					throw new CYROREXException("Could not calculate viewport size", e);
				}
			}
		}
	}
}
