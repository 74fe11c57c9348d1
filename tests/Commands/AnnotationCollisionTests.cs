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

        private const string DimensionType = "{ \"id\": 800, \"class\": \"DimensionType\", \"name\": \"Linear\", \"styleType\": \"Linear\" }";

        /// <summary>A dimension in a metric model measuring the two points, with its text at their middle.</summary>
        private static Dimension TextBlockedDimension(Document doc, View view, XYZ start, XYZ end)
        {
            doc.DisplayUnitSystem = DisplayUnit.METRIC;
            var level = doc.Get<Element>(311);
            var references = new ReferenceArray();
            references.Append(new Reference(level) { GlobalPoint = start });
            references.Append(new Reference(level) { GlobalPoint = end });
            using (var t = new Transaction(doc, "Dimension"))
            {
                t.Start();
                var dimension = doc.Create.NewDimension(view, Line.CreateBound(start, end), references);
                t.Commit();
                return dimension;
            }
        }

        /// <summary>500 x 250 px, drawn black from row 115 down: the lowest 10 of the text box's 33 rows.</summary>
        private static Bitmap ImageBlackBelowTheText()
        {
            var image = new Bitmap(500, 250);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(System.Drawing.Color.White);
                g.FillRectangle(Brushes.Black, 0, 115, 500, 135);
            }
            return image;
        }

        [Fact]
        public void AHorizontalDimensionInAnElevation_WhoseTextIsCovered_MovesUpUntilTheTextIsFree()
        {
            // An elevation looking north, cropped to x 1..21, z 1..11 at 1:10: 25 px per foot.
            var doc = CommandTestDocument.Open(AnnotationTestModel.Level, DimensionType,
                "{ \"id\": 600, \"class\": \"ViewSection\", \"name\": \"North\", \"viewType\": \"Elevation\", \"scale\": 10, \"cropBox\": { \"min\": [1,1,0], \"max\": [21,11,0] }, \"rightDirection\": [1,0,0], \"upDirection\": [0,0,1], \"viewDirection\": [0,-1,0], \"outline\": [0,0,2,1] }");
            var view = doc.Get<View>(600);
            var dimension = TextBlockedDimension(doc, view, new XYZ(5, 0, 6), new XYZ(9, 0, 6));

            var move = Collision.AreDimensionTextsFree(view, ImageBlackBelowTheText(), dimension,
                Line.CreateBound(new XYZ(1, 0, 1), new XYZ(21, 0, 1)), Line.CreateBound(new XYZ(1, 0, 1), new XYZ(1, 0, 11)), 250);

            // The box is free (at most 20 % black) 4 px = 0.16 ft up.
            Assert.True(move.IsAlmostEqualTo(new XYZ(0, 0, 0.16), 1e-6), move.ToString());
        }

        [Fact]
        public void AHorizontalDimensionInAPlan_WhoseTextIsCovered_MovesOnlyAsFarAsTheFreePlace()
        {
            // A plan cropped to (1,1)-(21,11) at 1:10, exported at 250 px per paper foot: 25 px per foot.
            var doc = CommandTestDocument.Open(AnnotationTestModel.Level, AnnotationTestModel.PlanType, DimensionType,
                "{ \"id\": 500, \"class\": \"ViewPlan\", \"name\": \"Level 1\", \"level\": 311, \"type\": 400, \"scale\": 10, \"cropBox\": { \"min\": [1,1,0], \"max\": [21,11,0] } }");
            var view = doc.Get<View>(500);
            var dimension = TextBlockedDimension(doc, view, new XYZ(5, 6, 0), new XYZ(9, 6, 0));

            var move = Collision.AreDimensionTextsFree(view, ImageBlackBelowTheText(), dimension,
                Line.CreateBound(new XYZ(1, 1, 0), new XYZ(21, 1, 0)), Line.CreateBound(new XYZ(1, 1, 0), new XYZ(1, 11, 0)), 250);

            // The box is free (at most 20 % black) 4 px = 0.16 ft up.
            Assert.True(move.IsAlmostEqualTo(new XYZ(0, 0.16, 0), 1e-6), move.ToString());
        }

        [Fact]
        public void ACollisionSetupThatFails_LeavesThePlanAsItWas()
        {
            // No solid fill pattern in the model: the walls cannot be filled, so no collision image is made.
            var doc = CommandTestDocument.Open(AnnotationTestModel.Level, AnnotationTestModel.PlanType,
                "{ \"id\": 500, \"class\": \"ViewPlan\", \"name\": \"Level 1\", \"level\": 311, \"type\": 400, \"scale\": 10, \"cropBox\": { \"min\": [1,1,0], \"max\": [21,11,0] } }",
                AnnotationTestModel.Box(700, "FamilyInstance", "OST_Furniture", 0, 0, 0, 4, 3, 2));
            var view = doc.Get<View>(500);

            Assert.Null(Collision.ExportImageAnnotationCollision(view, out _));

            // The crop box fitted to the elements for the export is not left on.
            Assert.False(view.CropBoxActive);
        }
    }
}
