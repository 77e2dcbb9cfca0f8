/*
 * Pairs an interval length in seconds with its description text.
 */
namespace DynamicWallpaper.data
{
    class interval_item
    {
        public double interval_sec {get;set;}
        public string description { get; set; }
    }
}
