/*
 * Checks image_tools.Rotate against JPEGs written on the fly, one carrying an Exif orientation of
 * 6 and one carrying none. The helper starts from a GDI+ JPEG of 4x2 pixels and splices in a
 * hand-made Exif segment when asked. The test then expects Rotate to turn the tagged bitmap in
 * place, so that its size swaps to 2x4, and to leave the untagged one at 4x2.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DynamicWallpaper.tools;
using Xunit;

namespace DynamicWallpaper.Tests
{
    public class image_tools_tests
    {
        /// <summary>
        /// Writes a 4x2 JPEG; with an orientation, it gets an APP1 Exif segment holding only tag
        /// 0x0112. Loaded from its file, as play_now does.
        /// </summary>
        private static void write_jpeg(string path, byte? orientation)
        {
            MemoryStream plain = new MemoryStream();
            using (Bitmap bmp = new Bitmap(4, 2))
            {
                bmp.Save(plain, ImageFormat.Jpeg);
            }
            byte[] jpeg = plain.ToArray();
            using (FileStream output = File.Create(path))
            {
                // The segment goes right after the first two bytes, the JPEG start-of-image
                // marker, and the rest of the encoded picture follows unchanged.
                output.Write(jpeg, 0, 2);
                if (orientation.HasValue)
                {
                    byte[] exif =
                    {
                        0xFF, 0xE1, 0x00, 0x22,
                        (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                        (byte)'I', (byte)'I', 0x2A, 0x00, 0x08, 0x00, 0x00, 0x00,
                        0x01, 0x00,
                        0x12, 0x01, 0x03, 0x00, 0x01, 0x00, 0x00, 0x00, orientation.Value, 0x00, 0x00, 0x00,
                        0x00, 0x00, 0x00, 0x00,
                    };
                    output.Write(exif, 0, exif.Length);
                }
                output.Write(jpeg, 2, jpeg.Length - 2);
            }
        }

        [Fact]
        public void rotate_turns_an_orientation_6_picture_and_leaves_an_untagged_one()
        {
            string turned_path = Path.GetTempFileName();
            string untagged_path = Path.GetTempFileName();
            try
            {
                write_jpeg(turned_path, 6);
                write_jpeg(untagged_path, null);
                // A Bitmap opened from a path keeps its file locked until it is disposed, so these
                // using blocks must end before the finally deletes the files.
                using (Bitmap turned = new Bitmap(turned_path))
                using (Bitmap untagged = new Bitmap(untagged_path))
                {
                    image_tools.Rotate(turned);
                    image_tools.Rotate(untagged);
                    Assert.Equal(new Size(2, 4), turned.Size);
                    Assert.Equal(new Size(4, 2), untagged.Size);
                }
            }
            finally
            {
                File.Delete(turned_path);
                File.Delete(untagged_path);
            }
        }
    }
}
