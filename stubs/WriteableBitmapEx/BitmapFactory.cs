// Stand-in for the WriteableBitmap helper library (BitmapFactory, BitmapContext and the
// FromByteArray extension, namespace System.Windows.Media.Imaging): the three calls
// MeasurementView makes, on a plain WPF WriteableBitmap in Pbgra32.
using System.Runtime.InteropServices;

namespace System.Windows.Media.Imaging
{
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(pixelWidth, pixelHeight, 96.0, 96.0, PixelFormats.Pbgra32, null);
        }
    }

    /// <summary>
    /// Holds the bitmap's back buffer locked while it lives; disposing marks the whole bitmap dirty
    /// and unlocks it. Contexts may nest (WPF counts the locks).
    /// </summary>
    public sealed class BitmapContext : IDisposable
    {
        private readonly WriteableBitmap bitmap;

        public BitmapContext(WriteableBitmap bitmap)
        {
            this.bitmap = bitmap;
            bitmap.Lock();
        }

        public void Dispose()
        {
            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            bitmap.Unlock();
        }
    }

    public static class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp)
        {
            return new BitmapContext(bmp);
        }

        /// <summary>
        /// Copies the bytes into the back buffer from its start, as many as both hold.
        /// </summary>
        public static WriteableBitmap FromByteArray(this WriteableBitmap bmp, byte[] buffer)
        {
            using (bmp.GetBitmapContext())
            {
                int count = Math.Min(buffer.Length, bmp.BackBufferStride * bmp.PixelHeight);
                Marshal.Copy(buffer, 0, bmp.BackBuffer, count);
            }
            return bmp;
        }
    }
}
