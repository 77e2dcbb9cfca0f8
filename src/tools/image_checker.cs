/*
 * Decides whether a path names an image from its extension alone, checked against the fixed JPG,
 * JPEG, BMP and PNG list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace DynamicWallpaper.tools
{
    class image_checker
    {
      public static readonly List<string> ImageExtensions = new List<string> { ".JPG", ".JPEG", ".BMP", ".PNG" };


      public static bool is_file_image(string file)
      {
          for (int i=0;i<ImageExtensions.Count;i++)
          {
              string ext = ImageExtensions[i];
              // Case-insensitive suffix match that includes the dot, so "a.png" passes but "apng"
              // does not.
              if (file.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
              {

                  return true;
              }
          }

          return false;
      }
    

    }
}
