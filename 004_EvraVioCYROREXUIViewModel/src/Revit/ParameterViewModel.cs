/*
 * Describes one parameter of a category: its name, id, storage type and whether it is editable,
 * read-only or instance-level. Equality and hashing use only ParameterId, so two instances with
 * different names or categories still count as the same parameter.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.UI.ViewModel.Revit
{
    public class ParameterViewModel
    {
        #region Constructor

        /// <summary>
        /// The optional arguments default to a writable, instance, string-stored parameter.
        /// UserInputValueOptions is not set here, so it stays null until assigned.
        /// </summary>
        public ParameterViewModel(int categoryEnum, string parameterName,
                                  int parameterId,  bool userModifiable, bool isReadOnly = false, bool isInstance = true, StorageType storageType = StorageType.String)
        {
            CategoryEnum = categoryEnum;
            ParameterName = parameterName;
            ParameterId = parameterId;
            UserModifiable = userModifiable;
            IsInstance = isInstance;
            IsReadOnly = isReadOnly;
            StorageType = storageType;
        }

        #endregion

        #region Properties

        public int CategoryEnum { get; }

        /// <summary>
        /// ParameterName can be changed after construction. This is safe for hash-based collections
        /// because neither Equals nor GetHashCode reads it.
        /// </summary>
        public string ParameterName { get; set; }

        public int ParameterId { get; }

        public bool UserModifiable { get; }

        public bool IsReadOnly { get; }

        public bool IsInstance { get; }

        public List<string> UserInputValueOptions { get; set; }

        public StorageType StorageType { get; }

        #endregion

        #region Methods

        public override string ToString()
        {
            return ParameterName;
        }

        /// <summary>
        /// Only the id decides equality, so lists sorted or deduplicated by this type keep the
        /// first instance of each id.
        /// </summary>
        public override bool Equals(object obj)
        {
            var t = obj as ParameterViewModel;
            return t != null && t.ParameterId.Equals(ParameterId);
        }

        public override int GetHashCode()
        {
            return ParameterId.GetHashCode();
        }

        #endregion
    }
}
