// Stand-in for YLLibs, the maker's own library, which cannot be had: the program's folder and
// the shell's open.
using System;
using System.Diagnostics;
using System.IO;

namespace YLLibs
{
    public static class Global
    {
        /// <summary>
        /// The folder of the running program, with no trailing separator.
        /// </summary>
        public static string ModulePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Opens a web address or a folder with the shell.
        /// </summary>
        public static void ShellOpen(string target)
        {
            Process.Start(target);
        }
    }
}
