using System;
using System.IO;

namespace NationalInstruments.VeriStand.Internal
{
    /// <summary>
    /// Turns full paths into the relative or symbolic form stored in files, and back.
    /// </summary>
    public static class DirectoryUtilities
    {
        /// <summary>
        /// The environment variable that names the installation folder of the host program.
        /// </summary>
        public const string InstallationDirectoryVariable = "RTS_INSTALLATION_DIRECTORY";

        /// <summary>
        /// The host program's installation folder: the folder the setting names, else this
        /// library's folder.
        /// </summary>
        public static string InstallationDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable(InstallationDirectoryVariable);
                return string.IsNullOrEmpty(dir) ? Path.GetDirectoryName(typeof(DirectoryUtilities).Assembly.Location) : dir;
            }
        }

        /// <summary>
        /// The folder a special directory stands for.
        /// </summary>
        public static string GetSpecialDirectory(SpecialDirectories directory)
        {
            switch (directory)
            {
                case SpecialDirectories.ExecutableStartupPath:
                    return AppDomain.CurrentDomain.BaseDirectory;
                case SpecialDirectories.ParentOfParentApi:
                    return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(DirectoryUtilities).Assembly.Location)));
                default:
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), directory.ToString());
            }
        }

        /// <summary>
        /// Resolves a stored path: a %Special% prefix is expanded and a relative path is taken
        /// from baseDir (the current folder when baseDir is null or empty). Returns false, and the
        /// path unchanged, when it cannot be resolved.
        /// </summary>
        public static bool TryGetFullPath(string path, string baseDir, out string fullPath)
        {
            fullPath = path;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                string expanded = path;
                foreach (SpecialDirectories special in Enum.GetValues(typeof(SpecialDirectories)))
                {
                    string token = "%" + special + "%";
                    if (expanded.StartsWith(token, StringComparison.Ordinal))
                    {
                        expanded = GetSpecialDirectory(special) + expanded.Substring(token.Length);
                        break;
                    }
                }
                if (!Path.IsPathRooted(expanded) && !string.IsNullOrEmpty(baseDir))
                {
                    expanded = Path.Combine(baseDir, expanded);
                }
                fullPath = Path.GetFullPath(expanded);
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                return false;
            }
        }

        /// <summary>
        /// The form of a full path to store in a file: relative to baseDir when it lies below it,
        /// else %Special%-relative when it lies below the special directory, else unchanged.
        /// </summary>
        public static string GetSymbolicPath(string path, string baseDir, SpecialDirectories specialDirectory)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                return path;
            }
            string relative = GetPathBelow(path, baseDir);
            if (relative != null)
            {
                return relative;
            }
            relative = GetPathBelow(path, GetSpecialDirectory(specialDirectory));
            return relative == null ? path : "%" + specialDirectory + "%" + Path.DirectorySeparatorChar + relative;
        }

        private static string GetPathBelow(string path, string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return null;
            }
            string dir = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(dir, StringComparison.Ordinal) ? full.Substring(dir.Length) : null;
        }
    }

    public static class PathUtilities
    {
        public static string Combine(string first, string second)
        {
            return Path.Combine(first ?? string.Empty, second ?? string.Empty);
        }

        /// <summary>
        /// A file name that does not exist yet in the folder: the name itself, else the name with
        /// " (n)" before its extension for the first free n.
        /// </summary>
        public static string CreateUniqueFileName(string directory, string fileName)
        {
            string name = Path.GetFileName(fileName);
            string candidate = name;
            for (int i = 1; File.Exists(Path.Combine(directory, candidate)); i++)
            {
                candidate = Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name);
            }
            return candidate;
        }
    }
}
