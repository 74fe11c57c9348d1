namespace EvraVio.CYROREX.UI.ViewModel.ItemUserControls
{
    /// <summary>
    /// A tab of the task library; tasks and bundles name the tab they sit on (TabHost).
    /// </summary>
    public class TaskTab
    {
        public TaskTab(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
