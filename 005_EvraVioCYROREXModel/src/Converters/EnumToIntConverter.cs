namespace EvraVio.CYROREX.Model.Converters
{
    /// <summary>
    /// The host's built-in category and parameter ids the model compares with, as integers.
    /// </summary>
    public static class EnumToIntConverter
    {
        public static readonly int RoomCategoryEnum = -2000160;
        public static readonly int SheetCategoryEnum = -2003100;
        public static readonly int ScopeBoxCategoryEnum = -2006000;
        public static readonly int FloorsCategoryEnum = -2000032;
        public static readonly int CeilingsCategoryEnum = -2000038;
        public static readonly int StructuralFoundationCategoryEnum = -2001300;
        public static readonly int CaseworkCategoryEnum = -2001000;
        public static readonly int ViewportTypeEnum = -2000510;
        public static readonly int TitleBlockCategoryEnum = -2000280;
        public static readonly int ViewCategoryEnum = -2000279;
        public static readonly int RailingCategoryEnum = -2000126;
        public static readonly int SchedulesCategoryEnum = -2000573;
        public static readonly int DimensionCategoryEnum = -2000260;

        /// <summary>
        /// View family types have no category: they are grouped by the hash of their type name.
        /// </summary>
        public static readonly int ViewFamilyTypeEnum = "ViewFamilyType".GetHashCode();

        public static readonly int Parameter_DatumText = -1002500;
        public static readonly int Parameter_Element_Type = -1002052;
        public static readonly int Parameter_Room_Name = -1001008;
        public static readonly int Parameter_Room_Number = -1001009;
        public static readonly int Parameter_View_Name = -1005112;
        public static readonly int Parameter_Sheet_Name = -1007401;
        public static readonly int Parameter_ScopeBox_Name = -1006001;
    }
}
