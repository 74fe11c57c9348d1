/*
 * Wraps a Bitmap for quick pixel reads and writes. The constructor locks the whole bitmap and
 * copies its bytes into a managed array, and all queries and edits work on that copy. Dispose
 * writes the copy back only if something was painted, then unlocks the bitmap. The bitmap stays
 * locked until Dispose, so every instance must be disposed. Pixels are read as blue, green, red,
 * then optional alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public sealed class FastBitmap : IDisposable
    {
        public int Width { get; }
        public int Height { get; }

        private readonly Bitmap _bitmap;
        private readonly BitmapData _data;
        private readonly byte[] _pixels;
        private readonly int _bytesPerPixel;
        /// <summary>
        /// Set by any write, so that Dispose knows the array must be copied back.
        /// </summary>
        private bool _dirty;
        private bool _disposed;

        public FastBitmap(Bitmap bitmap)
        {
            _bitmap = bitmap;
            Width = bitmap.Width;
            Height = bitmap.Height;

            _data = bitmap.LockBits(
                new Rectangle(0, 0, Width, Height),
                ImageLockMode.ReadWrite,
                bitmap.PixelFormat);

            // Bytes per pixel, for example 4 for a 32-bit format. The channel reads need at least
            // 3.
            _bytesPerPixel = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;

            // Stride covers row padding, so rows are addressed as y * Stride, not as y * Width *
            // bytesPerPixel.
            int byteCount = _data.Stride * Height;
            _pixels = new byte[byteCount];

            Marshal.Copy(_data.Scan0, _pixels, 0, byteCount);
        }

        /// <summary>
        /// Coordinates outside the image return false instead of throwing.
        /// </summary>
        public bool IsBlack(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return false;

            int index = y * _data.Stride + x * _bytesPerPixel;

            byte b = _pixels[index];
            byte g = _pixels[index + 1];
            byte r = _pixels[index + 2];

            // A pixel counts as black when all three channels are at most 5.
            return (r <= 5 && g <= 5 && b <= 5);
        }

        public bool IsRed(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return false;

            int index = y * _data.Stride + x * _bytesPerPixel;

            byte b = _pixels[index];
            byte g = _pixels[index + 1];
            byte r = _pixels[index + 2];

            return r > 200 && g < 80 && b < 80;
        }

        public void SetBlack(int x, int y)
        {
            // The one-pixel border is never written, although IsBlack still reads it.
            if (x <= 0 || y <= 0 || x >= Width - 1 || y >= Height - 1)
                return;
            int index = y * _data.Stride + x * _bytesPerPixel;

            _pixels[index + 0] = 0; // B
            _pixels[index + 1] = 0; // G
            _pixels[index + 2] = 0; // R

            if (_bytesPerPixel > 3)
                _pixels[index + 3] = 255; // Alpha
            _dirty = true;
        }

        /// <summary>
        /// Returns the percentage, from 0 to 100, of black pixels in the rectangle. Corners may be
        /// given in any order and are clamped to the image. The upper bounds are exclusive: corners
        /// (0,0) and (10,10) scan 10×10 = 100 pixels, and 25 black pixels give 25.0.
        /// </summary>
        public double BlackRatioInRect((int x, int y) maxPoint, (int x, int y) minPoint)
        {
            int x1 = Math.Min(maxPoint.x, minPoint.x);
            int x2 = Math.Max(maxPoint.x, minPoint.x);
            int y1 = Math.Min(maxPoint.y, minPoint.y);
            int y2 = Math.Max(maxPoint.y, minPoint.y);

            if (x1 < 0) x1 = 0;
            if (y1 < 0) y1 = 0;
            if (x2 >= Width) x2 = Width - 1;
            if (y2 >= Height) y2 = Height - 1;

            int width = x2 - x1;
            int height = y2 - y1;

            // A rectangle with no width or height after clamping yields 0.
            if (width <= 0 || height <= 0)
                return 0.0;

            int total = 0;
            int black = 0;

            for (int y = y1; y < y2; y++)
            {
                int row = y * _data.Stride + x1 * _bytesPerPixel;

                for (int x = 0; x < width; x++)
                {
                    int index = row + x * _bytesPerPixel;

                    byte b = _pixels[index];
                    byte g = _pixels[index + 1];
                    byte r = _pixels[index + 2];

                    total++;

                    if (r <= 5 && g <= 5 && b <= 5)
                        black++;
                }
            }

            return total == 0 ? 0.0 : (black * 100.0) / total;
        }

        /// <summary>
        /// Unlike BlackRatioInRect, both bounds are inclusive. They are clamped so that the outer
        /// one-pixel border stays untouched. For example, corners (0,0) and (Width-1,Height-1)
        /// paint columns 1 to Width-2.
        /// </summary>
        public void PaintRectBlack((int x, int y) maxPoint, (int x, int y) minPoint)
        {
            int x1 = Math.Min(maxPoint.x, minPoint.x);
            int x2 = Math.Max(maxPoint.x, minPoint.x);
            int y1 = Math.Min(maxPoint.y, minPoint.y);
            int y2 = Math.Max(maxPoint.y, minPoint.y);

            if (x1 <= 0) x1 = 1;
            if (y1 <= 0) y1 = 1;
            if (x2 >= Width - 1) x2 = Width - 2;
            if (y2 >= Height - 1) y2 = Height - 2;

            for (int y = y1; y <= y2; y++)
            {
                int row = y * _data.Stride + x1 * _bytesPerPixel;

                for (int x = 0; x <= x2 - x1; x++)
                {
                    int index = row + x * _bytesPerPixel;

                    _pixels[index + 0] = 0; // B
                    _pixels[index + 1] = 0; // G
                    _pixels[index + 2] = 0; // R

                    if (_bytesPerPixel > 3)
                        _pixels[index + 3] = 255; // Alpha
                }
            }

            _dirty = true;
        }

        /// <summary>
        /// A second call does nothing. There is no finalizer, so a FastBitmap that is never
        /// disposed leaves the bitmap locked.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;

            if (_dirty)
                Marshal.Copy(_pixels, 0, _data.Scan0, _pixels.Length);
            _bitmap.UnlockBits(_data);
        }
    }
}
