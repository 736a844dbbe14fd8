/*
 * Holds the shared settings and transfer routines for FTP action steps built on FtpWebRequest.
 * Each property setter validates where needed and raises PropertyChanged only when the value
 * really changes, so setting an equal value is silent. Every network routine gets a fresh request
 * from EstablishFTPConnection, which reads the current settings, so a setting changed between
 * calls applies to the next request. Derived steps call the listing, download, upload,
 * existence-probe and unique-name routines. FilterItems narrows a name list with a regex, and
 * CheckForErrors reports missing server or proxy addresses.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
    using Internal;
    
    public abstract class FTPBase : ActionStep
    {
        private string serverURL;
        private string filter = string.Empty;
        private bool enableSSL;
        private uint timeout;
        private string userName;
        private string password;
        private int proxyPort;
        private uint bufferLength;
        private bool useBinary;
        private bool usePassive;
        private string proxy;
        private string proxyUserName;
        private string proxyPassword;
        private bool enableProxy;
        private OverwriteExistingFileBehavior behaviorExistingFile;
        
        /// <summary>
        /// Timeout starts at 180 seconds and BufferLength at 1024 bytes. Both are set through the
        /// properties, whose setters refuse 0 (and 1 for BufferLength), so a new step starts with
        /// valid values.
        /// </summary>
        public FTPBase() : 
                base()
        {
            this.Timeout = 180;
            this.BufferLength = 1024;
        }
        
        /// <summary>
        /// Copies every setting from node through the setters, so each value that differs from the
        /// defaults raises PropertyChanged on the new instance.
        /// </summary>
        public FTPBase(FTPBase node) : 
                this()
        {
            // Timeout and BufferLength are copied only when nonzero, because their setters throw
            // on 0. A node with unset fields therefore leaves the defaults from the chained
            // constructor in place.
            if ((node.Timeout != 0))
            {
                this.Timeout = node.Timeout;
            }
            this.ProxyPassword = node.ProxyPassword;
            this.ProxyPort = node.ProxyPort;
            this.ProxyURL = node.ProxyURL;
            this.ProxyUserName = node.ProxyUserName;
            if ((node.BufferLength > 0))
            {
                this.BufferLength = node.BufferLength;
            }
            this.Description = node.Description;
            this.ResXKey = node.ResXKey;
            this.EnableProxy = node.EnableProxy;
            this.Filter = node.Filter;
            this.OverwriteExistingFileBehavior = node.OverwriteExistingFileBehavior;
            this.Password = node.Password;
            this.ServerURL = node.ServerURL;
            this.SSL = node.SSL;
            this.UseBinary = node.UseBinary;
            this.UsePassive = node.UsePassive;
            this.UserName = node.UserName;
        }
        
        /// <summary>
        /// Timeout is in seconds, and 0 is refused with ArgumentOutOfRangeException.
        /// EstablishFTPConnection converts the value to the request's millisecond timeout.
        /// </summary>
        [PropertyUIDisplay("FTP.Timeout")]
        public uint Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                if ((value == 0))
                {
                    throw new System.ArgumentOutOfRangeException("Timeout");
                }
                if ((this.timeout != value))
                {
                    this.timeout = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Timeout"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.OverwriteFile")]
        public OverwriteExistingFileBehavior OverwriteExistingFileBehavior
        {
            get
            {
                return this.behaviorExistingFile;
            }
            set
            {
                if ((this.behaviorExistingFile != value))
                {
                    this.behaviorExistingFile = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("OverwriteExistingFileBehavior"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.UserName")]
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                if ((this.userName != value))
                {
                    this.userName = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("UserName"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.ServerURL")]
        public string ServerURL
        {
            get
            {
                return this.serverURL;
            }
            set
            {
                if ((this.serverURL != value))
                {
                    this.serverURL = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ServerURL"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.Password")]
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                if ((this.password != value))
                {
                    this.password = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Password"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.ProxyUserName")]
        public string ProxyUserName
        {
            get
            {
                return this.proxyUserName;
            }
            set
            {
                if ((this.proxyUserName != value))
                {
                    this.proxyUserName = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyUserName"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.ProxyPort")]
        public int ProxyPort
        {
            get
            {
                return this.proxyPort;
            }
            set
            {
                if ((this.proxyPort != value))
                {
                    this.proxyPort = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyPort"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.ProxyPassword")]
        public string ProxyPassword
        {
            get
            {
                return this.proxyPassword;
            }
            set
            {
                if ((this.proxyPassword != value))
                {
                    this.proxyPassword = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyPassword"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.ProxyURL")]
        public string ProxyURL
        {
            get
            {
                return this.proxy;
            }
            set
            {
                if ((this.proxy != value))
                {
                    this.proxy = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ProxyURL"));
                }
            }
        }
        
        /// <summary>
        /// When false, the proxy fields are kept but ignored: EstablishFTPConnection sets no proxy
        /// at all, and CheckForErrors does not require ProxyURL.
        /// </summary>
        [OPVValueChangeAttribute()]
        [PropertyUIDisplay("FTP.EnableProxy")]
        public bool EnableProxy
        {
            get
            {
                return this.enableProxy;
            }
            set
            {
                if ((this.enableProxy != value))
                {
                    this.enableProxy = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("EnableProxy"));
                }
            }
        }
        
        /// <summary>
        /// Passed to the request's EnableSsl, so the transfer uses FTP over SSL when set.
        /// </summary>
        [PropertyUIDisplay("FTP.SSL")]
        public bool SSL
        {
            get
            {
                return this.enableSSL;
            }
            set
            {
                if ((this.enableSSL != value))
                {
                    this.enableSSL = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("SSL"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.UsePassive")]
        public bool UsePassive
        {
            get
            {
                return this.usePassive;
            }
            set
            {
                if ((this.usePassive != value))
                {
                    this.usePassive = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("UsePassive"));
                }
            }
        }
        
        [PropertyUIDisplay("FTP.UseBinary")]
        public bool UseBinary
        {
            get
            {
                return this.useBinary;
            }
            set
            {
                if ((this.useBinary != value))
                {
                    this.useBinary = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("UseBinary"));
                }
            }
        }
        
        /// <summary>
        /// Size in bytes of the chunk buffer that DownloadFile and UploadFile allocate. Values 0
        /// and 1 are refused, so the smallest accepted size is 2.
        /// </summary>
        [PropertyUIDisplay("FTP.BufferLength")]
        public uint BufferLength
        {
            get
            {
                return this.bufferLength;
            }
            set
            {
                if ((value <= 1))
                {
                    throw new System.ArgumentOutOfRangeException("BufferLength");
                }
                if ((this.bufferLength != value))
                {
                    this.bufferLength = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("BufferLength"));
                }
            }
        }
        
        /// <summary>
        /// The filter is a regular expression. Matching it against an empty string makes Regex
        /// throw on an invalid pattern before the value is stored; a bad pattern is refused with an
        /// ArgumentException and the old filter stays in place.
        /// </summary>
        public virtual string Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                try
                {
                    // Regex.Match throws ArgumentNullException for a null pattern, so null is
                    // refused like a bad pattern and reported as an ArgumentException.
                    Regex.Match(string.Empty, value);
                    if ((this.filter != value))
                    {
                        this.filter = value;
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
        /// Reports problems as events instead of throwing. A proxy address is required only while
        /// EnableProxy is set; a server address is always required. Both checks test only for null
        /// or empty, so the format of a non-empty address is not checked here.
        /// </summary>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> eventList = new List<CompilationEvent>();
            if ((this.EnableProxy && string.IsNullOrEmpty(this.ProxyURL)))
            {
                eventList.Add(CompilationEvent.InvalidURL(this, "Proxy"));
            }
            if (string.IsNullOrEmpty(this.ServerURL))
            {
                eventList.Add(CompilationEvent.InvalidURL(this, "FTP Server"));
            }
            return eventList.ToArray();
        }
        
        /// <summary>
        /// Keeps the items the filter regex matches anywhere inside the item, ignoring case, so
        /// anchors such as $ are needed to test whole endings. Example: filter "\.csv$" on
        /// {"a.csv","b.TXT","c.CSV"} gives {"a.csv","c.CSV"}. With a null or empty filter, the
        /// source array itself is returned, not a copy.
        /// </summary>
        internal string[] FilterItems(string[] source, string filter)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                List<string> filteredItems = new List<string>();
                for (int i = 0; (i < source.Length); i = (i + 1))
                {
                    string item = source[i];
                    if (System.Text.RegularExpressions.Regex.IsMatch(item, filter, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        filteredItems.Add(item);
                    }
                }
                return filteredItems.ToArray();
            }
            return source;
        }
        
        /// <summary>
        /// Lists the entries of the ServerURL folder with a ListDirectory request and returns them
        /// in server order. Lines are joined with "\n" and split again: lines "a.txt" and "b.txt"
        /// become "a.txt\nb.txt\n", then "a.txt\nb.txt", then {"a.txt","b.txt"}.
        /// </summary>
        protected string[] GetFileListFromDirectory()
        {
            StringBuilder contentStrBuilder = new StringBuilder();
            WebResponse webResponse = null;
            StreamReader reader = null;
            FtpWebRequest request = null;
            try
            {
                // The trailing "/" makes the URI address the folder itself rather than a file of
                // that name.
                request = this.EstablishFTPConnection(WebRequestMethods.Ftp.ListDirectory, new System.Uri(("ftp://" + this.serverURL) + "/"));
                webResponse = request.GetResponse();
                reader = new StreamReader(webResponse.GetResponseStream());
                string line = reader.ReadLine();
                while ((line != null))
                {
                    contentStrBuilder.Append(line);
                    contentStrBuilder.Append("\n");
                    line = reader.ReadLine();
                }
                // Drops the trailing newline added after the last line. An empty listing has none
                // and gives no names.
                if (contentStrBuilder.Length > 0)
                {
                    contentStrBuilder.Remove(contentStrBuilder.ToString().LastIndexOf('\n'), 1);
                }
                // On success, the response and reader are closed and the request aborted before
                // the text is split, which releases the connection.
                webResponse.Close();
                reader.Close();
                request.Abort();
                // Without the length check, an empty listing would split into one empty name
                // instead of giving no names.
                return contentStrBuilder.Length == 0 ? new string[0] : contentStrBuilder.ToString().Split(new char[] {
                            '\n'});
            }
            catch (System.Exception )
            {
                // On failure, the reader, response and request are released if they were created.
                // The original exception is then rethrown unchanged to the caller.
                if ((reader != null))
                {
                    reader.Close();
                }
                if ((webResponse != null))
                {
                    webResponse.Close();
                }
                if ((request != null))
                {
                    request.Abort();
                }
                throw;
            }
        }
        
        protected string DownloadFile(string sourceFilePath, FileStream stream)
        {
            FtpWebResponse webResponse = null;
            Stream reader = null;
            FtpWebRequest request = null;
            string description;
            try
            {
                request = this.EstablishFTPConnection(WebRequestMethods.Ftp.DownloadFile, new System.Uri(("ftp://" + sourceFilePath)));
                webResponse = ((FtpWebResponse)(request.GetResponse()));
                reader = webResponse.GetResponseStream();
                byte[] byteBuffer = new byte[this.BufferLength];
                int bytesRead = 0;
                // Read returns 0 only at the end of the response stream. The final pass writes
                // zero bytes, which leaves the output unchanged.
                do
                {
                    bytesRead = reader.Read(byteBuffer, 0, ((int)(this.BufferLength)));
                    stream.Write(byteBuffer, 0, bytesRead);
                }
                while ((bytesRead > 0));
                // The status description is read before the response is closed.
                description = webResponse.StatusDescription;
                webResponse.Close();
                reader.Close();
                request.Abort();
            }
            catch (System.Exception )
            {
                if ((webResponse != null))
                {
                    webResponse.Close();
                }
                if ((reader != null))
                {
                    reader.Close();
                }
                if ((request != null))
                {
                    request.Abort();
                }
                throw;
            }
            return description;
        }
        
        /// <summary>
        /// Uploads under the local file's own name: "C:\data\run1.csv" is stored as "run1.csv" in
        /// the ServerURL folder.
        /// </summary>
        protected string UploadFile(string filePath)
        {
            return this.UploadFile(filePath, Path.GetFileName(filePath));
        }
        
        protected string UploadFile(string filePath, string fileNameOnServer)
        {
            FileStream fileStream = null;
            Stream writer = null;
            FtpWebResponse response = null;
            FtpWebRequest request = null;
            string description;
            try
            {
                request = this.EstablishFTPConnection(WebRequestMethods.Ftp.UploadFile, new System.Uri((("ftp://" + this.serverURL) + "/") + fileNameOnServer));
                // The request stream is opened before the local file, so a connection or login
                // failure surfaces before the local file is opened.
                writer = request.GetRequestStream();
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[this.BufferLength];
                int bytesRead = 0;
                do
                {
                    bytesRead = fileStream.Read(buffer, 0, ((int)(this.BufferLength)));
                    writer.Write(buffer, 0, bytesRead);
                }
                while ((bytesRead > 0));
                // The request stream must be closed before GetResponse, because FtpWebRequest
                // finishes the upload and receives the server's final reply only after the data
                // stream ends.
                writer.Close();
                response = ((FtpWebResponse)(request.GetResponse()));
                description = response.StatusDescription;
                fileStream.Close();
                writer.Close();
                response.Close();
                request.Abort();
            }
            catch (System.Exception )
            {
                if ((fileStream != null))
                {
                    fileStream.Close();
                }
                if ((writer != null))
                {
                    writer.Close();
                }
                if ((response != null))
                {
                    response.Close();
                }
                if ((request != null))
                {
                    request.Abort();
                }
                throw;
            }
            return description;
        }
        
        /// <summary>
        /// Returns proposedFileName when the server has no file of that name. Otherwise it appends
        /// _1, _2 and so on before the extension until a free name is found. Example: with
        /// "log.txt" and "log_1.txt" on the server, the result is "log_2.txt". Each candidate costs
        /// one server request, and any failed probe counts as absent, which ends the search at that
        /// candidate.
        /// </summary>
        protected string CreateUniqueFileName(string proposedFileName)
        {
            // Both null and empty names raise ArgumentNullException.
            if (string.IsNullOrEmpty(proposedFileName))
            {
                throw new System.ArgumentNullException();
            }
            if ((this.DoesFileExistOnFTPServer(proposedFileName) == false))
            {
                return proposedFileName;
            }
            string filename = Path.GetFileNameWithoutExtension(proposedFileName);
            string extension = Path.GetExtension(proposedFileName);
            int postFix = 1;
            string newFilename;
            do
            {
                newFilename = string.Format("{0}_{1}{2}", filename, postFix, extension);
                postFix = (postFix + 1);
            }
            while (this.DoesFileExistOnFTPServer(newFilename));
            return newFilename;
        }
        
        /// <summary>
        /// Probes with a GetDateTimestamp request, which servers answer in either transfer mode
        /// (some refuse SIZE in ASCII mode). Any failure, including network or login errors,
        /// counts as "does not exist".
        /// </summary>
        protected bool DoesFileExistOnFTPServer(string sourceFileName)
        {
            WebResponse response = null;
            bool doesExist = false;
            FtpWebRequest request = null;
            try
            {
                request = this.EstablishFTPConnection(WebRequestMethods.Ftp.GetDateTimestamp, new System.Uri((("ftp://" + this.serverURL) + "/") + sourceFileName));
                response = request.GetResponse();
                doesExist = true;
            }
            catch (System.Exception )
            {
                doesExist = false;
            }
            finally
            {
                // The finally releases the response and request whether the probe succeeded or
                // failed, so repeated probes in CreateUniqueFileName do not leave requests open.
                if ((response != null))
                {
                    response.Close();
                }
                if ((request != null))
                {
                    request.Abort();
                }
            }
            return doesExist;
        }
        
        /// <summary>
        /// Builds a new request for one operation from the current settings; nothing is cached
        /// between calls. Every routine in this class goes through here, so credentials, mode,
        /// timeout, proxy and SSL apply the same way to each of them.
        /// </summary>
        private FtpWebRequest EstablishFTPConnection(string method, System.Uri url)
        {
            FtpWebRequest r = ((FtpWebRequest)(WebRequest.Create(url)));
            r.UseBinary = this.UseBinary;
            // Seconds to milliseconds: the default 180 becomes 180000.
            r.Timeout = ((int)((this.Timeout * 1000)));
            r.Credentials = new NetworkCredential(this.UserName, this.Password);
            // Proxy is cleared first, so without EnableProxy no system default proxy is used.
            r.Proxy = null;
            r.Method = method;
            if (this.EnableProxy)
            {
                WebProxy p = new WebProxy(this.ProxyURL, this.ProxyPort);
                // With no proxy user name, the proxy authenticates with the process's default
                // credentials. Otherwise the proxy user name and password are sent.
                if (string.IsNullOrEmpty(this.ProxyUserName))
                {
                    p.UseDefaultCredentials = true;
                }
                else
                {
                    p.UseDefaultCredentials = false;
                    p.Credentials = new NetworkCredential(this.ProxyUserName, this.ProxyPassword);
                }
                r.Proxy = p;
            }
            // KeepAlive false closes the control connection after each request, so every call here
            // opens and closes its own connection.
            r.KeepAlive = false;
            r.UsePassive = this.UsePassive;
            r.EnableSsl = this.SSL;
            return r;
        }
    }
}
