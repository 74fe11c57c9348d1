/*
 * Checks that ViewUtil.GetViewTypeIdByType picks the view family type whose family matches the
 * requested view type: Detail gives id 401, even though the floor plan type 400 comes first.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

using EvraVio.CYROREX.Revit.Commands.Helpers;

using Xunit;

namespace EvraVio.CYROREX.Tests.Core
{
    public class ViewUtilTests
    {
        [Fact]
        public void TheViewTypeForDetailViews_IsTheDetailViewType()
        {
            var doc = new Application("2024").OpenDocumentFromJson(@"{ ""title"": ""View types"", ""elements"": [
                { ""id"": 400, ""class"": ""ViewFamilyType"", ""name"": ""Floor Plan"", ""viewFamily"": ""FloorPlan"" },
                { ""id"": 401, ""class"": ""ViewFamilyType"", ""name"": ""Detail View"", ""viewFamily"": ""Detail"" } ] }");

            Assert.Equal(new ElementId(401L), ViewUtil.GetViewTypeIdByType(doc, ViewType.Detail));
        }
    }
}
