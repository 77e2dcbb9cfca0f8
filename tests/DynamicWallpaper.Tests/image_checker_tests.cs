/*
 * Checks that image_checker.is_file_image judges a path by its ending with case ignored: .jpg,
 * .Jpeg, .PNG and .bmp count as pictures, while .mp4, a video, does not.
 */
using DynamicWallpaper.tools;
using Xunit;

namespace DynamicWallpaper.Tests
{
    public class image_checker_tests
    {
        [Fact]
        public void picture_endings_in_any_case_are_pictures_and_videos_are_not()
        {
            Assert.True(image_checker.is_file_image(@"C:\wallpapers\Default\sea.jpg"));
            Assert.True(image_checker.is_file_image(@"C:\wallpapers\Default\sea.Jpeg"));
            Assert.True(image_checker.is_file_image(@"C:\wallpapers\Default\SEA.PNG"));
            Assert.True(image_checker.is_file_image(@"C:\wallpapers\Default\sea.bmp"));
            Assert.False(image_checker.is_file_image(@"C:\wallpapers\Default\sea.mp4"));
        }
    }
}
