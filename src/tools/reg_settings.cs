using Microsoft.Win32;

namespace DynamicWallpaper.tools
{
    /// <summary>
    /// String values under one registry key of the current user.
    /// </summary>
    public class reg_settings
    {
        private string key_path;

        public reg_settings(string key_path)
        {
            this.key_path = key_path;
        }

        /// <summary>
        /// The stored value, or defaultvalue when there is none. Nothing is written.
        /// </summary>
        public string this[string name, string defaultvalue]
        {
            get
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(key_path))
                {
                    object value = (rk == null) ? null : rk.GetValue(name);
                    return (value == null) ? defaultvalue : value.ToString();
                }
            }
        }

        /// <summary>
        /// The stored value or "". Storing creates the key when needed.
        /// </summary>
        public string this[string name]
        {
            get
            {
                return this[name, ""];
            }
            set
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(key_path))
                {
                    rk.SetValue(name, value);
                }
            }
        }
    }
}
