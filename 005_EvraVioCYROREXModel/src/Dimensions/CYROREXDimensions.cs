using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.Dimensions
{
    /// <summary>
    /// Categories the dimension task can handle, by built-in category id.
    /// </summary>
    public static class CYROREXDimensions
    {
        private const int Walls = -2000011;
        private const int Doors = -2000023;
        private const int Windows = -2000014;
        private const int Grids = -2000220;

        /// <summary>
        /// (category name, category id) of every category offered for dimensioning.
        /// </summary>
        public static readonly List<(string, int)> SupportedCategoriesIntegers = new List<(string, int)>
        {
            ("Walls", Walls),
            ("Doors", Doors),
            ("Windows", Windows),
            ("Grids", Grids),
            ("Levels", -2000240),
            ("Rooms", -2000160),
            ("Floors", -2000032),
            ("Ceilings", -2000038),
            ("Railings", -2000126),
            ("Structural Framing", -2001320),
            ("Structural Foundations", -2001300),
            ("Structural Columns", -2001330),
            ("Columns", -2000100),
            ("Casework", -2001000),
            ("Furniture", -2000080),
            ("Generic Models", -2000151),
            ("Specialty Equipment", -2001350),
            ("Mechanical Equipment", -2001140),
            ("Electrical Equipment", -2001040),
            ("Electrical Fixtures", -2001060),
            ("Lighting Fixtures", -2001120),
            ("Plumbing Fixtures", -2001160),
            ("Plumbing Equipment", -2008234),
            ("Air Terminals", -2008013),
            ("Ducts", -2008000),
            ("Pipes", -2008044),
            ("Cable Trays", -2008130),
            ("MEP Fabrication Hangers", -2008203),
            ("MEP Fabrication Pipework", -2008208),
        };

        /// <summary>
        /// Free-standing family instance categories, dimensioned by their family references and
        /// groupable by proximity. Doors and windows are left out: they follow their host wall.
        /// </summary>
        public static readonly HashSet<int> FamilyInstanceCategoryInts = new HashSet<int>
        {
            -2000151, // Generic Models
            -2000100, // Columns
            -2001330, // Structural Columns
            -2001300, // Structural Foundations
            -2000080, // Furniture
            -2001000, // Casework
            -2001350, // Specialty Equipment
            -2001140, // Mechanical Equipment
            -2001040, // Electrical Equipment
            -2001060, // Electrical Fixtures
            -2001120, // Lighting Fixtures
            -2001160, // Plumbing Fixtures
            -2008234, // Plumbing Equipment
            -2008013, // Air Terminals
        };

        private static readonly HashSet<int> ComposerCategoryInts = new HashSet<int> { Walls, Doors, Windows, Grids };

        /// <summary>
        /// For a category that can start a dimension group, the test a further category must pass
        /// to join it: family instances go with family instances, walls, doors, windows and grids
        /// with each other.
        /// </summary>
        public static readonly Dictionary<int, Func<int, bool>> CategoryRulesInt =
            FamilyInstanceCategoryInts.Select(id => (id, rule: (Func<int, bool>)(other => FamilyInstanceCategoryInts.Contains(other))))
                .Concat(ComposerCategoryInts.Select(id => (id, rule: (Func<int, bool>)(other => ComposerCategoryInts.Contains(other)))))
                .ToDictionary(x => x.id, x => x.rule);
    }
}
