/*
 * Assembles a four-step preset. The first step makes views of existing walls whose type matches a
 * storefront or curtain wall string, then come dimensions, a sheet and view placement. The
 * constructor calls one private factory per step and stores the results in Tasks in that order.
 * The last three tasks get the ElementsPreviousTask selection option, so the list order also sets
 * which step each one draws from. Each factory starts from a task with default settings and
 * changes only the fields this preset needs. When the settings are not the expected type, the
 * view, dimension and placement factories return null in place of a task.
 */
namespace EvraVio.CYROREX.Model.PremadeItems;

using System.Collections.Generic;
using System.Linq;

using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;

/// <summary>
/// Bundle to create elevations and dimensions of curtain walls.
/// </summary>
public class CurtainWallElevationsBundle : CYROREXBundle
{
    public CurtainWallElevationsBundle()
    {
        // Name comes from the localized bundle names, while Description stays a fixed English
        // string.
        this.Name = LanguageConverterTaskBundleNames.CurtainWallElevationsBundle();
        this.Description = "Creates curtain wall elevations and dimensions.";

        // Only the first factory is an instance method; the other three are static and share no
        // state, so each task is built independently of the others.
        this.Tasks = new List<CYROREXTask>()
        {
            this.CreateCurtainWallViewBundleTaskCreation(),
            CreateCurtainWallDimensionsBundleTaskCreation(),
            CreateSheetsByCategoryBundleTaskCreation(),
            PlaceViewsByCategoryBundleTaskCreation(),
        };

        // The icon is chosen from the bundle action with the view object, and TabHost places the
        // bundle under the architecture string from LanguageConverter.
        this.IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Bundle, TaskObject.View);
        this.TabHost = LanguageConverter.ArchitectureString();
    }

    private CreateViewsByCategoryTask CreateCurtainWallViewBundleTaskCreation()
    {
        var createViewsByCategoryTask = new CreateViewsByCategoryTask();

        // The type pattern both checks and binds the default settings, so the lookups below run
        // only on a ViewCreationSettings instance.
        if (createViewsByCategoryTask.Settings is not ViewCreationSettings viewCreationSettings)
        {
            return null;
        }

        // Only the first plan entry is turned off and only the first elevation entry is turned on,
        // so the task makes elevations but not plans; if either entry is missing, the defaults for
        // that type stay as they were.
        var defaultPlan = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.Plan);
        if (defaultPlan != null)
        {
            defaultPlan.MakeView = false;
        }

        var defaultElevation = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(s => s.ViewType == ViewType.Elevation);
        if (defaultElevation != null)
        {
            defaultElevation.MakeView = true;
        }

        // This id is used for the list, both filters and the filter set, all of which the Walls
        // name labels, so the three stay on one category.
        const int wallCategoryId = -2000011;
        createViewsByCategoryTask.ElementSelectionLists = new List<ElementSelectionList>()
        {
            new ElementSelectionList
            {
                // The category stays editable by the user; the two filters test the Type parameter
                // with Contains, against the literal "Storefront" and against the curtain wall
                // string from LanguageConverter.
                AllowCategoryChange = true,
                CategoryId = wallCategoryId,
                CategoryName = "Walls",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = new List<CYROREXFilter>()
                    {
                        new CYROREXFilter
                        {
                            // Unlike the second filter's input, "Storefront" is a fixed literal
                            // and does not pass through LanguageConverter.
                            CategoryId = wallCategoryId,
                            Evaluator = FilterEvaluator.Contains,
                            ParameterName = LanguageConverter.TypeString(),
                            Input = "Storefront",
                        },
                        new CYROREXFilter
                        {
                            CategoryId = wallCategoryId,
                            Evaluator = FilterEvaluator.Contains,
                            ParameterName = LanguageConverter.TypeString(),
                            Input = LanguageConverter.CurtainWallString()
                        },
                    },
                    TrueForAll = false,
                    Category = wallCategoryId,
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
            },
        };

        // The only selection source offered is existing elements, which matches
        // ElementSelectionOptionSelected on the list above.
        createViewsByCategoryTask.ElementSelectionOptions = new List<ElementSelectionOption>()
        {
            ElementSelectionOption.ExistingElements,
        };

        return createViewsByCategoryTask;
    }

    private DimensionViewsByCategoryTask CreateCurtainWallDimensionsBundleTaskCreation()
    {
        var curtainWallDimensionsTask = new DimensionViewsByCategoryTask();

        // This uses the same guard as the view factory: settings of another type give null, and no
        // wall setting is added.
        if (curtainWallDimensionsTask.Settings is not DimensionViewByCategorySettings dimSettings)
        {
            return null;
        }

        // This value is declared again locally with the same value as in the view factory; both
        // must stay equal so the dimension step targets the category the views were made for.
        const int wallCategoryId = -2000011;
        // The wall setting replaces the default list with a single entry; it has no tie condition,
        // and its unit comes from the project units in CYROREXState at build time.
        dimSettings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
        {
            new DimensionCategorySetting(wallCategoryId, new List<int>() { 8 }, DimStringTieCondition.None, UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
            {
                // CurtainWallDimension is the only option, so no other dimension kinds are
                // requested for these walls.
                DimensionOptions = [ DimensionOption.CurtainWallDimension ],
            },
        };

        curtainWallDimensionsTask.ElementSelectionOptions =
        [
            ElementSelectionOption.ElementsPreviousTask,
        ];

        return curtainWallDimensionsTask;
    }

    private static CreateSheetsByCategoryTask CreateSheetsByCategoryBundleTaskCreation()
    {
        var createSheetsByCategoryTask = new CreateSheetsByCategoryTask();

        // This stays null unless both the settings cast and the naming-unit cast succeed, and both
        // are checked before anything is changed.
        UserNamingUnit? userNamingUnit = null;
        var settings = createSheetsByCategoryTask.Settings as SheetCreationSettings;
        if (settings != null)
        {
            // Only the first naming scheme unit is used, and only when it is a UserNamingUnit; an
            // empty scheme or another kind of unit leaves the naming at its defaults.
            userNamingUnit = settings.SheetNaming.GetNamingSchemeUnits().FirstOrDefault() as UserNamingUnit;
        }

        if (settings != null && userNamingUnit != null)
        {
            // This makes a single generic sheet. If the two strings were "Curtain Wall" and
            // "Elevation", the value would be "Curtain Wall Elevations", with the trailing s added
            // by the template.
            settings.NumberOfSheets = 1;
            settings.UseAsGenericTask = true;
            userNamingUnit.Value = $"{LanguageConverter.CurtainWallString()} {LanguageConverter.ElevationString()}s";
        }

        // This is set even when the guards above skip the settings changes.
        createSheetsByCategoryTask.ElementSelectionOptions = new List<ElementSelectionOption>()
        {
            ElementSelectionOption.ElementsPreviousTask,
        };

        return createSheetsByCategoryTask;
    }

    private static PlaceSheetsViewsBySheetTask PlaceViewsByCategoryBundleTaskCreation()
    {
        var placeViewsBySheetTask = new PlaceSheetsViewsBySheetTask();

        if (placeViewsBySheetTask.Settings is not SheetPackSettings sheetPackSettings)
        {
            return null;
        }

        // By their enum names, several views may share a sheet, and views that overflow are left
        // on it.
        sheetPackSettings.SheetPackItemSetting = SheetPackItemSetting.MultipleItemsPerSheet;
        sheetPackSettings.SheetPackOverflowSetting = SheetPackOverflowSetting.LeaveViewsOnSheet;

        // The layout has one column. Its zone panels seed the default zone settings, which must
        // exist before the first zone is edited below.
        var sheetPackLayout = SheetPackLayout.CreateColumnSheetPackLayout(1);

        sheetPackLayout.NewZonesAndSettings = SheetPackLayout.CreateDefaultZoneSettings(sheetPackLayout.ZonePanels);

        // This takes the settings half of the first zone pair, so it relies on
        // CreateDefaultZoneSettings returning at least one zone.
        var zoneSettings = sheetPackLayout.NewZonesAndSettings.FirstOrDefault().Item2;
        zoneSettings.ArrangeOrientation = ZoneArrangeOrientation.Rows;

        var filterSet = new CYROREXFilterSet()
        {
            TrueForAll = false,
            Filters = new List<CYROREXFilter>(),
        };

        // The first pack slot takes views of every view type, with an empty string and a filter
        // set that holds no filters.
        zoneSettings.ZonePackItemSettings[0] = (ZoneViewItemType.Views, ViewType.All, string.Empty, filterSet);

        var allSheetPackLayouts = new List<SheetPackLayout>()
        {
            sheetPackLayout,
        };
        // The single layout is both the only layout created and the selected one.
        sheetPackSettings.AllSheetPackLayoutsCreated = allSheetPackLayouts;
        sheetPackSettings.SelectedSheetPackLayout = allSheetPackLayouts.FirstOrDefault();

        placeViewsBySheetTask.ElementSelectionOptions = new List<ElementSelectionOption>()
        {
            ElementSelectionOption.ElementsPreviousTask,
            ElementSelectionOption.ElementsPreviousTask,
        };

        return placeViewsBySheetTask;
    }
}
