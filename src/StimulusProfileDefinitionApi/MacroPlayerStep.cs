/*
 * Runs a macro file as a profile step through a macro player obtained from the gateway, and
 * reports the run as a passed, failed or aborted ATML test. InitializeStep resets the error and
 * abort state and acquires the player. ExecuteStep loads and starts the macro. Completion then
 * comes either directly, when loading fails or no player exists, or later through the player's
 * OnMacroComplete event. OnMacroComplete builds the result and raises step completion. Pause,
 * continue, stop and terminate are forwarded to the player depending on its play state, and
 * Finalize detaches from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Plays a macro on deployment and reports the results.
    /// </summary>
    public class MacroPlayerStep : ActionStep
    {
        #region fields
        /// <summary>
        /// Absolute path, except between OnSerializing and OnSerialized, when it holds the symbolic
        /// form.
        /// </summary>
        string filePath;
        PlayModeEnum playMode;
        /// <summary>
        /// Set only between InitializeStep and Finalize; every use is guarded against null.
        /// </summary>
        IMacroPlayer player;
        DateTime startTime;
        /// <summary>
        /// Zero means no error has been recorded; the first nonzero code sticks.
        /// </summary>
        uint errCode;
        string errString;
        /// <summary>
        /// Set by StopPlayingMacro and checked first when the result is built, so a stopped run
        /// reports Aborted even if an error was also recorded.
        /// </summary>
        bool aborted;
        #endregion

        #region methods
        /// <summary>Initializes a new instance of the MacroPlayerStep class.</summary>
        /// <param name="filePath">The file path of the Macro to play.</param>
        /// <param name="mode">Run mode of the player.</param>
        public MacroPlayerStep(string filePath, PlayModeEnum mode)
        {
            this.filePath = filePath;
            playMode = mode;
            Uid = ResXKeys.MacroPlayer;
        }

        /// <summary>Initializes a new instance of the MacroPlayerStep class.</summary>
        /// <param name="node">The object to copy.</param>
        public MacroPlayerStep(MacroPlayerStep node)
            : base(node)
        {
            // Only the definition fields are copied; runtime state such as the player and errors
            // is rebuilt by InitializeStep.
            filePath = node.filePath;
            playMode = node.playMode;
        }

        /// <summary>Initializes a new instance of the MacroPlayerStep class.</summary>
        public MacroPlayerStep()
            : this(string.Empty, default(PlayModeEnum))
        {
        }

        #endregion
        #region step life cycle

        internal override void InitializeStep(TestExecutionContext context)
        {
            base.InitializeStep(context);
            aborted = false;
            errCode = 0;
            errString = string.Empty;
            // Taken before the player is created, so the stored time span covers loading and
            // playing as well.
            startTime = DateTime.Now;
            Factory factory = new Factory();
            // May yield null; ExecuteStep then fails the step instead of waiting forever.
            player = factory.GetIMacroPlayer(context.Gateway);
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);

            if (player != null)
            {
                // The returned error is tested directly as the condition; a failed load skips
                // playing entirely.
                var err = player.LoadMacro(filePath);
                if (err)
                {
                    // One specific code is reported with a message naming the file; any other code
                    // keeps the error's own message.
                    switch ((int)err.Code)
                    {
                        case -307750:
                            errString = string.Format(CultureInfo.CurrentCulture, "'{0}' is not a valid macro file.", filePath);
                            break;
                        default:
                            errString = err.Message;
                            break;
                    }
                    errCode = err.Code;
                    //Can't play macro, so stop evaluating
                    OnMacroComplete();
                }
                else
                {
                    // Handlers are attached before PlayMacro so that events raised once play
                    // starts reach this step.
                    player.OnMacroComplete += OnMacroComplete;
                    player.OnMacroErrorMessage += OnMacroErrorMessage;

                    player.PlayMacro(playMode);
                }
            }
            else
            {
                // Without a player nothing would ever complete the step.
                errCode = unchecked((uint)ErrorCode.GenericError);
                errString = "No macro player is available on the gateway.";
                OnMacroComplete();
            }
        }

        /// <summary>
        /// Keeps only the first error. For example, if code 5 and then code 7 arrive, the result
        /// reports 5. A reported code of 0 is not stored at all.
        /// </summary>
        void OnMacroErrorMessage(uint errCode, string errString)
        {
            if(this.errCode == 0)
            {
                this.errCode = errCode;
                this.errString = errString;
            }
        }

        /// <summary>
        /// Called by the player's event or directly from ExecuteStep. Precedence is aborted, then
        /// error, then passed.
        /// </summary>
        void OnMacroComplete()
        {
            var test = new NationalInstruments.VeriStand.Atml.Test();
            test.Outcome = new Outcome();
            if(aborted)
            {
                test.Outcome.value = OutcomeValue.Aborted;
            }
            else if (errCode != 0)
            {
                test.Outcome.value = OutcomeValue.Failed;
                // The code is cast to int so it is written as a signed number, followed by the
                // recorded message.
                test.Outcome.qualifier = string.Format(CultureInfo.InvariantCulture, "Error: {0}\r\nDetails: {1}", (int)this.errCode, this.errString);
            }
            else
            {
                test.Outcome.value = OutcomeValue.Passed;
            }

            // A single parameter references the macro file; its ID is the step Id followed by
            // ".MacroFile".
            test.Parameters = new Parameter[1]
            {
                new Parameter() { ID = Id + ".MacroFile", name = "Macro File", Reference=new Document(filePath)}
            };

            // The result is stored before completion is raised, and both use the same test object.
            StoreResultData(test, startTime, DateTime.Now);
            OnExecuteStepCompleted(test);
        }

        /// <summary>
        /// Unsubscribing keeps later player events from reaching this step. Clearing the field
        /// turns pause, continue and stop into no-ops afterward.
        /// </summary>
        internal override void Finalize(TestExecutionContext context)
        {
            if (player != null)
            {
                player.OnMacroComplete -= OnMacroComplete;
                player.OnMacroErrorMessage -= OnMacroErrorMessage;
            }
            player = null;
        }
              
        #endregion

        #region properties
        /// <inheritdoc cref="ActionStep.StepName" />
        public override string StepName
        {
            get
            {
                // Only the file name part is shown; an empty path yields "Play Macro: " with
                // nothing after it.
                return string.Format(CultureInfo.InvariantCulture, @"Play Macro: {0}", Path.GetFileName(FilePath));
            }
        }

        /// <summary>The path to the macro to play.</summary>
        [PathString("Macro File", "*.nivsmacro")]
        [PropertyUIDisplay("MacroPlayerStep.FilePath")]
        public string FilePath
        {
            get { return filePath; }
            set
            {
                // Check for a changed value.
                if (value != filePath)
                {
                    // Set the instance.
                    filePath = value;

                    // Notify of property change.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(@"FilePath"));
                }
            }
        }

        /// <summary>The play mode of the macro player.</summary>
        [PropertyUIDisplay("MacroPlayerStep.Mode")]
        public PlayModeEnum Mode
        {
            get { return playMode; }
            set
            {
                if (playMode != value)
                {
                    playMode = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(@"Mode"));
                }
            }
        }
        #endregion

        internal override void PauseStep()
        {
            base.PauseStep();
            if (player != null)
            {
                // Pausing only while playing and resuming only while paused makes repeated calls
                // harmless.
                if (player.PlayState() == PlayStateEnum.Playing)
                {
                    player.PausePlaying();
                }
            }
        }

        internal override void ContinueStep()
        {
            base.ContinueStep();
            if (player != null)
            {
                if (player.PlayState() == PlayStateEnum.Paused)
                {
                    player.ResumePlaying();
                }
            }
        }


        internal override void StopStep()
        {
            base.StopStep();
            StopPlayingMacro();
        }


        internal override void TerminateStep()
        {
            base.TerminateStep();
            StopPlayingMacro();
        }
        public override RealTimeSequenceDefinitionApi.CompilationEvent[] CheckForErrors()
        {
            List<RealTimeSequenceDefinitionApi.CompilationEvent> errors = new List<RealTimeSequenceDefinitionApi.CompilationEvent>();
            // File.Exists checks the path as currently stored and returns false for a null or
            // empty path, so an unset path is reported as not found.
            if (!System.IO.File.Exists(this.FilePath))
            {
                errors.Add(RealTimeSequenceDefinitionApi.CompilationEvent.MacroFileNotFound(this, this.FilePath));
            }
            return errors.ToArray();
        }

        /// <summary>
        /// Rewrites the path relative to the directory of the root's file or the saved-data
        /// directory before writing. OnSerialized restores the absolute path afterwards, so the
        /// in-memory path stays absolute outside saving.
        /// </summary>
        internal override void OnSerializing()
        {
            // Convert system-oriented paths to symbolic paths.
            filePath = DirectoryUtilities.GetSymbolicPath(filePath, Path.GetDirectoryName(this.Root.FilePath), SpecialDirectories.SavedDataDirectory);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            // convert the symbolic path back to an absolute path relative to the base directory.
            string _absolutePath;
            DirectoryUtilities.TryGetFullPath(filePath, Path.GetDirectoryName(this.Root.FilePath), out _absolutePath);
            filePath = _absolutePath;
            base.OnSerialized();
        }

        /// <summary>
        /// Paths loaded in symbolic form are resolved against the root file's directory.
        /// </summary>
        internal override void OnDeserialized()
        {
            // convert the symbolic path back to an absolute path relative to the base directory.
            string _absolutePath;
            DirectoryUtilities.TryGetFullPath(filePath, Path.GetDirectoryName(this.Root.FilePath), out _absolutePath);
            filePath = _absolutePath;
            base.OnDeserialized();
        }

        /// <summary>
        /// Shared by StopStep and TerminateStep. aborted is set before StopPlaying so that the
        /// completion which follows reports Aborted. An already stopped player is left alone and
        /// the flag stays unchanged.
        /// </summary>
        private void StopPlayingMacro()
        {
            if (player != null)
            {
                if (player.PlayState() != PlayStateEnum.Stopped)
                {
                    aborted = true;
                    player.StopPlaying();
                }
            }
        }
    }
}
