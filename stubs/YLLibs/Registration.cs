// Stand-in for YLLibs' licence check, the maker's own, which cannot be had: it always refuses.
// No copy is registered and every licence is expired; only the days of use are counted.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace YLLibs
{
    public class Registration
    {
        private const string first_start_name = "first_start";
        private const string date_format = "yyyy-MM-dd";
        private readonly string settings_key;

        /// <param name="settings_key">The program's settings key under HKCU.</param>
        public Registration(string settings_key)
        {
            this.settings_key = settings_key;
        }

        public bool IsRegistered
        {
            get { return false; }
        }

        public bool IsExpired
        {
            get { return true; }
        }

        /// <summary>
        /// Whole days since the first start, whose date is stored the first time this is asked.
        /// </summary>
        public int UsedDays
        {
            get
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(settings_key))
                {
                    string first_start = rk.GetValue(first_start_name) as string;
                    if (first_start == null)
                    {
                        first_start = DateTime.Today.ToString(date_format, CultureInfo.InvariantCulture);
                        rk.SetValue(first_start_name, first_start);
                    }
                    return (DateTime.Today - DateTime.ParseExact(first_start, date_format, CultureInfo.InvariantCulture)).Days;
                }
            }
        }
    }
}
