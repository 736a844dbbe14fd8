using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.Internal
{
    /// <summary>
    /// Writes and reads objects of type T as XML files, checking a file against its schema and
    /// its file format version on the way in.
    /// </summary>
    public class XMLSerializerUtils<T> where T : class
    {
        private const string PackPrefix = "pack://application:,,,/";
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(T));
        private string versionTag;
        private XMLVersionInfo currentVersion;
        private string versionMismatchWarning = "The file format version {0} differs from {1}.";
        private string schemaMismatchWarning = "{0} does not match its schema: {1}";

        public void SetFileFormatVersion(string tag, XMLVersionInfo current)
        {
            versionTag = tag;
            currentVersion = current;
        }

        /// <summary>
        /// The texts of the version warning ({0} file version, {1} current version) and of the
        /// schema warning ({0} path, {1} what is wrong).
        /// </summary>
        public void SetWarnings(string versionMismatch, string schemaMismatch)
        {
            versionMismatchWarning = versionMismatch;
            schemaMismatchWarning = schemaMismatch;
        }

        public void SerializeTo(string path, T obj)
        {
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                serializer.Serialize(writer, obj);
            }
        }

        public bool SerializeTo(string path, T obj, out string error)
        {
            try
            {
                SerializeTo(path, obj);
                error = string.Empty;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads an object from a file. The file must be valid against the schema (an embedded
        /// resource named by a pack URI, "pack://application:,,,/Assembly;component/Name"),
        /// unless ignoreSchemaMismatch is set. versionNames names the version element and its
        /// four parts; the file's version is compared with the current one, and
        /// mutationSucceeded tells whether the file needs no upgrade beyond the mutation versions
        /// that ship. Returns false with the reason in message when the file cannot be read.
        /// </summary>
        public bool DeserializeFrom(string path, string schemaPath, string versionTag, XMLVersionInfo[] mutationVersions,
            string[] versionNames, out bool mutationSucceeded, bool ignoreSchemaMismatch, out T result, out string message)
        {
            result = null;
            message = string.Empty;
            mutationSucceeded = false;
            try
            {
                var document = new XmlDocument();
                document.Load(path);
                XMLVersionInfo fileVersion = ReadVersion(document, versionTag ?? this.versionTag, versionNames);
                mutationSucceeded = fileVersion == null || currentVersion == null || fileVersion == currentVersion
                    || (mutationVersions ?? new XMLVersionInfo[0]).Any(v => v == fileVersion);
                if (fileVersion != null && currentVersion != null && fileVersion != currentVersion)
                {
                    message = string.Format(versionMismatchWarning, fileVersion, currentVersion);
                }
                if (!string.IsNullOrEmpty(schemaPath))
                {
                    string schemaError = Validate(document, schemaPath);
                    if (schemaError != null && !ignoreSchemaMismatch)
                    {
                        message = string.Format(schemaMismatchWarning, path, schemaError);
                        return false;
                    }
                }
                using (var reader = new XmlNodeReader(document))
                {
                    result = (T)serializer.Deserialize(reader);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                message = e.InnerException == null ? e.Message : e.Message + " " + e.InnerException.Message;
                return false;
            }
        }

        private static XMLVersionInfo ReadVersion(XmlDocument document, string tag, string[] names)
        {
            XmlElement element = string.IsNullOrEmpty(tag) ? null : document.DocumentElement[tag];
            if (element == null)
            {
                return null;
            }
            names = names != null && names.Length == 5 ? names : new[] { tag, "Major", "Minor", "Fix", "Build" };
            Func<int, uint> part = i =>
            {
                string text = element.HasAttribute(names[i]) ? element.GetAttribute(names[i]) : element[names[i]]?.InnerText;
                uint value;
                return uint.TryParse(text, out value) ? value : 0u;
            };
            return new XMLVersionInfo(part(1), part(2), part(3), part(4));
        }

        /// <summary>
        /// The first schema error of the document, or null when it is valid.
        /// </summary>
        private static string Validate(XmlDocument document, string schemaPath)
        {
            var schemas = new XmlSchemaSet();
            using (Stream stream = OpenSchema(schemaPath))
            {
                schemas.Add(null, XmlReader.Create(stream));
            }
            string error = null;
            document.Schemas = schemas;
            document.Validate((sender, e) =>
            {
                if (error == null && e.Severity == XmlSeverityType.Error)
                {
                    error = e.Message;
                }
            });
            return error;
        }

        private static Stream OpenSchema(string schemaPath)
        {
            if (!schemaPath.StartsWith(PackPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return File.OpenRead(schemaPath);
            }
            string rest = schemaPath.Substring(PackPrefix.Length);
            int separator = rest.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string assemblyName = rest.Substring(0, separator);
            string resourceName = Uri.UnescapeDataString(rest.Substring(separator + ";component/".Length));
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                                ?? Assembly.Load(assemblyName);
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new IOException("The schema " + schemaPath + " is not embedded in " + assemblyName + ".");
            }
            return stream;
        }
    }
}
