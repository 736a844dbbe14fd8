/*
 * Uploads one local file, or every file directly inside a local folder that passes the Filter, to
 * the ServerURL folder as a sequence step. For each file, StartUpload decides from
 * OverwriteExistingFileBehavior whether to upload and under which server name. It uses the server
 * existence probe and unique-name search from FTPBase, then sends the file with UploadFile. Each
 * file yields a result Parameter, and any exception ends the run as one FTP-failed Error.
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
    
    public class FTPUpload : FTPBase
    {
        private bool sourceIsFolder;
        private string source;
        
        /// <summary>
        /// The base copy constructor copies the shared FTP settings, then the upload-specific ones
        /// are copied. Uid is assigned afresh.
        /// </summary>
        public FTPUpload(FTPUpload node) : 
                base(node)
        {
            this.SourceIsFolder = node.SourceIsFolder;
            this.Source = node.Source;
            this.Uid = ResXKeys.FTPUpload;
        }
        
        public FTPUpload() : 
                base()
        {
            this.Uid = ResXKeys.FTPUpload;
        }
        
        /// <summary>
        /// Sets only the server address; every other setting keeps its default.
        /// </summary>
        public FTPUpload(string urlServer) : 
                this()
        {
            this.ServerURL = urlServer;
        }
        
        public override string StepName
        {
            get
            {
                return "FTP Upload";
            }
        }
        
        [OPVValueChangeAttribute()]
        [PropertyUIDisplay("FTPUpload.SourceIsFolder")]
        public bool SourceIsFolder
        {
            get
            {
                return this.sourceIsFolder;
            }
            set
            {
                if ((this.sourceIsFolder != value))
                {
                    this.sourceIsFolder = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("SourceIsFolder"));
                }
            }
        }
        
        /// <summary>
        /// Local file or folder path, read according to SourceIsFolder.
        /// </summary>
        public string Source
        {
            get
            {
                return this.source;
            }
            set
            {
                if ((this.source != value))
                {
                    this.source = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Source"));
                }
            }
        }
        
        /// <summary>
        /// Matched against the full local paths returned by Directory.GetFiles, so a pattern also
        /// sees the folder part. Anchor with $ to test only the ending, as in "\.csv$".
        /// </summary>
        [PropertyUIDisplay("FTP.UploadFilter")]
        [MultilineString()]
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
        /// Source must exist as the kind SourceIsFolder states. A folder path with SourceIsFolder
        /// false, or a file path with it true, is reported as invalid.
        /// </summary>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> list = new List<CompilationEvent>(base.CheckForErrors());
            if (string.IsNullOrEmpty(this.Source))
            {
                list.Add(CompilationEvent.EmptyFolderOrFilePath(this));
            }
            else
            {
                if (this.SourceIsFolder)
                {
                    if ((Directory.Exists(this.source) == false))
                    {
                        list.Add(CompilationEvent.InvalidFolderOrFilePath(this));
                    }
                }
                else
                {
                    if ((File.Exists(this.source) == false))
                    {
                        list.Add(CompilationEvent.InvalidFolderOrFilePath(this));
                    }
                }
            }
            return list.ToArray();
        }
        
        internal Error StartUpload(ref List<Parameter> parameters, ref List<string> filesUploaded)
        {
            Error error = Error.NoError;
            if ((parameters == null))
            {
                parameters = new List<Parameter>();
            }
            if ((filesUploaded == null))
            {
                filesUploaded = new List<string>();
            }
            try
            {
                string[] filesPath = new string[] {
                        this.source};
                if (this.SourceIsFolder)
                {
                    // Directory.GetFiles without a search option lists only the files directly
                    // inside Source; subfolders are not uploaded.
                    filesPath = Directory.GetFiles(this.Source);
                    if (string.IsNullOrEmpty(this.Filter) == false)
                    {
                        filesPath = this.FilterItems(filesPath, this.Filter);
                    }
                }
                string resultFilePath;
                bool doUpload;
                bool fileExists;
                for (int i = 0; (i < filesPath.Length); i = (i + 1))
                {
                    string file = filesPath[i];
                    resultFilePath = Path.GetFileName(file);
                    doUpload = true;
                    fileExists = false;
                    switch (this.OverwriteExistingFileBehavior)
                    {
                        case OverwriteExistingFileBehavior.Overwrite:
                            // Overwrite still uploads; the probe only chooses the caption. A probe
                            // that fails for any reason counts as absent and gives "File created".
                            fileExists = this.DoesFileExistOnFTPServer(Path.GetFileName(file));
                            break;
                        case OverwriteExistingFileBehavior.Skip:
                            if (this.DoesFileExistOnFTPServer(Path.GetFileName(file)))
                            {
                                doUpload = false;
                            }
                            break;
                        case OverwriteExistingFileBehavior.Unique:
                            // The server name becomes the first free _N variant: "run.csv" becomes
                            // "run_1.csv" if "run.csv" already exists.
                            resultFilePath = this.CreateUniqueFileName(resultFilePath);
                            break;
                    }
                    if (doUpload)
                    {
                        string statusDescription = this.UploadFile(file, resultFilePath);
                        string caption = string.Empty;
                        if ((fileExists == false))
                        {
                            caption = "File created";
                        }
                        else
                        {
                            caption = "File overwritten";
                        }
                        string pathOnServer = ((("ftp://" + this.ServerURL) + "/") 
                                    + resultFilePath);
                        Parameter parameter = new Parameter(caption, string.Format("Source: {0}{3}Destination: {1}{3}FTP Server Response: {2}", file, @"ftp://" + ServerURL + @"/" + resultFilePath, statusDescription, Environment.NewLine));
                        parameter.Reference = new Document(pathOnServer);
                        parameters.Add(parameter);
                        filesUploaded.Add(pathOnServer);
                    }
                    else
                    {
                        parameters.Add(new Parameter("Upload skipped", string.Format("Source: {0}{2}Destination: {1}", file, @"ftp://" + ServerURL + @"/" + resultFilePath, Environment.NewLine)));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception stops the remaining uploads, whether from a local read or from the
                // server. Files sent earlier stay uploaded and listed.
                error = new Error(unchecked((uint)CompilationEventCode.FTPFailed), ex.Message, RealTimeSequenceDefinitionApi.Properties.Resources.FTPFailed);
            }
            return error;
        }
        
        /// <summary>
        /// Runs the base step, the upload, and result storage with timing, then raises completion.
        /// Upload failures arrive as the result's Error.
        /// </summary>
        internal override void ExecuteStep(TestExecutionContext context)
        {
            DateTime startTime = DateTime.Now;
            List<Parameter> parameter = new List<Parameter>();
            List<string> list = new List<string>();
            base.ExecuteStep(context);
            Test result = new Test(this.StartUpload(ref parameter, ref list));
            result.Parameters = parameter.ToArray();
            this.StoreResultData(result, startTime, DateTime.Now);
            this.OnExecuteStepCompleted(result);
        }
    }
}
