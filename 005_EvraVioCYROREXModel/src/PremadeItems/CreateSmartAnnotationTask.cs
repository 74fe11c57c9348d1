/*
 * Builds a ready-made smart-annotation task over views, filtered by category, for the MEP tab.
 * Unlike the view and sheet tasks, its name and tab are fixed literals and its settings come whole
 * from a factory method.
 */
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A precreated CYROREXTask for smart annotation of MEP views.
    /// </summary>
    public class CreateSmartAnnotationTask : CYROREXTask
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateSmartAnnotationTask() : base(ItemAction.SmartAnnotate, TaskObject.View, TaskObject.Category)
        {
            Name = "Smart Annotation (MEP)";
            Description = $"Automatically place tags, elevation annotations, slope tags and rise/drop notes in the selected MEP views without overlaps." +
                          $"{Environment.NewLine}{Environment.NewLine}" +
                          $"Runs are tagged once per logical run with the correct elevation reference per discipline (invert level for gravity drainage, " +
                          $"centerline for pressurized pipe, bottom of duct, bottom of tray). Congested areas use aligned stacked tag columns with " +
                          $"non-crossing leaders. Re-runs update only annotations this task created — manual annotations are never touched.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.SmartAnnotate, TaskObject.View);
            // CreateDefault supplies the complete settings object, so no defaults are set here;
            // changes to the starting configuration belong in that method.
            Settings = SmartAnnotationSettings.CreateDefault();
            // The tab is the literal "MEP" rather than a language-converter string.
            TabHost = "MEP";
        }
    }
}
