/*
 * Pairs a Revit ribbon item with the task it currently stands for, and works over the shared pool
 * in RevitState.RibbonButtonsTaskWrappers. A wrapper whose TaskCommand is null counts as free.
 * FindAvailableRibbonButton hands out the first free wrapper, HideRibbonTaskWrapper returns a
 * wrapper to that free state, and FindExistingRibbonButton finds a wrapper by its task GUID.
 */
using System;
using System.Linq;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Core.Application.Ribbon;
using EvraVio.CYROREX.Revit.Core.Commands;
using Autodesk.Revit.UI;

namespace EvraVio.CYROREX.Core.RibbonManagement
{
    public class RibbonButtonTaskWrapper
    {
        public string UserPushButtonName { get; set; }
        public string NonUserPushButtonName { get; set; }
        public CYROREXExternalCommand TaskCommand { get; set; }
        public Guid TaskGuid { get; set; }
        public RibbonItem RibbonItem { get; set; }

        public RibbonButtonTaskWrapper(RibbonItem ribbonItem)
        {
            RibbonItem = ribbonItem;
        }

        public static RibbonButtonTaskWrapper FindAvailableRibbonButton()
        {
            return RevitState.RibbonButtonsTaskWrappers.FirstOrDefault(x => x.TaskCommand == null);
        }

        public static RibbonButtonTaskWrapper FindExistingRibbonButton(Guid taskGuid)
        {
            if (RevitState.RibbonButtonsTaskWrappers != null)
            {
                return RevitState.RibbonButtonsTaskWrappers.FirstOrDefault(x => x.TaskGuid.Equals(taskGuid));
            }

            return null;
        }



        public static void HideRibbonTaskWrapper(RibbonButtonTaskWrapper taskWrapper)
        {
            // A fresh random GUID detaches the button from its old task, so looking up the
            // previous task GUID no longer finds this wrapper.
            taskWrapper.TaskGuid = Guid.NewGuid();
            taskWrapper.RibbonItem.ToolTip = "PlaceHolder";
            taskWrapper.RibbonItem.ItemText = "PlaceHolder";
            taskWrapper.RibbonItem.Visible = false;
            taskWrapper.TaskCommand = null;
        }

        public static void UpdateRibbonTaskWrapperName(RibbonButtonTaskWrapper taskWrapper, string newTaskName)
        {
            // The same split text serves as both the tooltip and the button label.
            var newName = RibbonHelper.SplitButtonNameIntoTwoSentences(newTaskName);
            taskWrapper.RibbonItem.ToolTip = newName;
            taskWrapper.RibbonItem.ItemText = newName;
        }
    }
}
