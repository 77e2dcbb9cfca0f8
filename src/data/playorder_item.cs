/*
 * Pairs a play-order value string with its description text.
 */
namespace DynamicWallpaper.data
{
    class playorder_item
    {
        public string value { get; set; }

        public string description { get; set; }
    }
}
