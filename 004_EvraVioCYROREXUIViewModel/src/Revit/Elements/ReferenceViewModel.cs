namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A reference a dimension can measure to: its shown name and the number of its reference
    /// enum value.
    /// </summary>
    public class ReferenceViewModel
    {
        public ReferenceViewModel(string name, int referenceEnum)
        {
            Name = name;
            ReferenceEnum = referenceEnum;
        }

        public string Name { get; }

        public int ReferenceEnum { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
