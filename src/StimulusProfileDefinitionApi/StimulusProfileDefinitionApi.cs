/*
 * Defines a stimulus profile: a sequence root with three fixed child groups (Setup, Main, Clean
 * Up) that can be loaded from XML, saved to XML and run against a gateway to produce test results.
 * A run starts through ExecuteAsync, which runs on a delegate's BeginInvoke thread, or through
 * Execute, which runs on the calling thread. Both register an AsyncOperation under the instance's
 * taskId and then call ExecuteWorker. That worker loops over one message queue: ExecuteNextStep
 * starts steps popped from a stack, and step completions plus Pause, Continue, Abort and Stop all
 * arrive as queued messages. Each completion is stored in a result table and pushed up the group
 * tree; at the end results are gathered, the outcome is set, logging is stopped and the results
 * file is saved. The two event-args classes carry progress and completion data, and
 * CloseProjectStep is a step that closes the gateway's active project.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
   using System;
   using System.Security;
   using System.IO;
   using System.Xml.Serialization;
   using System.ComponentModel;
   using System.Collections;
   using System.Collections.Generic;
   using System.Collections.Specialized;
   using System.Globalization;
   using System.Linq;
   using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
   using NationalInstruments.VeriStand.Atml;
   using NationalInstruments.VeriStand.Internal;
   using NationalInstruments.VeriStand.ClientAPI;
   using System.ComponentModel.Design;
   using System.Security.Principal;
   using System.Threading;
   using Action = NationalInstruments.VeriStand.Atml.Action;

   /// <summary>
   /// Root node serialized under the StimulusProfile element. Its three children sit at fixed
   /// indices and are never inserted by type, so Setup, Main and CleanUp always address the same
   /// slots.
   /// </summary>
   [Serializable]
   [XmlRoot("StimulusProfile")]
   public class StimulusProfile: NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.RootNode
   {
      /// <summary>
      /// Slot indices used by the Setup, Main and CleanUp properties and by the constructors.
      /// ExecuteWorker pushes the groups in reverse slot order, so Setup is popped and run first
      /// and CleanUp last.
      /// </summary>
      internal const int SETUP_INDEX = 0;
      internal const int MAIN_INDEX = 1;
      internal const int CLEANUP_INDEX = 2;

      /// <summary>
      /// Shared by all instances and set once in the static constructor from resources. _resultsDir
      /// seeds each new profile's results directory, _resultFile is the suffix of the results file
      /// name and the source of the ResultSet ID, and _defaultUut replaces an empty serial number.
      /// </summary>
      private static string _resultsDir;
      private static string _resultFile;
      private static string _defaultUut;
      /// <summary>
      /// One serializer shared by every instance, configured in the static constructor with the
      /// version tag, current version and mismatch warning texts before any load or save.
      /// </summary>
      private static XMLSerializerUtils<StimulusProfile> serializer;
      private static XMLVersionInfo _currentVersion;
      private static string schemaPath;
      private static string mutationXSLDirectory;
      private static string fileFormatVersionTag;
      private static XMLVersionInfo[] mutationVersions;
      private static string[] mutationFiles;

      /// <summary>
      /// Runtime execution state; it changes only through SetState, which raises PropertyChanged
      /// for "State".
      /// </summary>
      private StepExecutionState state;
      private string resultDir;
      private bool stopOnFail;
      /// <summary>
      /// Matches ExecuteWorker's signature, so the same worker can be invoked directly by Execute
      /// or through BeginInvoke by ExecuteAsync.
      /// </summary>
      private delegate TestResults WorkerEventHandler(string GatewayIP, string UUTSerialNumber, AsyncOperation asyncOp);
      private SendOrPostCallback onProgressReportDelegate;
      private SendOrPostCallback onCompletedDelegate;
      /// <summary>
      /// Maps taskId to the AsyncOperation of the current run. A missing entry is how TaskCanceled
      /// reports cancellation, and an entry that is still present makes a second Execute or
      /// ExecuteAsync throw.
      /// </summary>
      private HybridDictionary userStateToLifetime;
      /// <summary>
      /// The single channel into the worker loop: step completions and control commands from any
      /// thread are posted here and read one at a time by ExecuteWorker. It is not serialized and
      /// is rebuilt by InitializeComponents.
      /// </summary>
      [NonSerialized] private SynchronizedMessageQueue<ExecutionSystemMessage> execQ;
      /// <summary>
      /// A new Guid per instance, including copies, used as the AsyncOperation user state and as
      /// the key in userStateToLifetime.
      /// </summary>
      private System.Object taskId;

      static StimulusProfile()
      {
         fileFormatVersionTag = ResXKeys.RTSVersionInternalName;
         // The version parts are parsed with uint.Parse, so a non-numeric resource value makes
         // type initialization fail.
         _currentVersion = new XMLVersionInfo(uint.Parse(ResXKeys.SPVersionMajor),
                                              uint.Parse(ResXKeys.SPVersionMinor),
                                              uint.Parse(ResXKeys.SPVersionFix),
                                              uint.Parse(ResXKeys.SPVersionBuild));
         // No older profile format ships an upgrade step yet.
         mutationVersions = new XMLVersionInfo[0];
         mutationFiles = new[] {
            ResXKeys.RTSVersionInternalName,
            ResXKeys.RTSVersionMajorInternalName,
            ResXKeys.RTSVersionMinorInternalName,
            ResXKeys.RTSVersionFixInternalName,
            ResXKeys.RTSVersionBuildInternalName };
         // Pack URI of the schema embedded in the assembly; SchemaFilePath can replace it for all
         // instances.
         schemaPath = @"pack://application:,,,/NationalInstruments.VeriStand.StimulusProfileDefinitionApi;component/Stimulus Profile Definition.xsd";

         serializer = new XMLSerializerUtils<StimulusProfile>();
         // Version tag and current version given to the serializer, which uses them when it writes
         // and reads files.
         serializer.SetFileFormatVersion(fileFormatVersionTag, _currentVersion);
         serializer.SetWarnings(ResXKeys.SPFileFormatVersionMismatchWarning, ResXKeys.SPSchemaMismatchWarning);

         _resultsDir = ResXKeys.SPDefaultResultsDirectory;
         _resultFile = ResXKeys.SPResultFile;
         _defaultUut = ResXKeys.SPDefaultUut;
      }

      /// <summary>
      /// Builds an empty profile holding the three groups. InitializeComponents must run in every
      /// constructor so the delegates, dictionary, queue and taskId exist before any execution.
      /// </summary>
      public StimulusProfile()
         : base()
      {
         Version = new Version(1, 0, 0, 0);
         FileFormatVersion = _currentVersion;
         resultDir = _resultsDir;
         stopOnFail = true;
         Uid = ResXKeys.StimulusProfile;
         InsertAndLinkChild(SETUP_INDEX, new SetupStepGroup("Setup"));
         InsertAndLinkChild(MAIN_INDEX, new MainStepGroup("Main"));
         InsertAndLinkChild(CLEANUP_INDEX, new CleanupStepGroup("Clean Up"));
         InitializeComponents();
      }

      /// <summary>
      /// Copies the results directory and stop flag from node; InitializeComponents then creates a
      /// fresh queue, dictionary and taskId, so the copy does not share run state with the source.
      /// </summary>
      public StimulusProfile(StimulusProfile node) : base(node)
      {
         resultDir = node.resultDir;
         stopOnFail = node.stopOnFail;
         InitializeComponents();
      }

      /// <summary>
      /// Chains to the default constructor so the three groups exist, then replaces them with
      /// copies of the groups read from the file. A missing file throws FileNotFoundException
      /// before any parsing.
      /// </summary>
      public StimulusProfile(string file)
         : this()
      {
         FileInfo sequencefile = new FileInfo(file);
         if (!sequencefile.Exists)
         {
            throw new System.IO.FileNotFoundException("File does not exist", file);
         }

         SetFilePath(file);
         String error;
         bool ignore;
         StimulusProfile fileProfile;
         // On failure, the serializer's error text is rethrown as InvalidOperationException.
         if (serializer.DeserializeFrom(this.FilePath, schemaPath, fileFormatVersionTag, mutationVersions, mutationFiles, out ignore, false, out fileProfile, out error))
         {
            // Only a file whose format version equals the current one is copied into this
            // instance; any other version throws the VeriStandException below.
            if (fileProfile.FileFormatVersion == _currentVersion)
            {
               Description = fileProfile.Description;
               ResXKey = fileProfile.ResXKey;
               resultDir = fileProfile.resultDir;
               stopOnFail = fileProfile.stopOnFail;
               Version = fileProfile.Version;
               FileFormatVersion = fileProfile.FileFormatVersion;
               // Each group is built with its copy constructor from the deserialized group, and
               // OnDeserialized runs only after all three are in place.
               Setup = new SetupStepGroup(fileProfile.Setup);
               Main = new MainStepGroup(fileProfile.Main);
               CleanUp = new CleanupStepGroup(fileProfile.CleanUp);
               OnDeserialized();
            }
            else
            {
               throw new VeriStandException(ErrorCode.VeristandLaterVersionLoadError,
                  String.Format("File version is later than current Contoso VeriStand version.\nAn error occurred loading {0}. File version <{1}> is newer than Contoso VeriStand version <{2}>.",
                     "the stimulus profile", fileProfile.FileFormatVersion, _currentVersion));
            }
         }
         else
         {
            throw new System.InvalidOperationException(error);
         }
      }

      [XmlElement]
      public SetupStepGroup Setup
      {
         get { return (SetupStepGroup)GetChild(SETUP_INDEX); }
         set { SetChild(SETUP_INDEX, value); }
      }

      [XmlElement]
      public MainStepGroup Main
      {
         get { return (MainStepGroup)GetChild(MAIN_INDEX); }
         set { SetChild(MAIN_INDEX, value); }
      }

      [XmlElement]
      public CleanupStepGroup CleanUp
      {
         get { return (CleanupStepGroup)GetChild(CLEANUP_INDEX); }
         set { SetChild(CLEANUP_INDEX, value); }
      }

      /// <summary>
      /// Runtime-only; kept out of the XML.
      /// </summary>
      [XmlIgnore]        
      public NationalInstruments.VeriStand.StimulusProfileDefinitionApi.StepExecutionState State
      {
         get { return state; }
      }

      /// <summary>
      /// Raises PropertyChanged only when the value changes. At run time InitializeExecution joins
      /// this with the serial number and passes it to TryGetFullPath together with the profile
      /// file's folder.
      /// </summary>
      [PropertyUIDisplay("StimulusProfile.ResultsDirectory")]
      [DirectoryPath("")]
      public string ResultsDirectory
      {
         get { return resultDir; }
         set
         {
            if (resultDir != value)
            {
               resultDir = value;
               OnPropertyChanged(this, new PropertyChangedEventArgs("ResultsDirectory"));
            }
         }
      }

      /// <summary>
      /// When true, a failed step makes the worker skip straight to CleanUp. An aborted step does
      /// this whether or not the flag is set.
      /// </summary>
      [DefaultValue(true)]
      [PropertyUIDisplay("StimulusProfile.StopExecutionOnFail")]
      public bool StopExecutionOnFail
      {
         get { return stopOnFail; }
         set
         {
            if (stopOnFail != value)
            {
               stopOnFail = value;
               OnPropertyChanged(this, new PropertyChangedEventArgs("StopExecutionOnFail"));
            }
         }
      }

      /// <summary>
      /// Both events are raised through AsyncOperation posts, so handlers run on the
      /// synchronization context captured when the run was started.
      /// </summary>
      public event EventHandler<ExecuteProgressChangedEventArgs> ProgressChanged;
      public event EventHandler<ExecuteCompletedEventArgs> ExecuteCompleted;

      /// <summary>
      /// Static, so a new value applies to every later load by any instance.
      /// </summary>
      internal static string SchemaFilePath
      {
         get { return schemaPath; }
         set { schemaPath = value; }
      }

      internal static string MutationDirectoryPath
      {
         get { return mutationXSLDirectory; }
         set { mutationXSLDirectory = value; }
      }

      /// <summary>
      /// Runs in two passes. First, the step's result is appended to its direct parent group's
      /// Items, and the group's end time moves to that step's end. Second, every StepGroup ancestor
      /// up to the root has its outcome raised. Passed can become Failed or Aborted, Failed can
      /// only become Aborted, and Aborted stays. For example, a failed step marks Main Failed, and
      /// a later aborted step in Main makes it Aborted. Every ancestor group must already have an
      /// entry in resultTable, which ExecuteNextStep adds when it starts the group.
      /// </summary>
      private static void UpdateParentResults(Dictionary<ActionStep, Action> resultTable, StepCompleteMessage stepCompleteMessage, BaseNode childStep)
      {
         var parent = childStep.Parent as StepGroup;
         if (parent != null)
         {
            var testGroup = resultTable[parent] as TestGroup;
            // A group's placeholder result is itself appended to its parent when the group
            // "completes" on entry. Because it is the same object, child results added to it later
            // also appear under the parent.
            testGroup.Items = testGroup.Items.Concat(new Action[] { stepCompleteMessage.StepResult }).ToArray();
            // The group lasts until its last step ends.
            testGroup.endDateTime = stepCompleteMessage.StepResult.endDateTime;
         }
         while (childStep.Parent != null)
         {
            parent = childStep.Parent as StepGroup;
            if (parent != null)
            {
               var pResult = resultTable[parent] as TestGroup;
               if (!pResult.Aborted)
               {
                  if (!pResult.Failed)
                  {
                     if (stepCompleteMessage.StepResult.Aborted)
                     {
                        pResult.Outcome.value = OutcomeValue.Aborted;
                     }
                     else if (stepCompleteMessage.StepResult.Failed)
                     {
                        pResult.Outcome.value = OutcomeValue.Failed;
                     }
                  }
                  else if (stepCompleteMessage.StepResult.Aborted)
                  {
                     pResult.Outcome.value = OutcomeValue.Aborted;
                  }
               }
            }
            childStep = childStep.Parent;
         }
      }

      /// <summary>
      /// Wraps the two handlers as SendOrPostCallback so AsyncOperation.Post and
      /// PostOperationCompleted can marshal them to the captured context.
      /// </summary>
      private void InitializeDelegates()
      {
         onProgressReportDelegate = new SendOrPostCallback(ReportProgress);
         onCompletedDelegate = new SendOrPostCallback(ExecutionCompleted);
      }

      private void ExecutionCompleted(object operationState)
      {
         ExecuteCompletedEventArgs e = operationState as ExecuteCompletedEventArgs;
         OnExecuteCompleted(e);
      }

      private void ReportProgress(object state)
      {
         ExecuteProgressChangedEventArgs e = state as ExecuteProgressChangedEventArgs;
         OnProgressChanged(e);
      }

      private void OnExecuteCompleted(ExecuteCompletedEventArgs e)
      {
         if (ExecuteCompleted != null)
         {
            ExecuteCompleted(this, e);
         }
      }

      private void OnProgressChanged(ExecuteProgressChangedEventArgs e)
      {
         if (ProgressChanged != null)
         {
            ProgressChanged(this, e);
         }
      }

      /// <summary>
      /// Removes the run's registration only when the run was not canceled, since a canceled run
      /// has no entry left. The removal lets a later Execute reuse the same taskId.
      /// PostOperationCompleted then raises ExecuteCompleted and ends the AsyncOperation.
      /// </summary>
      private void CompletionMethod(TestExecutionContext context, Exception exception, bool canceled, AsyncOperation asyncOp)
      {
         if (!canceled)
         {
            lock (userStateToLifetime) { userStateToLifetime.Remove(asyncOp.UserSuppliedState); }
         }

         ExecuteCompletedEventArgs e = new ExecuteCompletedEventArgs(context, exception, canceled, asyncOp.UserSuppliedState);

         asyncOp.PostOperationCompleted(onCompletedDelegate, e);
      }

      /// <summary>
      /// A run counts as canceled once no AsyncOperation is stored under its task id.
      /// </summary>
      bool TaskCanceled(object taskId)
      {
         return (userStateToLifetime[taskId] == null);
      }

      /// <summary>
      /// Runs one whole execution and returns its results, or null when InitializeExecution throws.
      /// Steps are started one at a time, and the loop then waits on execQ for the message that
      /// decides what happens next. Pause, Stop and Abort only set flags or signal the current
      /// step; the stack decides which step comes next.
      /// </summary>
      private TestResults ExecuteWorker(string GatewayIP, string UUTSerialNumber, AsyncOperation asyncOp)
      {
         TestExecutionContext context;
         TestResults result;
         try
         {
            InitializeExecution(GatewayIP, UUTSerialNumber, out context, out result);
         }
         catch (Exception exc)
         {
            // Nothing ran and no results file is written (an unsaved profile has no folder for
            // it): the run ends at once with the error.
            ResetState();
            CompletionMethod(new TestExecutionContext(GatewayIP, null, null, UUTSerialNumber), exc, false, asyncOp);
            return null;
         }

         Exception exception = null;
         bool pauseSet = false;
         bool abortSet = false;
         bool stopSet = false;
         // Holds the result object of every started step and group. Groups get a placeholder
         // TestGroup, or a Test if the group is empty, which later completions update in place.
         Dictionary<ActionStep, Action> resultTable = new Dictionary<ActionStep, Action>();
         // Make sure the task has not been canceled already
         if (!TaskCanceled(asyncOp.UserSuppliedState))
         {
            try
            {
               SetState(StepExecutionState.Running);
               // Build execution stack
               Stack<ActionStep> toExecute = new Stack<ActionStep>();
               toExecute.Push(CleanUp);
               toExecute.Push(Main);
               toExecute.Push(Setup);
               // Execute all steps until stack is empty
               bool done = false;
               int progress = 0;
               int doneCount = 0;
               // Total used for the progress percentage. doneCount also counts group completions,
               // and groups are counted only if FindAllRecursive passes them to GetStepCount's
               // delegate.
               int stepCount = GetStepCount();
               // The first step is started before the loop, and its completion arrives as the
               // first StepComplete message.
               ActionStep current = ExecuteNextStep(toExecute, context, resultTable, stopSet);

               do
               {
                  ExecutionSystemMessage message;
                  // Blocking wait for a message
                  execQ.ReadMessage(out message);

                  switch (message.MessageType)
                  {
                     case ExecutionSystemMessageType.StepComplete:
                        StepCompleteMessage stepCompleteMessage = (StepCompleteMessage)message;
                        ActionStep completedStep = stepCompleteMessage.Step;
                        resultTable[completedStep] = stepCompleteMessage.StepResult;

                        // Either condition sends the next ExecuteNextStep call straight to
                        // CleanUp.
                        if (stepCompleteMessage.StepResult.Failed && this.stopOnFail)
                        {
                           stopSet = true;
                        }
                        else if (stepCompleteMessage.StepResult.Aborted)
                        {
                           stopSet = true;
                        }
                        // Removes the handler that ExecuteNextStep attached. Groups never had it
                        // attached, and removing a handler that is not attached does nothing.
                        completedStep.ExecuteStepCompleted -= new ExecuteStepCompletedEventHandler(OnStepComplete);
                        completedStep.FinalizeStep(context);

                        // Update parent steps with child actions
                        UpdateParentResults(resultTable, stepCompleteMessage, completedStep);

                        doneCount++;
                        // Integer percentage from float division, truncated; for example, 3 done
                        // of 8 gives 37.5, stored as 37.
                        progress = (int)(((float)doneCount / (float)stepCount) * 100);
                        // Group completions are counted but only leaf steps raise ProgressChanged.
                        if (!(stepCompleteMessage.Step is StepGroup))
                        {
                           ExecuteProgressChangedEventArgs e = new ExecuteProgressChangedEventArgs(completedStep, stepCompleteMessage.StepResult, progress, asyncOp.UserSuppliedState);
                           asyncOp.Post(onProgressReportDelegate, e);
                        }
                        // The next step starts only while running. A null return means the stack
                        // is empty and the run is over.
                        if (!pauseSet && !abortSet)
                        {
                           current = ExecuteNextStep(toExecute, context, resultTable, stopSet);
                           if (current == null)
                              done = true;
                        }

                        // Clearing current makes a later Run start the next step instead of
                        // calling ContinueStep on one that has already finished.
                        if (pauseSet)
                        {
                           current = null;
                        }

                        // An abort ends the loop as soon as the terminated step reports, so any
                        // remaining steps, CleanUp included, never start.
                        if (abortSet)
                        {
                           done = true;
                        }
                        break;

                     // Ignored once an abort is pending. If a step is running it is asked to
                     // pause; otherwise the pause takes effect between steps, because the next
                     // StepComplete will not start anything.
                     case ExecutionSystemMessageType.Pause:
                        if (!abortSet)
                        {
                           pauseSet = true;
                           SetState(StepExecutionState.Paused);
                           if (current != null)
                           {
                              current.PauseStep();
                           }
                        }
                        break;

                     // With a running step, the loop waits for that step's completion message
                     // before ending. With no running step, such as while paused between steps, it
                     // ends at once.
                     case ExecutionSystemMessageType.Abort:
                        abortSet = true;
                        pauseSet = false;
                        if (current != null)
                        {
                           current.TerminateStep();
                        } // else we are already done
                        else
                        {
                           done = true;
                        }
                        break;

                     // A paused step is continued after StopStep so it can finish and post its
                     // completion; the next ExecuteNextStep call then jumps to CleanUp.
                     case ExecutionSystemMessageType.Stop:
                        stopSet = true;
                        pauseSet = false;
                        if (current != null)
                        {
                           current.StopStep();
                           if (current.State == StepExecutionState.Paused)
                           {
                              current.ContinueStep();
                           }
                        }
                        else if (!abortSet)
                        {
                           // Paused between steps: go on to CleanUp at once.
                           SetState(StepExecutionState.Running);
                           current = ExecuteNextStep(toExecute, context, resultTable, stopSet);
                           if (current == null) done = true;
                        }
                        break;

                     // Resumes either by starting the next step, when paused between steps, or by
                     // continuing the paused one.
                     case ExecutionSystemMessageType.Run:
                        pauseSet = false;
                        SetState(StepExecutionState.Running);
                        if (current == null && !abortSet)
                        {
                           current = ExecuteNextStep(toExecute, context, resultTable, stopSet);
                           if (current == null) done = true;
                        }
                        else if (current != null)
                        {
                           current.ContinueStep();
                        }
                        break;

                     default:
                        // An unknown message is caught below and reported as the run's exception,
                        // and the finally block still builds the results.
                        throw new NotSupportedException();
                  }
               } while (!done);
            } catch (Exception exc)
            {
               exception = exc;
            }
            finally
            {
               // Aggregate child results in our root for display purposes
               List<Action> steps = new List<Action>();
               Action child;
               // Only groups that were started have entries. For example, a stop during Setup pops
               // Main without starting it, so the results list only Setup and CleanUp.
               if (resultTable.TryGetValue(this.Setup, out child))
               {
                  steps.Add(child);
               }
               if (resultTable.TryGetValue(this.Main, out child))
               {
                  steps.Add(child);
               }
               if (resultTable.TryGetValue(this.CleanUp, out child))
               {
                  steps.Add(child);
               }
               result.ResultSet.Items = steps.ToArray();
               resultTable.Clear();

               FinalizeExecution(context, result);

               // Data logging sessions recorded in the context during the run are stopped on the
               // gateway through the ClientAPI workspace.
               string[] logConfigs = context.GetLogConfigurations();
               if (logConfigs.Length > 0)
               {
                  IWorkspace2 workspace = new ClientAPI.Factory().GetIWorkspace2(context.Gateway);

                  foreach (string logConfig in logConfigs)
                  {
                     workspace.StopDataLogging(logConfig);
                  }
               }
            }
         }

         // The results are saved even when the loop never ran. A save error is reported only if no
         // earlier exception was captured.
         try
         {
            TestResults.SaveTestResults(result, context.ResultFilePath);
         }
         catch (Exception exc)
         {
            if (exception == null)
            {
               exception = exc;
            }
         }
         ResetState();
         CompletionMethod(context, exception, TaskCanceled(asyncOp.UserSuppliedState), asyncOp);

         return result;
      }

      

      /// <summary>
      /// Pops and starts the next unit of work and returns it, or returns null when the stack is
      /// empty. With the stop flag set and clean-up not yet reached, it discards everything above
      /// CleanUp. Once InCleanUp is true a stop no longer skips anything, so all clean-up steps
      /// still run.
      /// </summary>
      private ActionStep ExecuteNextStep(Stack<ActionStep> steps, TestExecutionContext context, Dictionary<ActionStep, Action> resultTable, bool stopFlag)
      {
         if (steps.Count > 0)
         {
            ActionStep next;
            // pop down to clean up if stop flag is set
            if (stopFlag && !context.InCleanUp)
            {
               do
               {
                  next = steps.Pop();
               }
               while (next != CleanUp);
            }
            else
            {
               next = steps.Pop();
            }

            // InCleanUp is set when the CleanUp group is popped, and the stop loop above relies on
            // it to leave CleanUp's own steps alone.
            if (next == CleanUp)
            {
               context.InCleanUp = true;
            }
            // Groups are not executed themselves. Their children are pushed in reverse so the
            // first child pops next, and a Passed placeholder plus an immediate completion message
            // let the loop treat the group as finished and move on to its first child.
            StepGroup sg = next as StepGroup;
            if (sg != null)
            {
               // If we are not executing a empty step group, put the steps on the execution stack
               // and create a placeholder result
               if (sg.Steps.Length > 0)
               {
                  foreach (ActionStep step in sg.Steps.Reverse())
                  {
                     steps.Push(step);
                  }

                  TestGroup result = new TestGroup();
                  result.Outcome = new Outcome { value = OutcomeValue.Passed };
                  result.Items = new Action[0];
                  sg.StoreResultData(result, DateTime.Now, DateTime.Now);
                  resultTable[sg] = result;
                  execQ.PostMessage(new StepCompleteMessage(sg, result));
               }
               else
               {
                  Test result = new Test();
                  result.Outcome = new Outcome { value = OutcomeValue.Passed };
                  sg.StoreResultData(result, DateTime.Now, DateTime.Now);
                  resultTable[sg] = result;
                  execQ.PostMessage(new StepCompleteMessage(sg, result));
               }
            }
            else
            {
               // The handler is attached before the step starts so its completion event reaches
               // the queue. If InitializeStep or ExecuteStep throws, a result is built here
               // instead: a Test from the VeriStandException's error, or an Aborted Test with the
               // exception text as qualifier. Either way the loop gets a completion message and
               // does not wait forever.
               next.ExecuteStepCompleted += new ExecuteStepCompletedEventHandler(OnStepComplete);
               DateTime start = DateTime.Now;
               try
               {
                  next.InitializeStep(context);
                  next.ExecuteStep(context);
               }
               catch (VeriStandException ex)
               {
                  var test = new Test(new Error(ex));
                  next.StoreResultData(test, start, DateTime.Now);
                  execQ.PostMessage(new StepCompleteMessage(next, test));
               }
               catch (Exception ex)
               {
                  var test = new Test();
                  test.Outcome = new Outcome() {value = OutcomeValue.Aborted, qualifier = ex.ToString()};
                  next.StoreResultData(test, start, DateTime.Now);
                  execQ.PostMessage(new StepCompleteMessage(next, test));
               }
            }

            return next;
         }
         else
         {
            return null;
         }
      }

      /// <summary>
      /// May run on whatever thread the step raises its event on; it only posts, so all handling
      /// happens on the worker's thread.
      /// </summary>
      private void OnStepComplete(object sender, StepCompletedEventArgs e)
      {
         execQ.PostMessage(new StepCompleteMessage(e.Step, e.Result));
      }

      /// <summary>
      /// Returns at once while the worker runs on a BeginInvoke thread; results arrive through
      /// ProgressChanged and ExecuteCompleted. Because taskId is fixed per instance, starting again
      /// while an earlier run's entry is still registered throws ApplicationException.
      /// </summary>
      public void ExecuteAsync(string gatewayIP, string uutSerialNumber)
      {
         // Create an AsyncOperation for the task
         AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(taskId);

         lock (userStateToLifetime.SyncRoot)
         {
            if (userStateToLifetime.Contains(taskId))
            {
               throw new ApplicationException("Task Id parameter must be unique");
            }
            userStateToLifetime[taskId] = asyncOp;
         }

         WorkerEventHandler workerDelegate = new WorkerEventHandler(ExecuteWorker);
         workerDelegate.BeginInvoke(gatewayIP, uutSerialNumber, asyncOp, null, null);
      }

      /// <summary>
      /// Counts every node that FindAllRecursive passes to the delegate, except call steps whose
      /// parent is a RealTimeSequenceGroupStep.
      /// </summary>
      private int GetStepCount()
      {
         int count = 0;
         FindAllRecursive(delegate(ActionStep step)
         {
            var callstep = step as RealTimeSequenceCallStep;
            if (callstep != null)
            {
               // don't count the sub steps
               if (!(callstep.Parent is RealTimeSequenceGroupStep))
               {
                  count++;
               }
            }
            // FindAllRecursive requires a return type here, we'll just return false so it doesn't filter anything based on this
            else { count++; }
            return false;
         });
         return count;
      }

      /// <summary>
      /// Creates the per-instance run plumbing; the queue and dictionary must exist before Execute,
      /// ExecuteAsync or the control methods are used.
      /// </summary>
      private void InitializeComponents()
      {
         InitializeDelegates();

         userStateToLifetime = new HybridDictionary();
         execQ = new SynchronizedMessageQueue<ExecutionSystemMessage>();
         taskId = Guid.NewGuid();
      }

      /// <summary>
      /// Prepares a run. An empty or null serial number becomes _defaultUut. The results folder is
      /// the results directory joined with the serial number, resolved by TryGetFullPath against
      /// the profile file's folder and created if missing. The results file inside it is named from
      /// the root's file name followed by _resultFile. The returned TestResults holds the run
      /// metadata and an empty ResultSet whose outcome FinalizeExecution sets later.
      /// </summary>
      internal void InitializeExecution(string gatewayIP, string uutSerialNumber, out TestExecutionContext context, out TestResults result)
      {
         result = new TestResults();
         uutSerialNumber = string.IsNullOrEmpty(uutSerialNumber) ? _defaultUut : uutSerialNumber;

         string resultDir = System.IO.Path.Combine(this.resultDir, uutSerialNumber);
         string fullPath;
         NationalInstruments.VeriStand.Internal.DirectoryUtilities.TryGetFullPath(resultDir, Root == null ? string.Empty : Path.GetDirectoryName(Root.FilePath), out fullPath);
         resultDir = fullPath;
         if (!Directory.Exists(resultDir))
         {
            Directory.CreateDirectory(resultDir);
         }

         string resultFile = System.IO.Path.Combine(resultDir, String.Format(CultureInfo.InvariantCulture, "{0} {1}",Root.FileName, _resultFile));
         context = new TestExecutionContext(gatewayIP, resultDir, resultFile, uutSerialNumber);

         // Reset before this run's first step is started, so nothing from this run has posted to
         // the queue yet.
         execQ.Reset();

         SetState(StepExecutionState.Initializing);

         result.uuid = Guid.NewGuid().ToString();

         result.Personnel = new TestResultsPersonnel();
         result.Personnel.SystemOperator = new Person();
         // The operator is recorded as the current Windows account name.
         result.Personnel.SystemOperator.ID = WindowsIdentity.GetCurrent().Name;

         result.UUT = new ItemInstance();
         result.UUT.SerialNumber = context.UUTSerialNumber;

         result.References = new TestResultsReference[] { new TestResultsReference(FilePath) };

         result.TestDescription = new ItemDescriptionReference();
         ItemDescription description = new ItemDescription();
         description.Description = string.IsNullOrEmpty(Description) ? null : Description;
         description.Identification = new ItemDescriptionIdentification();
         description.version = Version.ToString();
         result.TestDescription.Item = description;
         description.Identification.ModelName = "_";

         result.ResultSet = new TestGroup();
         // The ResultSet name is the full results file path, and its ID is the _resultFile name
         // without extension.
         result.ResultSet.name = context.ResultFilePath;
         result.ResultSet.ID = System.IO.Path.GetFileNameWithoutExtension(_resultFile);
         result.ResultSet.startDateTime = DateTime.Now;
         result.ResultSet.Outcome = new Outcome();
      }

      /// <summary>
      /// Each control method only posts a message, so it can be called from any thread and takes
      /// effect when the worker reads it. If no run is active, the message waits until the queue is
      /// reset at the next start.
      /// </summary>
      public void Pause()
      {
         execQ.PostMessage(new PauseMessage());
      }

      public void Continue()
      {
         execQ.PostMessage(new RunMessage());
      }

      public void Abort()
      {
         execQ.PostMessage(new AbortMessage());
      }

      public void Stop()
      {
         execQ.PostMessage(new StopMessage());
      }

      /// <summary>
      /// Same registration as ExecuteAsync, but the worker runs on the calling thread, which blocks
      /// until the run ends. It returns the TestResults, or null if initialization threw;
      /// ExecuteCompleted is still posted.
      /// </summary>
      internal TestResults Execute(string gatewayIP, string uutSerialNumber)
      {
         // Create an AsyncOperation for the task
         AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(taskId);
         lock (userStateToLifetime.SyncRoot)
         {
            if (userStateToLifetime.Contains(taskId))
            {
               throw new ApplicationException("Task Id parameter must be unique");
            }
            userStateToLifetime[taskId] = asyncOp;
         }

         WorkerEventHandler workerDelegate = new WorkerEventHandler(ExecuteWorker);
         return workerDelegate(gatewayIP, uutSerialNumber, asyncOp);
      }

      /// <summary>
      /// Sets the overall outcome from the top-level group results, with Aborted taking precedence
      /// over Failed and Failed over Passed. For example, Setup Passed, Main Failed and CleanUp
      /// Passed gives Failed. The state then passes through Finalizing and Complete to Idle,
      /// raising PropertyChanged each time.
      /// </summary>
      private void FinalizeExecution(TestExecutionContext context, TestResults result)
      {
         SetState(StepExecutionState.Finalizing);

         bool aborted = false;
         bool failed = false;
         foreach (Test test in result.ResultSet.Items)
         {
            aborted |= test.Outcome.value == OutcomeValue.Aborted;
            failed |= test.Outcome.value == OutcomeValue.Failed;
         }

         if (aborted)
         {
            result.ResultSet.Outcome.value = OutcomeValue.Aborted;
         }
         else if (failed)
         {
            result.ResultSet.Outcome.value = OutcomeValue.Failed;
         }
         else
         {
            result.ResultSet.Outcome.value = OutcomeValue.Passed;
         }

         result.ResultSet.endDateTimeSpecified = true;
         result.ResultSet.endDateTime = DateTime.Now;

         SetState(StepExecutionState.Complete);
         SetState(StepExecutionState.Idle);
      }

      /// <summary>
      /// Returns the profile to Idle and resets each of the three groups, after both failed and
      /// completed runs.
      /// </summary>
      private void ResetState()
      {
         SetState(StepExecutionState.Idle);
         Setup.ResetState();
         Main.ResetState();
         CleanUp.ResetState();
      }

      /// <summary>
      /// Raises PropertyChanged only on an actual change, so repeated calls with the same state are
      /// silent.
      /// </summary>
      private void SetState(StepExecutionState newState)
      {
         if (state != newState)
         {
            state = newState;
            OnPropertyChanged(this, new PropertyChangedEventArgs("State"));
         }
      }

      /// <summary>
      /// Errors are listed in Setup, Main, CleanUp order.
      /// </summary>
      public CompilationEvent[] CheckForErrors()
      {
         List<CompilationEvent> compilationReport = new List<CompilationEvent>();
         compilationReport.AddRange(this.Setup.CheckForErrors());
         compilationReport.AddRange(this.Main.CheckForErrors());
         compilationReport.AddRange(this.CleanUp.CheckForErrors());

         return compilationReport.ToArray();
      }

      /// <summary>
      /// Updates FilePath when saving to a new path. OnSerialized sits in the finally block, so the
      /// after-save hook runs even when serialization throws.
      /// </summary>
      public void SaveStimulusProfile(string file)
      {
         FileInfo seqFile = new FileInfo(file);
         //modify the path if the path has changed
         if (this.FilePath != file)
         {
            SetFilePath(file);
         }

         OnSerializing();
         try
         {
            // A failed save throws from this method.
            serializer.SerializeTo(file, this);
         }
         finally
         {
            OnSerialized();
         }
      }

      override internal bool CheckRemoveProtection(int Index)
      {
         return true;
      }

      /// <summary>
      /// Returns false for every index and type, so no child can be added beside the three fixed
      /// groups.
      /// </summary>
      override internal bool IsChildTypeInsertableAt(int index, Type type)
      {
         return false;
      }

   }

   /// <summary>
   /// Copies the results folder and file path out of the context when constructed; both are null
   /// when initialization failed.
   /// </summary>
   public class ExecuteCompletedEventArgs : AsyncCompletedEventArgs
   {
      private string resultDir;
      private string resultFile;

      internal ExecuteCompletedEventArgs(TestExecutionContext context, Exception e, bool canceled, object state)
         : base(e, canceled, state)
      {
         resultDir = context.ResultsDirectory;
         resultFile = context.ResultFilePath;
      }

      public string ResultFile
      {
         get { return resultFile; }
      }

      public string ResultsDirectory
      {
         get { return resultDir; }
      }
   }

   public class ExecuteProgressChangedEventArgs : ProgressChangedEventArgs
   {
      private ActionStep lastStep;
      private Action stepResult;

      internal ExecuteProgressChangedEventArgs(ActionStep LastStep, Action StepResult, int ProgressPercentage, object UserState)
         : base(ProgressPercentage, UserState)
      {
         lastStep = LastStep;
         stepResult = StepResult;
      }

      public ActionStep LastStep
      {
         get { return lastStep; }
      }

      public string LastStepResultQualifier
      {
         get { return stepResult.Qualifier; }
      }

      public StepResult LastStepResult
      {
         // Aborted is checked before Failed, so a result that is both reports Aborted.
         get { return stepResult.Aborted ? StepResult.Aborted : stepResult.Failed ? StepResult.Failed : StepResult.Passed; }
      }
   }

   /// <summary>
   /// Step that asks the gateway for its active projects, closes the first one returned and reports
   /// the outcome as a Test result.
   /// </summary>
   public class CloseProjectStep : ActionStep
   {
      public CloseProjectStep()
         : base()
      {
         Uid = ResXKeys.CloseActiveVeriStandProject;
      }

      public CloseProjectStep(CloseProjectStep node) : base(node)
      {
      }

      /// <summary>
      /// Close the active VeriStand Project.
      /// </summary>
      /// <param name="context">Runtime context</param>
      internal override void ExecuteStep(TestExecutionContext context)
      {
         base.ExecuteStep(context);
         DateTime start = DateTime.Now;
         NationalInstruments.VeriStand.ClientAPI.Factory clientFactory = new NationalInstruments.VeriStand.ClientAPI.Factory();
            Error error;

            // error starts as the result of listing projects; every later branch either keeps it
            // or replaces it, and the final value becomes the step's result.
            string[] items = clientFactory.GetActiveProjects(context.Gateway, out error);
            if (items.Length > 0)
            {
                NationalInstruments.VeriStand.ClientAPI.IProject projectItem = null;
                // There should only be one active project.  Get it and close it.
                projectItem = clientFactory.GetIProject(context.Gateway, items[0], string.Empty, string.Empty, out error);
                if (!error)
                {
                    error = projectItem.Close();
                }
            }
            else
            {
                // error if there is no active project
                if (!error)
                {
                    error = new Error(ErrorCode.NoActiveVeriStandProject, String.Empty, NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties.Resources.NoActiveVeriStandProjectErrorMessage);
                }
            }

            Test result = new Test(error);
            StoreResultData(result, start, DateTime.Now);
            // Reports completion through the step's event, which a running profile forwards to its
            // queue as a StepComplete message.
            OnExecuteStepCompleted(result);
      }

      public override string StepName
      {
         get { return "Close Active VeriStand Project"; }
      }
   }
}
