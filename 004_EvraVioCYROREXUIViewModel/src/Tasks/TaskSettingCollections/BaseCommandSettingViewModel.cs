/*
 * Exposes command settings through a property that calls the subclass's GetCommandSettings anew on
 * every read and caches nothing.
 */
using EvraVio.CYROREX.Model.CommandSettings;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections
{
    public abstract class BaseCommandSettingViewModel : BaseViewModel, ITaskSettingViewModelCollection
    {
        public ISDWTaskSettings CommandSettings => GetCommandSettings();

        protected abstract ISDWTaskSettings GetCommandSettings();
    }
}
