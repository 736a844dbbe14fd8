/*
 * Ensures the product is running. It first checks whether a workspace answers through the
 * ClientAPI Factory. If none answers, it starts the Project Explorer executable and polls until a
 * connection succeeds or Timeout seconds pass. The outcome is recorded as result parameters.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    using System;
    using System.ComponentModel;
    using NationalInstruments.VeriStand.Atml;
    using NationalInstruments.VeriStand.ClientAPI;
    using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
    using Internal;
    
    public class LaunchNIVeriStand : ActionStep
    {
        private uint timeout;
        private CommandShell commandShell;
        
        /// <summary>
        /// Timeout is copied only when positive, because the setter throws on 0. The command shell
        /// is not copied; the chained constructor builds it anew.
        /// </summary>
        public LaunchNIVeriStand(LaunchNIVeriStand node) : 
                this()
        {
            Description = node.Description;
            ResXKey = node.ResXKey;
            if ((node.Timeout > 0))
            {
                this.Timeout = node.Timeout;
            }
        }
        
        public LaunchNIVeriStand() : 
                base()
        {
            this.Timeout = 180;
            // WaitToComplete is false, so starting the process does not block. Readiness is judged
            // only by the polling loop in ExecuteStep.
            this.commandShell = new CommandShell();
            this.commandShell.FileName = PathUtilities.Combine(DirectoryUtilities.InstallationDirectory, "VeriStand Project Explorer.exe");
            this.commandShell.HideCommandShellWindow = true;
            this.commandShell.WaitToComplete = false;
            this.Uid = ResXKeys.LaunchNIVeriStand;
        }
        
        public override string StepName
        {
            get
            {
                return "Launch NI VeriStand";
            }
        }
        
        [PropertyUIDisplay("LaunchNIVS.Timeout")]
        public uint Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                if ((value < 1))
                {
                    throw new System.ArgumentException();
                }
                if ((this.timeout != value))
                {
                    this.timeout = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Timeout"));
                }
            }
        }
        
        /// <summary>
        /// Checks only the command shell's configuration; Timeout is already guarded by its setter.
        /// </summary>
        public override CompilationEvent[] CheckForErrors()
        {
            return this.commandShell.CheckForErrors();
        }
        
        internal override void ExecuteStep(TestExecutionContext context)
        {
            DateTime startTime = DateTime.Now;
            Error error = Error.NoError;
            bool isLaunched = false;
            base.ExecuteStep(context);
            Factory clientAPIFactory = new Factory();
            try
            {
                clientAPIFactory.GetIWorkspace2();
                isLaunched = true;
            }
            catch (System.Exception )
            {
                // Polls every 500 ms and sleeps before each attempt. timeElapsed/1000 uses integer
                // division, so with Timeout 180 attempts continue while fewer than 180 whole
                // seconds have been counted. That gives at most 360 attempts, about 180 s plus
                // connection time.
                this.commandShell.ExecuteStep(context);
                int timeElapsed = 0;
                bool retryConnecting = true;
                int retryInterval = 500;
                while (retryConnecting)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(retryInterval);
                        clientAPIFactory.GetIWorkspace2();
                        isLaunched = true;
                    }
                    catch
                    {
                    }
                    timeElapsed = (timeElapsed + retryInterval);
                    retryConnecting = (isLaunched == false) && (((uint)(timeElapsed / 1000)) < this.Timeout);
                }
            }
            // The result's Error stays NoError whether or not a connection succeeded. The outcome
            // shows only in the Status parameter, as "True" or "False".
            Test result = new Test(error);
            result.Parameters = new Parameter[] {
                    new Parameter("Launch NI VeriStand", (this.commandShell.FileName + " " + this.commandShell.Arguments)),
                    new Parameter("Status", System.Convert.ToString(isLaunched, System.Globalization.CultureInfo.CurrentCulture))};
            this.StoreResultData(result, startTime, DateTime.Now);
            this.OnExecuteStepCompleted(result);
        }
    }
}
