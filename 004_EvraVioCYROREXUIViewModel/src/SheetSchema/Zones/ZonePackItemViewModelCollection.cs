/*
 * Keeps an observable list of zone pack item sets that can be bound to, and adds or removes
 * entries without letting exceptions escape. The constructor adds one entry at once, so a new
 * collection starts with one item. Add failures are only written to the log as warnings. Remove
 * failures are logged and also posted as an analytics event.
 */
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Model.Logger;
using System.Collections.ObjectModel;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Filters;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema.Zones
{
    public class ZonePackItemViewModelCollection
    {
        public ObservableCollection<ZonePackItemViewModelSet> ZonePackItemViewModels { get; set; } = new ObservableCollection<ZonePackItemViewModelSet>();
        /// <summary>
        /// Passing zoneCount through means a single-zone panel starts with a Zone entry, and any
        /// other count starts with a Detail entry.
        /// </summary>
        public ZonePackItemViewModelCollection(int zoneCount = 1) {
            AddZonePackItem(zoneCount);
        }

        public void AddZonePackItem(int zoneCount = 1)
        {
            try
            {
                // ViewItemTypeSelected is set first in the initializer, and its setter runs
                // DefaultValues. With Views that call leaves ScheduleOrLegendSelected null.
                ZonePackItemViewModels.Add(new ZonePackItemViewModelSet()
                {
                    ViewItemTypeSelected = ZoneViewItemType.Views,
                    ViewTypeSelected = zoneCount == 1 ? Model.Enums.ViewType.Zone : Model.Enums.ViewType.Detail,
                    FilterSet = new FilterSetViewModel (-2000279, shouldGenerateUniqueId: false),
                });
            }
            catch (Exception exception)
            {
                // Any exception, including one from the filter set constructor, is only logged, so
                // the caller sees no error and no item is added.
                AppLog appLog = new();
                appLog.Status = Status.Warning;
                appLog.AppAction = AppAction.SheetPackZoneSettingItemAdded;
                appLog.Notes = exception.ToString();
                CYROREXLogger.Log(appLog);
            }
        }

        public void DeleteZonePackItem(ZonePackItemViewModelSet zonePackItemViewModel)
        {
            try
            {
                // Remove returns false instead of throwing when the item is not in the list, so an
                // unknown or null item is ignored silently.
                ZonePackItemViewModels.Remove(zonePackItemViewModel);
            }
            catch (Exception exception)
            {
                AppLog appLog = new();
                appLog.Status = Status.Warning;
                appLog.AppAction = AppAction.SheetPackZoneSettingItemDeleted;
                appLog.Notes = exception.ToString();
                CYROREXLogger.Log(appLog);
                // Besides the log entry, the message and stack trace are trimmed with an e575
                // prefix and sent as the value of a warning-error event.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.RevitWarningError.ToString(),
                    AnalyticsEventStatus.SucceededWithErrors,
                    new List<AnalyticsEventParam> {
                            new(EventProperty.Value.ToString(),
                                AnalyticsHelper.TrimErrorAndGetLine("e575:" + exception.Message + exception.StackTrace)),
                    }, true, false);
            }
        }
    }
}
