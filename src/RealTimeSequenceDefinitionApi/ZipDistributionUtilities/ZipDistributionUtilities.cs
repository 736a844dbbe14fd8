using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities
{
    /// <summary>
    /// Contains utility methods for deploying sequences zip files on run time targets
    /// </summary>
    public static class ZipDistributionUtilities
    {
        private const string TopLevelResource = "http://www.ni.com/veristand/sequences/toplevel";
        private const string DependencyResource = "http://www.ni.com/veristand/sequences/dependency";

        /// <summary>
        /// Will create a zip file containing the specified top level sequence and all its dependencies. The top-level file will be identified with the top level relationship type. All dependency files will be identified with the dependency relationship type. Other files can be added to the zip folder later
        /// </summary>
        /// <param name="topLevelSequencePath">Path to the top level file, from which to parse dependencies.</param>
        /// <param name="zipDistributionPath">Path to the final zip file. WILL OVERWRITE ANY FILE AT THE SPECIFIED PATH!</param>
        /// <returns>A relative Uri to the top level file within the created zip file.</returns>
        public static Uri CreateSequenceZipDistribution(string topLevelSequencePath, string zipDistributionPath)
        {
            string topLevelFilePath;
            // Each call stages files in its own GUID folder, named after the top-level file, so
            // separate runs never share staged copies.
            string nivsZipPath = Path.Combine(Path.GetTempPath(), "NIVS_ZipDists", Guid.NewGuid().ToString(), Path.GetFileNameWithoutExtension(topLevelSequencePath));
            if (!Directory.Exists(nivsZipPath))
            {
                Directory.CreateDirectory(nivsZipPath);
            }
            // The returned paths point at the staged copies, not the originals. Any sequence among
            // them has already been rewritten to refer to other staged files.
            IEnumerable<string> processedFiles = ZipDistributionUtilities.CreateSequenceSourceDistribution(topLevelSequencePath, nivsZipPath, out topLevelFilePath);
            
            Uri topLevelRelativePath = null;

            string zipDirectory = Path.GetDirectoryName(zipDistributionPath);
            if (!string.IsNullOrEmpty(zipDirectory) && !Directory.Exists(zipDirectory))
            {
                Directory.CreateDirectory(zipDirectory);
            }

            // FileMode.Create replaces any existing file at this path.
            using (Package package = Package.Open(zipDistributionPath, FileMode.Create))
            {
                // Part names are taken relative to the staging folder. For example, a staged file
                // at <staging>\Sub.nivsseq becomes the part /Sub.nivsseq.
                Uri sequenceDirUri = new Uri(nivsZipPath + Path.DirectorySeparatorChar);
                foreach (string filename in processedFiles)
                {
                    Uri normalizedFilename = PackUriHelper.CreatePartUri(sequenceDirUri.MakeRelativeUri(new Uri(filename)));

                    string relationshipType;
                    // This compares staged paths, because topLevelFilePath is the staged path
                    // returned by ProcessFile.
                    if (filename == topLevelFilePath)
                    {
                        topLevelRelativePath = normalizedFilename;
                        relationshipType = TopLevelResource;
                    }
                    else
                    {
                        relationshipType = DependencyResource;
                    }

                    // Every part is typed text/xml, whatever the file's extension.
                    PackagePart part = package.CreatePart(normalizedFilename, "text/xml", CompressionOption.Normal);

                    using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        Stream partStream = part.GetStream();
                        byte[] buffer = new byte[4096];
                        int bytesRead = 0;
                        while ((bytesRead = fileStream.Read(buffer, 0, 4096)) > 0)
                        {
                            partStream.Write(buffer, 0, bytesRead);
                        }
                    }
                    package.CreateRelationship(part.Uri, TargetMode.Internal, relationshipType);
                }
            }
            // The staged copies are in the zip now, so their GUID folder goes.
            Directory.Delete(Path.GetDirectoryName(nivsZipPath), true);
            return topLevelRelativePath;
        }

        /// <summary>
        /// Will create a zip file containing the specified top level sequence and all its dependencies. The top-level file will be identified with the top level relationship type. All dependency files will be identified with the dependency relationship type. Other files can be added to the zip folder later
        /// </summary>
        /// <param name="topLevelSequencePath">Path to the top level file, from which to parse dependencies.</param>
        /// <param name="tempZipDistributionPath">the location of the zip distribution in a temporary directory.</param>
        /// <returns>A relative Uri to the top level file within the created zip file.</returns>
        internal static Uri CreateSequenceZipDistribution(string topLevelSequencePath, out string tempZipDistributionPath)
        {
            do
            {
                // A new GUID name is generated until it names no existing file.
                tempZipDistributionPath = Path.Combine(Path.GetTempPath(), "nivs", "nivs_zip_" + Guid.NewGuid().ToString() + ".zip");
            } while (File.Exists(tempZipDistributionPath));
            return ZipDistributionUtilities.CreateSequenceZipDistribution(topLevelSequencePath, tempZipDistributionPath);
        }

        private static IEnumerable<string> CreateSequenceSourceDistribution(string topLevelSequencePath, string directory, out string processedTopLevelSequence)
        {
            // Keys are original paths and values are staged paths. A file referenced several times
            // is therefore copied only once.
            Dictionary<string, string> processedFiles = new Dictionary<string, string>();

            processedTopLevelSequence = ProcessFile(topLevelSequencePath, directory, processedFiles);

            return processedFiles.Values;
        }

        private static string ProcessFile(string path, string directory, Dictionary<string, string> processedFiles)
        {
            // A missing top-level file or dependency throws, which aborts the whole distribution.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found", path);
            }
            string newPath;
            // A path that was already processed returns its existing staged path.
            if (!processedFiles.TryGetValue(path, out newPath))
            {
                int i = 1;

                string extension = Path.GetExtension(path);
                string nameWithoutExtension = Path.GetFileNameWithoutExtension(path);

                do
                {
                    string newFilename;
                    // Name clashes in the flat staging folder get a numeric suffix. For example,
                    // data.csv becomes data_2.csv, then data_3.csv.
                    if (i > 1)
                    {
                        newFilename = nameWithoutExtension + "_" + i.ToString() + extension;
                    }
                    else
                    {
                        newFilename = Path.GetFileName(path);
                    }
                    newPath = Path.Combine(directory, newFilename);
                    i++;
                } while (File.Exists(newPath) || processedFiles.ContainsValue(newPath));

                // The mapping is recorded before recursing into references, so cyclic references
                // end at the lookup above instead of recursing forever, and the staged name is
                // taken before a referenced file of the same name looks for one.
                processedFiles.Add(path, newPath);

                // Only files with exactly the ".nivsseq" extension (a case-sensitive match) are
                // parsed and rewritten; everything else is copied byte for byte.
                if (Path.GetExtension(path) == ".nivsseq")
                {
                    RealTimeSequence sequence = new RealTimeSequence(path);
                    foreach (LocalDeclaration declaration in sequence.Variables.LocalVariables.Variables)
                    {
                        if (declaration.DefaultValue is Data.ImportedDoubleValueArray)
                        {
                            var defaultValue = declaration.DefaultValue as Data.ImportedDoubleValueArray;
                            // The recursive call copies the imported array file and returns its
                            // staged path, which replaces the original path in the sequence.
                            defaultValue.FilePath = ProcessFile(defaultValue.FilePath, directory, processedFiles);
                        }
                    }

                    foreach (Reference reference in sequence.References.ReferenceList)
                    {
                        reference.Path = ProcessFile(reference.Path, directory, processedFiles);
                    }
                    
                    // The sequence is saved only after every path has been redirected, so the
                    // staged copy refers to the staged dependencies.
                    sequence.SaveSequence(newPath);
                }
                else
                {
                    File.Copy(path, newPath);
                }
            }
            return newPath;
        }
    }
}
