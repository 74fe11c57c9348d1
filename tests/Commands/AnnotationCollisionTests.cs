using System.Drawing;

using Autodesk.Revit.DB;

using EvraVio.CYROREX.Revit.Commands.Tags.Helpers;

using Xunit;

using Collision = EvraVio.CYROREX.Revit.Commands.AnnotationCollision.AnnotationCollision;

namespace EvraVio.CYROREX.Tests.Commands
{
    public class AnnotationCollisionTests
    {
        [Fact]
        public void ATagBlockedWhereItWouldGo_MovesToAFreeSpot_AndTheNextTagAvoidsIt()
        {
            // A plan cropped to (1,1)-(21,11) at 1:10, exported at 250 px per paper foot: 500 x 250 px.
            var doc = CommandTestDocument.Open(AnnotationTestModel.Level, AnnotationTestModel.PlanType,
                "{ \"id\": 500, \"class\": \"ViewPlan\", \"name\": \"Level 1\", \"level\": 311, \"type\": 400, \"scale\": 10, \"cropBox\": { \"min\": [1,1,0], \"max\": [21,11,0] } }");
            var view = doc.Get<View>(500);
            var image = new Bitmap(500, 250);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(System.Drawing.Color.White);
                // Drawn model from x = 10.6 rightwards: the tag's own place at (11,6) is taken.
                g.FillRectangle(Brushes.Black, 240, 0, 260, 250);
            }
            var collision = new Collision(image, 250, null, Line.CreateBound(new XYZ(1, 1, 0), new XYZ(21, 1, 0)), Line.CreateBound(new XYZ(1, 1, 0), new XYZ(1, 11, 0)));
            var tagPoint = new XYZ(11, 6, 0);
            var tagSize = new TagTypeSize(new XYZ(12, 6.5, 0), new XYZ(10, 5.5, 0), tagPoint);

            var first = Collision.IsTagPointFree(view, collision, XYZ.BasisX, tagPoint, tagSize, (int)BuiltInCategory.OST_PipeCurves, 1);
            var second = Collision.IsTagPointFree(view, collision, XYZ.BasisX, tagPoint, tagSize, (int)BuiltInCategory.OST_PipeCurves, 1);

            // Each 2 x 1 tag box lies clear of the drawn model (one pixel is 0.04 ft) and of the other tag.
            Assert.True(first.X + 1 <= 10.6 + 0.05, first.ToString());
            Assert.True(second.X + 1 <= 10.6 + 0.05, second.ToString());
            Assert.True(System.Math.Abs(first.X - second.X) >= 2 - 0.05 || System.Math.Abs(first.Y - second.Y) >= 1 - 0.05, first + " " + second);
        }
    }
}
