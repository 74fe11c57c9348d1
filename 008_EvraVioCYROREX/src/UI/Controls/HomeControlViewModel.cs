/*
 * Holds the fixed text for the home panel. The constructor builds a two-paragraph introduction and
 * a byline, and both are get-only properties that cannot change after construction.
 */
using System;
using EvraVio.CYROREX.UI.ViewModel;

namespace EvraVio.CYROREX.UI.Controls
{
    public class HomeControlViewModel : BaseViewModel
    {
        public string AppName { get; }
        public string ForumURL { get; }

        public string Introduction { get; }
        public string About { get; }
        public HomeControlViewModel()
        {
            // The two sentences are joined by two Environment.NewLine values, which leaves a blank
            // line between the paragraphs.
            Introduction = $"{"CYROREX helps you automate the mundane tasks of your everyday workflow in Revit, such as creating sheets, views, tags or dimensions."}{Environment.NewLine}{Environment.NewLine}" +
                           $"{"It also gives you the possibility to adjust the settings of each task, such as the naming of the views or the placement of the dimensions."}";
           
                About = "By EvraVio";
        }
    }
}
