using System;
using Autodesk.Revit.DB;
using System.Linq;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Elements;

namespace EvraVio.CYROREX.Core.State
{
	/// <summary>
	/// Monitors Revit changes.
	/// </summary>
	public class CYROREXUpdater : IUpdater
	{
		/// <summary>
		/// The unique ID for this updater.
		/// </summary>
		private UpdaterId updaterId;

		/// <summary>
		/// The unique GUID for this updater.
		/// </summary>
		private readonly Guid updaterGuid = new Guid("FBFBF6B2-4C06-42d4-97C1-D1B4EB593EFF");

		/// <summary>
		/// Private constructor.
		/// </summary>
		private CYROREXUpdater(AddInId id)
		{
			// The GUID must stay fixed, or the registry treats each load as a different updater.
			updaterId = new UpdaterId(id, updaterGuid);
		}

		/// <summary>
		/// Gets unique updater ID.
		/// </summary>
		/// <returns>The ID.</returns>
		public UpdaterId GetUpdaterId()
		{
			return updaterId;
		}

		/// <summary>
		/// Gets the updater name.
		/// </summary>
		/// <returns>The name.</returns>
		public string GetUpdaterName()
		{
			return "CYROREXUpdater";
		}

		/// <summary>
		/// Gets the additional information.
		/// </summary>
		/// <returns>The info.</returns>
		public string GetAdditionalInformation()
		{
			return GetUpdaterName() + ", EvraVio, LLC - www.evravio.example";
		}

		/// <summary>
		/// Gets the change priority.
		/// </summary>
		/// <returns>The priority.</returns>
		public ChangePriority GetChangePriority()
		{
			return ChangePriority.Annotations;
		}

		/// <summary>
		/// Enable this updater.
		/// </summary>
		public void EnableUpdater()
		{
			var id = this.GetUpdaterId();
			if (UpdaterRegistry.IsUpdaterEnabled(id))
			{
				return;
			}
			UpdaterRegistry.EnableUpdater(id);
		}

		/// <summary>
		/// Disable this updater.
		/// </summary>
		public void DisableUpdater()
		{
			var id = this.GetUpdaterId();
			if (!UpdaterRegistry.IsUpdaterEnabled(id))
			{
				return;
			}
			// Disabling is queued for the main route rather than done at once, so the updater
			// stays enabled until the queue runs.
			RevitExecutionQueue.Enqueue(() =>
			{
				UpdaterRegistry.DisableUpdater(id);
			}, ThreadRouter.Main);
		}

		/// <summary>
		/// Execute updates in Revit model.
		/// </summary>
		/// <param name="data">The updater data.</param>
		public void Execute(UpdaterData data)
		{
			// The updater fires for changes in every open document, so changes outside the active
			// document are dropped here and never reported.
			if (!data.GetDocument().Equals(RevitState.Document))
			{
				return;
			}
			// Select is lazy, so ids are converted only when the event handlers enumerate them. A
			// null list from Revit stays null rather than becoming empty.
			var added = data.GetAddedElementIds()?.Select(id => FamilyElementUtil.GetElementIdInteger(id));
			var modified = data.GetModifiedElementIds()?.Select(id => FamilyElementUtil.GetElementIdInteger(id));
			var deleted = data.GetDeletedElementIds()?.Select(id => FamilyElementUtil.GetElementIdInteger(id));
			RevitState.InvokeCYROREXRevitChangedEvent(added, modified, deleted);
		}

		/// <summary>
		/// Register update triggers.
		/// </summary>
		private void RegisterTriggers()
		{
			var id = this.GetUpdaterId();
			// Every enum value gets an addition trigger. Values that are not real categories make
			// the filter or trigger throw and are skipped.
			foreach (BuiltInCategory cat in Enum.GetValues(typeof(BuiltInCategory)))
			{
				try
				{
					var filter = new ElementCategoryFilter(cat);
					UpdaterRegistry.AddTrigger(id, filter, Element.GetChangeTypeElementAddition());
				}
				catch
				{
					// ignored, not a category
				}
			}
			foreach (var category in RevitState.TrackedCategories)
			{
				var filter = new ElementCategoryFilter(category);
				UpdaterRegistry.AddTrigger(id, filter, Element.GetChangeTypeElementAddition());
				UpdaterRegistry.AddTrigger(id, filter, Element.GetChangeTypeElementDeletion());
				// Tracked categories trigger on addition, deletion and any change, so all three id
				// lists can be filled.
				UpdaterRegistry.AddTrigger(id, filter, Element.GetChangeTypeAny());
			}
			var viewFamilyTypeFilter = new ElementClassFilter(typeof(ViewFamilyType));
			UpdaterRegistry.AddTrigger(id, viewFamilyTypeFilter, Element.GetChangeTypeElementAddition());
			UpdaterRegistry.AddTrigger(id, viewFamilyTypeFilter, Element.GetChangeTypeElementDeletion());
			UpdaterRegistry.AddTrigger(id, viewFamilyTypeFilter, Element.GetChangeTypeAny());
			var dimTypefilter = new ElementClassFilter(typeof(DimensionType));
			UpdaterRegistry.AddTrigger(id, dimTypefilter, Element.GetChangeTypeElementAddition());
			UpdaterRegistry.AddTrigger(id, dimTypefilter, Element.GetChangeTypeElementDeletion());
			UpdaterRegistry.AddTrigger(id, dimTypefilter, Element.GetChangeTypeAny());
		}

		/// <summary>
		/// Register update handler.
		/// </summary>
		private void RegisterUpdater()
		{
			try
			{

				UpdaterRegistry.RegisterUpdater(this, true);
				// Triggers need an already registered updater id, so they are added after
				// registration.
				RegisterTriggers();
			}
			catch
			{
				// ignored. (multiple load/unload of addin)
			}
		}

		/// <summary>
		/// Initialize the updater instance.
		/// </summary>
		/// <param name="id">The add-in ID.</param>
		/// <returns></returns>
		public static CYROREXUpdater InitializeUpdater(AddInId id)
		{
			var updater = new CYROREXUpdater(id);
			// Registration happens once per session for this GUID. A later call returns a fresh
			// instance without registering it.
			if (!UpdaterRegistry.IsUpdaterRegistered(updater.updaterId))
			{
				updater.RegisterUpdater();
			}
			return updater;
		}
	}
}
