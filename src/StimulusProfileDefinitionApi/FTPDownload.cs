/*
 * Downloads one remote file, or every entry of a remote folder that passes the Filter, into the
 * local Destination folder as a sequence step. StartDownload builds the list of remote paths and
 * picks a local path per file, according to OverwriteExistingFileBehavior, through
 * GetDestinationFilePath. It copies the data with DownloadFile and records one result Parameter
 * per file. ExecuteStep wraps that call with timing and result storage. Any exception stops the
 * remaining files and becomes one FTP-failed Error, while entries recorded earlier are kept.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text.RegularExpressions;
    using NationalInstruments.VeriStand.Atml;
    using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
    using Internal;
    
    public class FTPDownload : FTPBase
    {
        private bool serverURLIsFolder;
        private string destination;
        
        /// <summary>
        /// The base copy constructor copies the shared FTP settings first, then the
        /// download-specific ones are copied. Uid is assigned afresh.
        /// </summary>
        public FTPDownload(FTPDownload node) : 
                base(node)
        {
            this.ServerURLIsFolder = node.ServerURLIsFolder;
            this.Destination = node.Destination;
            this.Uid = ResXKeys.FTPDownload;
        }
        
        public FTPDownload() : 
                base()
        {
            this.Uid = ResXKeys.FTPDownload;
        }
        
        public override string StepName
        {
            get
            {
                return "FTP Download";
            }
        }
        
        /// <summary>
        /// Overridden to attach the multiline editor and the download filter label. Validation
        /// mirrors the base setter. The names it is matched against come from the server folder
        /// listing.
        /// </summary>
        [MultilineString()]
        [PropertyUIDisplay("FTP.DownloadFilter")]
        public override string Filter
        {
            get
            {
                return base.Filter;
            }
            set
            {
                try
                {
                    Regex.Match(string.Empty, value);
                    if ((base.Filter != value))
                    {
                        base.Filter = value;
                        this.OnPropertyChanged(this, new PropertyChangedEventArgs("Filter"));
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.ArgumentException(ex.Message, "Filter");
                }
            }
        }
        
        /// <summary>
        /// Chooses whether ServerURL names one file to fetch or a folder whose listing is fetched.
        /// Filter applies only in the folder case.
        /// </summary>
        [OPVValueChangeAttribute()]
        [PropertyUIDisplay("FTPDownload.IsServerURLaFolder")]
        public bool ServerURLIsFolder
        {
            get
            {
                return this.serverURLIsFolder;
            }
            set
            {
                if ((this.serverURLIsFolder != value))
                {
                    this.serverURLIsFolder = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ServerURLIsFolder"));
                }
            }
        }
        
        [PropertyUIDisplay("FTPDownload.Destination")]
        [DirectoryPathAttribute("")]
        public string Destination
        {
            get
            {
                return this.destination;
            }
            set
            {
                if ((this.destination != value))
                {
                    this.destination = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Destination"));
                }
            }
        }
        
        /// <summary>
        /// Extends the base checks: Destination must be set and must name an existing folder at the
        /// time of the check.
        /// </summary>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> list = new List<CompilationEvent>(base.CheckForErrors());
            if (string.IsNullOrEmpty(this.Destination))
            {
                list.Add(CompilationEvent.EmptyFolderOrFilePath(this));
            }
            else
            {
                if ((Directory.Exists(this.Destination) == false))
                {
                    list.Add(CompilationEvent.InvalidFolderOrFilePath(this));
                }
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Downloads the selected files and returns Error.NoError or an FTP-failed Error.
        /// parameters and filesDownloaded may be null and are then created; existing entries are
        /// kept and new ones appended. Each file, downloaded or skipped, adds one Parameter. Only
        /// downloaded files are added to filesDownloaded, by their local stream name.
        /// </summary>
        internal Error StartDownload(ref List<Parameter> parameters, ref List<string> filesDownloaded)
        {
            Error error = Error.NoError;
            System.IO.FileStream outputStream = null;
            if ((parameters == null))
            {
                parameters = new List<Parameter>();
            }
            if ((filesDownloaded == null))
            {
                filesDownloaded = new List<string>();
            }
            try
            {
                // In the single-file case, ServerURL is itself the remote file path.
                string[] filesPath = new string[] {
                        this.ServerURL};
                if (this.ServerURLIsFolder)
                {
                    filesPath = this.GetFileListFromDirectory();
                    if (string.IsNullOrEmpty(this.Filter) == false)
                    {
                        filesPath = this.FilterItems(filesPath, this.Filter);
                    }
                }
                string resultFilePath;
                string location;
                for (int i = 0; (i < filesPath.Length); i = (i + 1))
                {
                    string file = filesPath[i];
                    resultFilePath = file;
                    location = file;
                    // Example: ServerURL "host/data/a.csv" as a file gives location
                    // "host/data/a.csv" and local name "a.csv". ServerURL "host/data" as a folder
                    // with a listed name "a.csv" gives the same location and local name.
                    if ((this.ServerURLIsFolder == false))
                    {
                        resultFilePath = Path.GetFileName(file);
                    }
                    else
                    {
                        location = ((this.ServerURL + "/") 
                                    + file);
                    }
                    bool doDownload = true;
                    bool fileExists = false;
                    string destinationFilePath = this.GetDestinationFilePath(resultFilePath);
                    // Skip downloads only a file that does not exist yet. Overwrite truncates an
                    // existing file. Unique picks a free local name in Destination.
                    switch (this.OverwriteExistingFileBehavior)
                    {
                        case OverwriteExistingFileBehavior.Overwrite:
                            // Existence is recorded before FileMode.Create truncates the file, so
                            // the caption can report an overwrite.
                            fileExists = File.Exists(destinationFilePath);
                            outputStream = new FileStream(destinationFilePath, System.IO.FileMode.Create);
                            break;
                        case OverwriteExistingFileBehavior.Skip:
                            if (File.Exists(destinationFilePath))
                            {
                                doDownload = false;
                            }
                            else
                            {
                                outputStream = new FileStream(destinationFilePath, System.IO.FileMode.Create);
                            }
                            break;
                        case OverwriteExistingFileBehavior.Unique:
                            // fileExists stays false in this case, so a uniquely named download is
                            // always captioned "File created".
                            outputStream = new FileStream(this.GetDestinationFilePath(PathUtilities.CreateUniqueFileName(this.Destination, resultFilePath)), System.IO.FileMode.Create);
                            break;
                    }
                    if (doDownload)
                    {
                        string statusDescription = this.DownloadFile(location, outputStream);
                        string caption = string.Empty;
                        if ((fileExists == false))
                        {
                            caption = "File created";
                        }
                        else
                        {
                            caption = "File overwritten";
                        }
                        Parameter parameter = new Parameter(caption, string.Format("Source: {0}{3}Destination: {1}{3}FTP Server Response: {2}", location, outputStream.Name, statusDescription, Environment.NewLine));
                        parameter.Reference = new Document(outputStream.Name);
                        parameters.Add(parameter);
                        filesDownloaded.Add(outputStream.Name);
                        // Each stream is closed right after its file. The finally below disposes
                        // the last stream opened, which covers a failure in mid-transfer;
                        // disposing an already closed FileStream has no effect.
                        outputStream.Flush();
                        outputStream.Close();
                        outputStream.Dispose();
                    }
                    else
                    {
                        parameters.Add(new Parameter("Download skipped", string.Format("Source: {0}", location)));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure ends the loop, including a local name rejected by
                // GetDestinationFilePath. Files finished earlier stay on disk and in both lists.
                error = new Error(unchecked((uint)CompilationEventCode.FTPFailed), ex.Message, RealTimeSequenceDefinitionApi.Properties.Resources.FTPFailed);
            }
            finally
            {
                if ((outputStream != null))
                {
                    outputStream.Dispose();
                }
            }
            return error;
        }
        
        /// <summary>
        /// Combines Destination with fileName and returns the combined path only if it resolves
        /// inside Destination; otherwise it throws IOException. The base gets a trailing separator
        /// so a sibling folder sharing a prefix is refused. With Destination "C:\out", the name
        /// "..\out2\x.txt" resolves to "C:\out2\x.txt", which starts with "C:\out" but not
        /// "C:\out\". The comparison ignores case, and an empty Destination is checked against the
        /// current directory.
        /// </summary>
        private string GetDestinationFilePath(string fileName)
        {
            string combinedPath = PathUtilities.Combine(this.Destination, fileName);
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(this.Destination) ? "." : this.Destination);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath = basePath + Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(combinedPath);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("The file name '{0}' does not resolve to a location inside the destination folder.", fileName));
            }
            return combinedPath;
        }
        
        /// <summary>
        /// Runs the base step, then the download, then stores the result with start and end times
        /// before raising completion. A download failure arrives as the result's Error, not as an
        /// exception.
        /// </summary>
        internal override void ExecuteStep(TestExecutionContext context)
        {
            DateTime startTime = DateTime.Now;
            List<Parameter> parameter = new List<Parameter>();
            List<string> list = new List<string>();
            base.ExecuteStep(context);
            Test result = new Test(this.StartDownload(ref parameter, ref list));
            result.Parameters = parameter.ToArray();
            this.StoreResultData(result, startTime, DateTime.Now);
            this.OnExecuteStepCompleted(result);
        }
    }
}
