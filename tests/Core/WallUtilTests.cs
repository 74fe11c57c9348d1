/*
 * Checks that WallUtil.ExtendWallToFloorOrRoofAbove, when there is no floor or roof above a wall,
 * sets the wall's top constraint to the level above. It must also work when no transaction is
 * open.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

using EvraVio.CYROREX.Core.Elements;

using Xunit;

namespace EvraVio.CYROREX.Tests.Core
{
    public class WallUtilTests
    {
        /// <summary>
        /// The wall is based on Level 1 at elevation 0, has an unconnected height of 10 and a top
        /// constraint id of -1; Level 2 at elevation 12 is the only element above it.
        /// </summary>
        private const string Model = @"{
          ""title"": ""Wall under a level"",
          ""elements"": [
            { ""id"": 311, ""class"": ""Level"", ""name"": ""Level 1"", ""elevation"": 0 },
            { ""id"": 312, ""class"": ""Level"", ""name"": ""Level 2"", ""elevation"": 12,
              ""boundingBox"": { ""min"": [-10,-10,12], ""max"": [30,10,12] } },
            { ""id"": 700, ""class"": ""View3D"", ""name"": ""3D"" },
            { ""id"": 1000, ""class"": ""WallType"", ""name"": ""Generic 8in"", ""width"": 0.6667 },
            { ""id"": 1001, ""class"": ""Wall"", ""type"": 1000, ""level"": 311,
              ""location"": { ""curve"": { ""line"": [[0,0,0],[20,0,0]] } },
              ""parameters"": { ""WALL_USER_HEIGHT_PARAM"": 10.0, ""WALL_HEIGHT_TYPE"": { ""value"": -1, ""storage"": ""ElementId"" } } }
          ]
        }";

        [Fact]
        public void AWallWithOnlyALevelAbove_IsConstrainedToThatLevel_WithoutAnOpenTransaction()
        {
            var doc = new Application("2024").OpenDocumentFromJson(Model);
            var wall = (Wall)doc.GetElement(new ElementId(1001L));

            WallUtil.ExtendWallToFloorOrRoofAbove(doc, (View3D)doc.GetElement(new ElementId(700L)), wall, true);

            // Id 312 is Level 2, so the top constraint has moved from -1 to the level above.
            Assert.Equal(new ElementId(312L), wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId());
        }
    }
}
