/*
 * Runs an external program with arguments as an action step, optionally waiting for it with a
 * timeout and capturing its standard output and error text. The run settings live in properties
 * that raise change notifications, and CheckForErrors validates them without starting anything.
 * ExecuteStep times the run and calls ExecuteCommandShell, which starts the process, gathers
 * redirected text into the outputString and errorString fields through event handlers, and returns
 * an Error plus parameters that become the Atml.Test result. Those fields are reset at the start
 * of each run, so RedirectOutputData and RedirectErrorData reflect only the latest run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

// Disable documentation comment warning
#pragma warning disable 1591
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    public class CommandShell : ActionStep
    {
        #region Members

        /// <summary>
        /// Milliseconds passed to Process.WaitForExit; -1 means wait without limit, and any other
        /// valid value is positive.
        /// </summary>
        private int waitToCompleteTimeout;
        private string fileName;
        private string arguments;
        private bool waitToComplete;
        private bool hideCommandShellWindow;
        private bool redirectStandardOutput;
        private bool redirectStandardError;

        #endregion

        /// <summary>
        /// Goes through the full constructor so the same validation and clamping apply; captured
        /// output from the source step is not carried over, because the text fields start empty.
        /// </summary>
        public CommandShell(CommandShell node) : this(node.FileName, node.Arguments, node.WaitToComplete, node.WaitToCompleteTimeout, node.HideCommandShellWindow, node.RedirectStandardOutput, node.RedirectStandardError)
        {
            Description = node.Description;
            ResXKey = node.ResXKey;
        }

        /// <summary>
        /// Empty file name and arguments, unlimited wait, visible window and no redirection;
        /// CheckForErrors reports the empty file name.
        /// </summary>
        public CommandShell() : this(string.Empty, string.Empty, false, -1, false, false, false)
        {
        }

        /// <summary>
        /// Appended to by the process event handlers during ExecuteCommandShell and exposed
        /// read-only through RedirectOutputData and RedirectErrorData.
        /// </summary>
        private string outputString = string.Empty;
        private string errorString = string.Empty;

        /// <summary>
        /// The runMinimized argument feeds HideCommandShellWindow, which later sets CreateNoWindow;
        /// a null fileName or arguments throws from the property setter.
        /// </summary>
        public CommandShell(string fileName, string arguments, bool waitToComplete, int waitToCompleteTimeout, 
            bool runMinimized, bool redirectOutput, bool redirectError)
        {
            Uid = ResXKeys.CommandShell;
            FileName = fileName;
            Arguments = arguments;
            HideCommandShellWindow = runMinimized;
            WaitToComplete = waitToComplete;
            RedirectStandardError = redirectError;
            RedirectStandardOutput = redirectOutput;

            // Invalid timeouts are clamped rather than rejected as the setter would reject them: 0
            // or -5 becomes -1 (unlimited wait), while 5000 is kept.
            if(waitToCompleteTimeout == -1 || waitToCompleteTimeout > 0)
            {
                WaitToCompleteTimeout = waitToCompleteTimeout;
            }
            else
            {
                WaitToCompleteTimeout = -1;
            }
        }

        public override string StepName
        {
            get { return "Command Shell"; }
        }

        #region Properties

        [PropertyUIDisplay("CommandShell.RedirectStandardError")]
        public bool RedirectStandardError
        {
            get { return redirectStandardError; }
            set
            {
                // As with every setter here, PropertyChanged is raised only when the value
                // actually changes.
                if(redirectStandardError != value)
                {
                    redirectStandardError = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RedirectStandardError"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.RedirectStandardOutput")]
        public bool RedirectStandardOutput
        {
            get { return redirectStandardOutput; }
            set
            {
                if(redirectStandardOutput != value)
                {
                    redirectStandardOutput = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RedirectStandardOutput"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.WaitToComplete")]
        public bool WaitToComplete
        {
            get { return waitToComplete; }
            set
            {
                if(waitToComplete != value)
                {
                    waitToComplete = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("WaitToComplete"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.WaitToCompleteTimeout")]
        public int WaitToCompleteTimeout
        {
            get { return waitToCompleteTimeout; }
            set
            {
                // Accepts -1 or any positive value; 0 and -2 both throw.
                if(value < -1 || value == 0)
                {
                    throw new ArgumentOutOfRangeException("WaitToCompleteTimeout");
                }
                if(waitToCompleteTimeout != value)
                {
                    waitToCompleteTimeout = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("WaitToCompleteTimeout"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.HideCommandPromptWindow")]
        public bool HideCommandShellWindow
        {
            get { return hideCommandShellWindow; }
            set
            {
                if (hideCommandShellWindow != value)
                {
                    hideCommandShellWindow = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HideCommandShellWindow"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.FileName")]
        public string FileName
        {
            get { return fileName; }
            set
            {
                // Null is rejected but an empty string is accepted; CheckForErrors reports an
                // empty name.
                if(value == null)
                    throw new ArgumentNullException("value");
                if(fileName != value)
                {
                    fileName = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FileName"));
                }
            }
        }

        [PropertyUIDisplay("CommandShell.Arguments")]
        public string Arguments
        {
            get { return arguments == null ? string.Empty : arguments; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (arguments != value)
                {
                    arguments = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Arguments"));
                }
            }
        }

        internal string RedirectOutputData
        {
            get { return outputString; }
        }

        internal string RedirectErrorData
        {
            get { return errorString; }
        }

        #endregion

        public override CompilationEvent[] CheckForErrors()
        {
            var validationErrors = new List<CompilationEvent>();

            // The checks run in order and return at most one event: missing file name first, then
            // the redirection rule, then whether a start info can be built.
            if (string.IsNullOrEmpty(FileName))
            {
                validationErrors.Add(CompilationEvent.UndefinedCommandShellCommand(this, string.Empty));
            }
            else
            {
                // Redirecting both streams while not waiting is rejected outright.
                if(RedirectStandardError && RedirectStandardOutput && !WaitToComplete)
                {
                    validationErrors.Add(CompilationEvent.CommandShellWaitOnCompleteHasToBeTrue(this));
                }
                else
                {
                    try
                    {
                        // Only a ProcessStartInfo is built; the process is never started here, and
                        // any exception becomes an undefined-command event carrying its message.
                        using (var process = new Process())
                        {
                            process.StartInfo = new ProcessStartInfo(FileName, Arguments);
                        }
                    }
                    catch(Exception ex)
                    {
                        validationErrors.Add(CompilationEvent.UndefinedCommandShellCommand(this, ex.Message));
                    }
                }
            }

            return validationErrors.ToArray();
        }

        internal Error ExecuteCommandShell(out List<Parameter> parameters)
        {
            Error result = Error.NoError;
            // The list is assigned before the try block, so callers get it even when the run
            // fails, holding at least the Command entry.
            parameters = new List<Parameter>();
            // Each run keeps only its own captured text.
            outputString = string.Empty;
            errorString = string.Empty;

            // Add command as a parameter
            parameters.Add(new Parameter("Command", String.Format("{0} {1}", FileName, Arguments)));

            // Created outside the try block so the finally block can dispose it whatever fails.
            var process = new Process();

            try
            {
                process.StartInfo = new ProcessStartInfo(FileName, Arguments);
                process.StartInfo.RedirectStandardError = RedirectStandardError;
                process.StartInfo.RedirectStandardOutput = RedirectStandardOutput;

                // Redirection and a hidden window require UseShellExecute false; otherwise the
                // framework default is left in place.
                if(RedirectStandardError || RedirectStandardOutput || HideCommandShellWindow)
                {
                    process.StartInfo.UseShellExecute = false;
                }

                // CreateNoWindow takes effect only when UseShellExecute is false, which the check
                // above ensures whenever the window is hidden.
                process.StartInfo.CreateNoWindow = HideCommandShellWindow;
                // Throws if the program cannot be started; the catch below turns that into the
                // returned Error.
                process.Start();

                // Both streams are read asynchronously, so a child that keeps them open cannot
                // hold the step past its timeout; each output line keeps its line break.
                if(RedirectStandardOutput)
                {
                    // The handler is attached before BeginOutputReadLine, so no line is missed.
                    // Lines "a" and "b" produce "a", newline, "b", newline.
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) outputString += e.Data + Environment.NewLine; };
                    process.BeginOutputReadLine();
                }

                if(RedirectStandardError)
                {
                    process.ErrorDataReceived += new DataReceivedEventHandler(Process_ErrorDataReceived);
                    process.BeginErrorReadLine();
                }

                // Without waiting, the checks below see only text that has already arrived,
                // possibly none.
                if(WaitToComplete)
                {
                    if(WaitToCompleteTimeout == -1)
                    {
                        process.WaitForExit();
                    }
                    else
                    {
                        // On timeout the result becomes the timed-out error, the child is not
                        // stopped here, and text captured so far is still reported.
                        if(!process.WaitForExit(WaitToCompleteTimeout))
                        {
                            result = new Error(unchecked((uint)CompilationEventCode.CommandShellWaitOnCompleteTimedOut), Resources.CommandShellWaitOnCompleteTimedOut);
                        }
                        else
                        {
                            // The process has exited; this waits for the rest of its output.
                            process.WaitForExit();
                        }
                    }
                }

                // Only non-empty captures become parameters, so a silent process yields just the
                // Command entry.
                if(!string.IsNullOrEmpty(outputString))
                {
                    parameters.Add(new Parameter("Redirected Output", outputString));
                }

                if(!string.IsNullOrEmpty(errorString))
                {
                    parameters.Add(new Parameter("Redirected Error", errorString));
                }
            }
            catch(Exception ex)
            {
                // Any exception from setup, start or wait becomes an undefined-command error with
                // the exception message; parameters added before the failure stay in the list.
                result = new Error(unchecked((uint)CompilationEventCode.UndefinedCommandShellCommand), ex.Message, Resources.CommandShellCommandFailed);
            }
            finally
            {
                // Disposing releases the Process object's resources; it does not end a child that
                // is still running.
                process.Dispose();
            }

            return result;
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            // The start time is taken before base.ExecuteStep, so the recorded span includes the
            // base step's work as well as the process run.
            DateTime stepStartTime = DateTime.Now;

            base.ExecuteStep(context);

            List<Parameter> parameters;
            Atml.Test stepResult = new NationalInstruments.VeriStand.Atml.Test(ExecuteCommandShell(out parameters));
            stepResult.Parameters = parameters.ToArray();

            // The result is stored before the completion event is raised, so handlers of that
            // event can see the stored data.
            StoreResultData(stepResult, stepStartTime, DateTime.Now);

            OnExecuteStepCompleted(stepResult);
        }

        /// <summary>
        /// Joins error lines with a line break between them, unlike the output handler, which ends
        /// every line with one: lines "a" and "b" give "a", newline, "b".
        /// </summary>
        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if(string.IsNullOrEmpty(errorString))
            {
                errorString = e.Data;
            }
            else
            {
                errorString = errorString + Environment.NewLine + e.Data;
            }
        }
    }
}
