using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DynamicWallpaper.tools
{
    /// <summary>
    /// The texts of one language file, &lt;lang&gt;&lt;string name="key"&gt;text&lt;/string&gt;&lt;/lang&gt;.
    /// </summary>
    public class lang_file
    {
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public lang_file(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("string"))
            {
                texts[node.GetAttribute("name")] = node.InnerText;
            }
        }

        /// <summary>
        /// The text of the key, or the key itself when the file has no entry for it.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string text;
                return texts.TryGetValue(key, out text) ? text : key;
            }
        }

        /// <summary>
        /// The strings in a window's XAML are keys: its Title and every string Header, Content and
        /// Text in its logical tree are replaced by their texts.
        /// </summary>
        public void ReplaceWindowStrings(Window window)
        {
            window.Title = this[window.Title];
            replace_strings(window);
        }

        private void replace_strings(DependencyObject element)
        {
            foreach (DependencyProperty property in new DependencyProperty[] { HeaderedItemsControl.HeaderProperty, HeaderedContentControl.HeaderProperty, ContentControl.ContentProperty, TextBlock.TextProperty })
            {
                string key = element.ReadLocalValue(property) as string;
                if (key != null)
                {
                    element.SetValue(property, this[key]);
                }
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                // Items such as the language menu's entries are plain objects and are skipped.
                if (child is DependencyObject)
                {
                    replace_strings((DependencyObject)child);
                }
            }
        }
    }
}
