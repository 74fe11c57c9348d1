using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    /// <summary>
    /// Ordered naming units for the views or sheets a task creates, for one category. With
    /// UseSeparators off the units are joined by single spaces; with it on, separator units join
    /// them.
    /// </summary>
    [JsonObject]
    public class NamingScheme
    {
        /// <summary>
        /// Separator put between units by AddUserUnit when the scheme has none yet.
        /// </summary>
        private const string DefaultSeparator = "_";

        /// <summary>
        /// Category id whose parameters the units may read.
        /// </summary>
        public int CategoryEnum { get; set; }

        public bool UseSeparators { get; set; }

        public bool AllCaps { get; set; }

        [JsonProperty]
        private List<INamingUnit> namingUnits { get; set; } = new List<INamingUnit>();

        [JsonConstructor]
        public NamingScheme()
        {
        }

        /// <summary>
        /// An empty scheme for the category.
        /// </summary>
        public NamingScheme(int categoryEnum)
        {
            CategoryEnum = categoryEnum;
        }

        /// <summary>
        /// The default scheme of the task object followed by one user unit holding the suffix,
        /// e.g. the level name followed by "Floor Plan".
        /// </summary>
        public static NamingScheme MakeDefaultNaming(TaskObject taskObject, string suffix)
        {
            NamingScheme scheme = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(taskObject);
            if (!string.IsNullOrEmpty(suffix))
            {
                scheme.AddUserUnit(suffix);
            }

            return scheme;
        }

        /// <summary>
        /// A new list holding the scheme's units in order; the units themselves are shared, so
        /// changing a unit's value changes the scheme, while changing the list does not.
        /// </summary>
        public IList<INamingUnit> GetNamingSchemeUnits()
        {
            return new List<INamingUnit>(namingUnits ?? new List<INamingUnit>());
        }

        /// <summary>
        /// Replaces all units with the given ones, in that order; null entries are dropped.
        /// </summary>
        public void UpdateNamingScheme(IEnumerable<INamingUnit> units)
        {
            namingUnits = units?.Where(u => u != null).ToList() ?? new List<INamingUnit>();
        }

        /// <summary>
        /// Appends a text unit. With separators on and units already present, a separator unit
        /// (the scheme's last separator value, or "_") goes before it.
        /// </summary>
        public void AddUserUnit(string value)
        {
            namingUnits ??= new List<INamingUnit>();

            if (UseSeparators && namingUnits.Count > 0)
            {
                string separator = namingUnits.OfType<UserNamingUnit>().LastOrDefault(u => u.IsSeparator)?.Value;
                namingUnits.Add(new UserNamingUnit(string.IsNullOrEmpty(separator) ? DefaultSeparator : separator) { IsSeparator = true });
            }

            namingUnits.Add(new UserNamingUnit(value));
        }
    }
}
