/*
 * Pairs a Wall with its location geometry as either a Line or an Arc; each constructor sets one of
 * them and leaves the other null.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Elements
{
    public class WallDataGroup
    {
        public Wall Wall { get; set; }
        public Line Line { get; set; }
        public Arc Arc { get; set; }
        public WallDataGroup(Wall wall, Line line)
        {
            Wall = wall;
            Line = line;
        }
        public WallDataGroup(Wall wall, Arc arc)
        {
            Wall = wall;
            Arc = arc;
        }

    }
}
