using EvraVio.CYROREX.Model.CommandSettings;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections;

/// <summary>
/// For all the classes that uses settings
/// </summary>
public interface ITaskSettingViewModelCollection
{
    /// <summary>
    /// For Blazor command setting binding like for DuplicateFamilyInstance, it give added naming scheme in the CommandSettings.
    /// 
    /// You should note that the StaticCommandSetting should connect once before a whole bundle, 
    /// since actual UI binding is not attached to the command, you should bind manually 
    /// at the start and at the end of the bundle.
    /// The latter is should be delegated to the BlazorDialogService, as it overloads the Invoke.
    /// </summary>
    ISDWTaskSettings CommandSettings { get; }
}
