/*
 * Image helpers for GDI+ bitmaps: Rotate flips or turns a bitmap in place according to its 0x0112
 * property, and BitmapToImageSource turns a bitmap into a frozen WPF BitmapSource by
 * round-tripping it through PNG in memory, decoding on the application dispatcher when called from
 * another thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Drawing.Imaging;


namespace DynamicWallpaper.tools
{
    class image_tools
    {
      
        public static PropertyItem getPropertyItemByID(System.Drawing.Image img, int Id)
        {
            // Returns null when the image carries no property with that ID.
            return img.PropertyItems.Where(x => x.Id == Id).FirstOrDefault();
        }


        public static void Rotate(Bitmap bmp)
        {

            // Mutates bmp directly; with no such property, or a first byte outside 2 to 8, the
            // bitmap is left unchanged.
            var item = getPropertyItemByID(bmp, 0x0112);
            if (item != null)
            {
                int rotationValue = item.Value[0];
                if (rotationValue == 2)
                {
                    bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
                }
                if (rotationValue == 3)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                if (rotationValue == 4)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                }
                if (rotationValue == 5)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipX);
                }
                if (rotationValue == 6)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                if (rotationValue == 7)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate270FlipX);
                }
                if (rotationValue == 8)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
            }
        }


        /// <summary>
        /// Returns null rather than throwing when encoding or decoding fails or there is no
        /// dispatcher; only a null bitmap raises an exception.
        /// </summary>
        public static BitmapSource BitmapToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");

            if (Application.Current.Dispatcher == null)
                return null;

            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, ImageFormat.Png);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    // From other threads, decoding runs synchronously on the UI dispatcher; the
                    // using block keeps the stream open until Invoke returns.
                    if (InvokeRequired)
                        return (BitmapSource)Application.Current.Dispatcher.Invoke(new Func<Stream, BitmapSource>(CreateBitmapSourceFromBitmap), DispatcherPriority.Normal, memoryStream);
                    return CreateBitmapSourceFromBitmap(memoryStream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool InvokeRequired
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher for a thread that has none, so
            // this is true on any non-UI thread.
            get { return Dispatcher.CurrentDispatcher != Application.Current.Dispatcher; }
        }


        private static BitmapSource CreateBitmapSourceFromBitmap(Stream stream)
        {
            // OnLoad reads all pixels immediately, so the result no longer needs the stream once
            // it is disposed; Single expects exactly one frame, which the PNG encoding provides.
            var frame = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.Single();
            var writable = new WriteableBitmap(frame);

            writable.Freeze();
            return writable;
        }


    }
}
