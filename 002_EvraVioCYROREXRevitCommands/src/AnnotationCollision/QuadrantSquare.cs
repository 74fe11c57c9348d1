/*
 * Samples a rectangle of a Bitmap through GetPixel, keeping each in-image pixel with its color. It
 * also computes the percentage of those pixels that count as black.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public class QuadrantSquare
    {
        public double Ratio { get; set; }
        public List<((int, int), Color)> Pixeles = new();
        public QuadrantSquare(Bitmap image, (int, int) maxPlacementPoint, (int, int) minPlacementPoint)
        {
            Pixeles = GetPixelsBetweenTwoPixel(image, maxPlacementPoint, minPlacementPoint);
            Ratio = FindOutPixelWhiteBlackRatio(Pixeles.Select(x => x.Item2).ToList());
        }
        /// <summary>
        /// maxPlacementPoint is the upper-right corner in image coordinates, with larger x and
        /// smaller y. The range is half-open, so (10,0) and (0,10) sample 100 pixels. Pixels
        /// outside the image are skipped, and a reversed corner pair yields an empty list.
        /// </summary>
        public static  List<((int, int), Color)> GetPixelsBetweenTwoPixel(Bitmap image, (int, int) maxPlacementPoint, (int, int) minPlacementPoint)
        {
            var cellPixeles = new List<((int, int), Color)>();
            var pixelWidth = maxPlacementPoint.Item1 - minPlacementPoint.Item1;
            var pixelHeight = minPlacementPoint.Item2 - maxPlacementPoint.Item2;
            var minimumXValue = minPlacementPoint.Item1;
            var maximumYValue = maxPlacementPoint.Item2;

            for (int i = 0; i < pixelWidth; i++)
                for (int j = 0; j < pixelHeight; j++)
                {
                    int xCoord = minimumXValue + i;
                    int yCoord = maximumYValue + j;

                    if (xCoord >= 0 && yCoord >= 0 && xCoord < image.Width && yCoord < image.Height)
                        cellPixeles.Add(((xCoord, yCoord), image.GetPixel(xCoord, yCoord)));
                }

            return cellPixeles;
        }
        private static double FindOutPixelWhiteBlackRatio(List<Color> pixelsBetweenBothEnds)
        {

            var blackPixelCount = new List<Color>();
            foreach (var pixelColor in pixelsBetweenBothEnds)
            {
                if (IsPixelBlack(pixelColor))
                    blackPixelCount.Add(pixelColor);
            }

            // When no black pixels are found, 0 is returned, and this also covers an empty sample
            // without dividing by zero.
            if (blackPixelCount.Any())
            {
                return (blackPixelCount.Count * 100.00) / (pixelsBetweenBothEnds.Count);
            }
            return 0;
        }
        /// <summary>
        /// Black here means HSL brightness below 0.02, which is a different test from FastBitmap's
        /// limit of at most 5 per channel.
        /// </summary>
        private static bool IsPixelBlack(Color pixelColor) => pixelColor.GetBrightness() < 0.02;
    }
}
