using Autodesk.Revit.DB;

using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Revit.Commands.Sheets;
using EvraVio.CYROREX.Revit.Commands.Views;

using Xunit;

namespace EvraVio.CYROREX.Tests.Commands
{
    [Collection(CommandTestDocument.Collection)]
    public class SheetsCommandTests
    {
        private const string TitleBlock = @"
            { ""id"": 900, ""class"": ""FamilySymbol"", ""category"": ""OST_TitleBlocks"", ""name"": ""A1 Title Block"", ""familyName"": ""Title Block"" }";

        [Fact]
        public void SheetsByLevel_OneSheetPerLevel_NumberedAndNamedFromIt_WithTheTitleBlock()
        {
            var doc = CommandTestDocument.Open(ViewsCommandTests.Levels, TitleBlock);
            var level1 = doc.Get<Level>(311);
            var level2 = doc.Get<Level>(312);
            var titleBlock = doc.Get<Element>(900);
            var settings = new SheetCreationSettings
            {
                TitleBlockTypeUniqueId = titleBlock.UniqueId,
                SheetNumber = "A101",
                SheetNaming = CommandTestDocument.Naming(level1.ParameterId("Code"), " Floor Plan"),
            };

            var units = CommandTestDocument.Run(new SheetCreationCommand(), settings, level1, level2);

            var sheets = units.Select(u => (ViewSheet)doc.GetElement(Assert.Single(u.OutputUniqueIds))).ToList();
            Assert.Equal(new[] { "A101", "A102" }, sheets.Select(s => s.SheetNumber));
            Assert.Equal(new[] { "L1 Floor Plan", "L2 Floor Plan" }, sheets.Select(s => s.Name));
            Assert.All(sheets, s => Assert.Single(doc.All<FamilyInstance>(), t => t.OwnerViewId == s.Id && t.GetTypeId() == titleBlock.Id));
        }

        [Fact]
        public void AlphaNumericComparer_OrdersNumbersByValue_AndTextBeforeNumbers()
        {
            var comparer = new AlphaNumericComparer();
            (string, int)[] A(params (string, int)[] parts) => parts;

            // "A2" < "A10": equal text parts, then the numbers compare by value.
            Assert.True(comparer.Compare(A(("A", 0), (null, 2)), A(("A", 0), (null, 10))) < 0);
            // A text part sorts before a number part.
            Assert.True(comparer.Compare(A(("B", 0)), A((null, 1))) < 0);
            // Equal shared parts: the shorter sequence first.
            Assert.True(comparer.Compare(A(("A", 0)), A(("A", 0), (null, 1))) < 0);
            Assert.Equal(0, comparer.Compare(A(("A", 0), (null, 7)), A(("A", 0), (null, 7))));
        }
    }
}
