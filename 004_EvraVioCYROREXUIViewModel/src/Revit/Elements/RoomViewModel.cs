namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A room, shown as "Number - Name", with its number.
    /// </summary>
    public class RoomViewModel : ElementViewModel
    {
        public RoomViewModel(string modelName, int elementId, string name, string number, string uniqueId)
            : base(modelName, elementId, uniqueId, name, false, null)
        {
            Number = number;
        }

        public string Number { get; }
    }
}
