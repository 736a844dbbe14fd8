/*
 * Models a test step that runs one real-time sequence file and reports an ATML Test result. Its
 * children are parameter assignments. RefreshSequenceCall aligns those children and the output
 * evaluation with the parameters and return type read from the file, and CheckForErrors reports
 * any mismatches. At run time InitializeStep opens a stimulus profile session for a single call
 * and ExecuteStep deploys it. The pause, stop, terminate and continue methods forward to that
 * session, and Finalize unsubscribes, undeploys and deletes any zip made for a remote gateway. The
 * step completes from either the sequence's completion event or a system undeploy, both guarded by
 * sessionLock.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities;
using System.Xml.Serialization;
using System.IO;
using Action = NationalInstruments.VeriStand.Atml.Action;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
  public class RealTimeSequenceCallStep : ActionStep
  {
    #region Constants

    /// <summary>
    /// The accepted GroupNumber range is -1 through 27 inclusive; -1 is also the constructors'
    /// starting value and the serializer's default.
    /// </summary>
    private const int MinimumGroupNumber = -1;
    private const int MaximumGroupNumber = 27;
    #endregion
    #region Fields

    string sequencePath;
    Evaluation outputEvaluation;
    string qualifiedName;
    string target;
    double timeout;
    int groupNumber;

    /// <summary>
    /// Run-time state: session and wksp are set in InitializeStep and cleared by Finalize or by the
    /// undeploy handler; startTime is taken in InitializeStep and used for result timestamps.
    /// </summary>
    IStimulusProfileSession session;
    IWorkspace2 wksp;
    /// <summary>
    /// Guards reads and clears of session, which are shared by the two event handlers and Finalize.
    /// </summary>
    object sessionLock;
    DateTime startTime;

    /// <summary>
    /// Path of the zip built for a remote gateway; it is null otherwise, and reset to null after
    /// Finalize deletes the file.
    /// </summary>
    string zipPath;
    
    #endregion

    #region Methods

    /// <summary>
    /// Sets the defaults (10000.0 timeout, always-pass evaluation, group -1). When the file exists,
    /// it reads the file to create one assignment per parameter. Any exception from reading is
    /// swallowed, so an unreadable file still yields a step.
    /// </summary>
    public RealTimeSequenceCallStep(string sequencePath)
    {
      SequencePath = sequencePath;
      QualifiedName = String.Empty;
      Target = String.Empty;
      Timeout = 10000.0;
      OutputEvaluation = new AlwaysPassEvaluation();
      zipPath = null;

      // Written straight to the field, so no range check or change notice runs.
      groupNumber = -1;

      Uid = NationalInstruments.VeriStand.Internal.ResXKeys.RealTimeSequenceCall;

      if (File.Exists(sequencePath))
      {
        try
        {
          var rts = new RealTimeSequence(sequencePath, false);
          RefreshSequenceCall(rts);
        }
        catch{}
      }
      
      sessionLock = new object();
    }

    public RealTimeSequenceCallStep()
      : this(string.Empty)
    {
    }

    /// <summary>
    /// Copies settings from node, then reads the sequence file at the copied path again to rebuild
    /// the assignments. There is no existence check, so a missing or unreadable file ends in the
    /// swallowed exception and the refresh is skipped.
    /// </summary>
    public RealTimeSequenceCallStep(RealTimeSequenceCallStep node)
      : base(node)
    {
      SequencePath = node.sequencePath;
      QualifiedName = node.qualifiedName;
      OutputEvaluation = node.outputEvaluation.Clone() as Evaluation;
      Target = node.target;
      Timeout = node.timeout;
      OutputEvaluation = node.outputEvaluation;
      zipPath = null;

      groupNumber = node.groupNumber;

      // Regenerate original node's details

      try
      {
        var rts = new RealTimeSequence(sequencePath, false);
        RefreshSequenceCall(rts);
      }
      catch { }
      
      sessionLock = new object();
    }

    /// <summary>
    /// Raises any change in a child assignment again under three property names on the step, so
    /// listeners bound to any of them are told.
    /// </summary>
    private void OnRealTimeSequenceCallParameterAssignmentChanged(object sender, PropertyChangedEventArgs e)
    {
      OnPropertyChanged(this, new PropertyChangedEventArgs("ParameterAssignments"));
      OnPropertyChanged(this, new PropertyChangedEventArgs("Value"));
      OnPropertyChanged(this, new PropertyChangedEventArgs("ParameterAssignment"));
    }

    #endregion

    /// <summary>
    /// Records startTime and attaches the system-state handler. It then opens a session holding
    /// exactly one sequence call, so SequenceNames[0] names that call and its completion event is
    /// the one subscribed.
    /// </summary>
    internal override void InitializeStep(TestExecutionContext context)
    {
      base.InitializeStep(context);
      startTime = DateTime.Now;

      ClientAPI.Factory fac = new Factory();
      this.wksp = fac.GetIWorkspace2(context.Gateway);
      this.wksp.OnSystemStateChange += wksp_OnSystemStateChange;
      SequenceCallInfo sequenceCall = this.CreateSequenceCallInfo(context);
      session = fac.GetIStimulusProfileSession(context.Gateway, StepName, new SequenceCallInfo[] { sequenceCall }, Description);
      session.GetSequence(session.SequenceNames[0]).SequenceComplete += OnSequenceComplete;
    }

    /// <summary>
    /// Converts each child assignment, in child order, to a SequenceParameterAssignmentInfo and
    /// wraps them with the path, target, timeout and group number. For a remote gateway the
    /// sequence is packed into a zip whose path goes into zipPath, which Finalize later deletes.
    /// </summary>
    internal SequenceCallInfo CreateSequenceCallInfo(TestExecutionContext context)
    {
      List<SequenceParameterAssignmentInfo> sequenceArguments = new List<SequenceParameterAssignmentInfo>();
      foreach (RealTimeSequenceCallParameterAssignment parameterAssignment in this.ParameterAssignments)
      {
        sequenceArguments.Add(new SequenceParameterAssignmentInfo(parameterAssignment.ParameterName, parameterAssignment.Value));
      }
      SequenceCallInfo sequenceCall;

      // IStimulusProfileSession doesn't support remote execution, so zip distribution is required
      if (context.IsGatewayRemote)
      {
        ZipDistributionUtilities.CreateSequenceZipDistribution(this.sequencePath, out this.zipPath);
        sequenceCall = new RemoteSequenceCallInfo(this.sequencePath, this.target, sequenceArguments.ToArray(), false, this.timeout, this.zipPath);
      }
      else
      {
        sequenceCall = new SequenceCallInfo(this.sequencePath, this.target, sequenceArguments.ToArray(), false, this.timeout);
      }

      sequenceCall.GroupNumber = this.groupNumber;

      return sequenceCall;
    }

    /// <summary>
    /// The undeployed state ends the step: it is completed once with an error result. Clearing session under the lock keeps a second report from this handler from
    /// happening.
    /// </summary>
    void wksp_OnSystemStateChange(byte state)
    {
      // Every other state value is ignored; only the undeployed state ends the step here.
      if (state == (byte)NativeSystemState.Undeployed)
      {
        lock (this.sessionLock)
        {
          if (this.session != null)
          {
            Test resultAtml = new Test(new Error(ErrorCode.ConfigurationNotDeployedError, String.Empty, Resources.ConfigurationNotDeployedErrorMessage));
            // The error result spans from startTime to the moment the undeploy is seen.
            StoreResultData(resultAtml, this.startTime, DateTime.Now);
            OnExecuteStepCompleted(resultAtml);
            // The step is complete: a later completion of the sequence must not complete it again.
            this.session.GetSequence(this.session.SequenceNames[0]).SequenceComplete -= OnSequenceComplete;
            this.wksp.OnSystemStateChange -= wksp_OnSystemStateChange;
            this.session = null;
          }
        }
      }
    }

    /// <summary>
    /// Builds the result from the event's return value, aborted flag and error, timed from
    /// startTime. It runs under the lock, so it cannot interleave with the undeploy handler's
    /// completion.
    /// </summary>
    void OnSequenceComplete(object sender, SequenceCompleteEventArgs e)
    {
      lock (this.sessionLock)
      {
        // A session cleared by an undeploy has completed the step already.
        if (this.session != null)
        {
          OnExecuteStepCompleted(GetResult(e.ReturnValue, e.Aborted, this.startTime, e.Error));
        }
      }
    }

    /// <summary>
    /// Deploying happens only when InitializeStep created a session; the status text from Deploy is
    /// not examined.
    /// </summary>
    internal override void ExecuteStep(TestExecutionContext context)
    {
      base.ExecuteStep(context);
      if (this.session != null)
      {
        String status;
        session.Deploy(true, out status);
      }
    }

    internal override void Finalize(TestExecutionContext context)
    {
      // Read under the lock, so an undeploy handler still at work has cleared the session by then.
      IStimulusProfileSession openSession;
      lock (this.sessionLock)
      {
        openSession = this.session;
      }
      if (openSession != null)
      {
        // Both handlers are removed before Undeploy, so a completion or state change raised while
        // undeploying no longer reaches this step's handlers.
        openSession.GetSequence(openSession.SequenceNames[0]).SequenceComplete -= OnSequenceComplete;
        this.wksp.OnSystemStateChange -= wksp_OnSystemStateChange;
        if (openSession.Deployed == true)
        {
          openSession.Undeploy();
        }
        this.session = null;
        this.wksp = null;
      }
      else if (this.wksp != null)
      {
        // No session was made, or an undeploy cleared it: the handler goes all the same.
        this.wksp.OnSystemStateChange -= wksp_OnSystemStateChange;
        this.wksp = null;
      }

      // Runs whether or not a session existed, so a zip made for a remote gateway is removed by
      // every Finalize that reaches this point.
      if (this.zipPath != null && File.Exists(this.zipPath))
      {
        File.Delete(this.zipPath);
        this.zipPath = null;
      }
    }

    /// <summary>
    /// Pause, stop, terminate and continue each call the base first and touch the session only
    /// while one is open. After an undeploy has cleared the session they do only the base work.
    /// Continue maps to session.Run.
    /// </summary>
    internal override void PauseStep()
    {
      base.PauseStep();
      if (this.session != null)
      {
        this.session.Pause();
      }
    }

    internal override void StopStep()
    {
      base.StopStep();
      if (this.session != null)
      {
        this.session.Stop();
      }
    }

    internal override void TerminateStep()
    {
      base.TerminateStep();
      if (this.session != null)
      {
        // Terminate aborts the session rather than stopping it.
        session.Abort();
      }
    }

    internal override void ContinueStep()
    {
      base.ContinueStep();
      if (this.session != null)
      {
        this.session.Run();
      }
    }

    #region Properties

    public override string StepName
    {
      get
      {
        // Example: a SequencePath of Tests/Ramp.nivsseq gives "Call RealTimeSequence:
        // Ramp.nivsseq"; this name is also the session name used in InitializeStep.
        return String.Format(System.Globalization.CultureInfo.InvariantCulture, "Call RealTimeSequence: {0}", Path.GetFileName(SequencePath));
      }
    }
    [
      PathString("Real-Time Sequence File", "*.nivsseq;*.csv"),
      PropertyUIDisplay("SequenceCallStep.SequencePath")
    ]
    public string SequencePath
    {
      get
      {
        return sequencePath;
      }
      set
      {
        if (sequencePath != value)
        {
          sequencePath = value;
          OnPropertyChanged(this, new PropertyChangedEventArgs("SequencePath"));
        }
      }
    }

    [PropertyUIDisplay("SequenceCallStep.Target")]
    public string Target
    {
      get
      {
        return target;
      }
      set
      {
        if (target != value)
        {
          target = value;
          OnPropertyChanged(this, new PropertyChangedEventArgs("Target"));
        }
      }
    }
    
    /// <summary>
    /// Not serialized, and setting it raises no change notice.
    /// </summary>
    [XmlIgnore]
    internal string QualifiedName
    {
      get { return qualifiedName; }
      set { qualifiedName = value; }
    }
    /// <summary>
    /// Not serialized itself; it reads the type of OutputEvaluation. Choosing a different type
    /// swaps in a fresh evaluation from GetEvaluationOfType, which raises OutputEvaluation's notice
    /// before this one.
    /// </summary>
    [PropertyUIDisplay("SequenceCallStep.OutputEvaluationType")]
    [XmlIgnore]
    public EvaluationType OutputEvaluationType
    {
      get 
      {
        return outputEvaluation.Type;
      }
      set 
      {
        if (outputEvaluation.Type != value)
        {
          OutputEvaluation = Evaluation.GetEvaluationOfType(value);
          OnPropertyChanged(this, new PropertyChangedEventArgs("OutputEvaluationType"));
        
        }
      }
    }

    /// <summary>
    /// The setter moves the change handler from the old evaluation to the clone of the new one, so
    /// edits inside the stored evaluation surface as OutputEvaluation changes. value must not be
    /// null, since Clone is called on it first.
    /// </summary>
    [PropertyUIDisplay("SequenceCallStep.OutputEvaluation")]
    public Evaluation OutputEvaluation
    {
      get
      {
        return outputEvaluation;
      }
      set
      {
        if (outputEvaluation != value)
        {
          if (outputEvaluation != null)
            outputEvaluation.PropertyChanged -= new PropertyChangedEventHandler(OnOutputEvaluationChanged);
          outputEvaluation = value.Clone() as Evaluation;
          if (value != null)
            outputEvaluation.PropertyChanged += new PropertyChangedEventHandler(OnOutputEvaluationChanged);
          OnPropertyChanged(this, new PropertyChangedEventArgs("OutputEvaluation"));
        }
      }
    }

    private void OnOutputEvaluationChanged(object sender, PropertyChangedEventArgs e)
    {
      OnPropertyChanged(this, new PropertyChangedEventArgs("OutputEvaluation"));
    }

    /// <summary>
    /// With DefaultValue set, XmlSerializer omits the attribute when the value is 10000.0, and a
    /// missing attribute leaves the constructor's 10000.0 in place.
    /// </summary>
    [
      PropertyUIDisplay("SequenceCallStep.Timeout"),
      XmlAttribute("Timeout"),
      DefaultValue(10000.0)
    ]
    public double Timeout
    {
      get { return timeout; }
      set
      {
        if (timeout != value)
        {        
          timeout = value;
          OnPropertyChanged(this, new PropertyChangedEventArgs("Timeout"));
        }
      }
    }

    /// <summary>
    /// The range check comes before the equality check, so 28 or -2 throws even during
    /// deserialization, while -1 and 27 pass. -1 is omitted from the XML as the default.
    /// </summary>
    [
      PropertyUIDisplay("SequenceCallStep.GroupNumber"),
      XmlAttribute("GroupNumber"),
      DefaultValue(-1)
    ]
    public int GroupNumber
    {
      get { return groupNumber; }
      set
      {
        if (value < MinimumGroupNumber || value > MaximumGroupNumber)
        {
          throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, Resources.GroupNumberOutOfRange, MinimumGroupNumber, MaximumGroupNumber));
        }
        if (groupNumber != value)
        {
          groupNumber = value;
          OnPropertyChanged(this, new PropertyChangedEventArgs("GroupNumber"));
        }
      }
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// Checks for compilation errors. If there arent any, method returns an empty array.
    /// </summary>
    public override CompilationEvent[] CheckForErrors()
    {
      // A missing file gives only its own event. A SequenceFileParseException returns at once with
      // only the parse event, while other exceptions from reading propagate.
      List<CompilationEvent> events = new List<CompilationEvent>();
      
      if (!File.Exists(this.SequencePath))
      {
        events.Add(CompilationEvent.TopLevelSequenceFileDoesNotExist(this, this.SequencePath));
      }
      else
      {
        RealTimeSequence seq;

        try
        {
          seq = new RealTimeSequence(this.SequencePath, false);
        }
        catch (SequenceFileParseException e)
        {
          events.Add(CompilationEvent.SequenceFileParseError(this, sequencePath, e.Message));
          return events.ToArray();
        }

        // A count mismatch skips every per-parameter check; for example, 3 parameters against 2
        // assignments gives one WrongNumberOfParameterMappings event.
        if (seq.Variables.Parameters.Variables.Length != this.ParameterAssignments.Length)
        {
          events.Add(CompilationEvent.WrongNumberOfParameterMappings(this, seq.FileName, seq.Variables.Parameters.Variables.Length, this.ParameterAssignments.Length));
        }
        else
        {
          for (int i = 0; i < this.ParameterAssignments.Length; i++)
          {
            // The empty-channel test and the name-or-type test are separate, so one assignment can
            // yield two InvalidChannelMapping events.
            if (this.ParameterAssignments[i].Value is SystemDefinitionChannelResource && string.IsNullOrEmpty(((SystemDefinitionChannelResource)this.ParameterAssignments[i].Value).Channel))
            {
              events.Add(CompilationEvent.InvalidChannelMapping(this, ((SystemDefinitionChannelResource)this.ParameterAssignments[i].Value).Channel, i, seq.FileName));
            }
            // The assignment must name a parameter of the sequence and give a value of its type.
            ParameterDeclaration parameter = seq.Variables.Parameters.Variables.FirstOrDefault(x => x.Identifier == this.ParameterAssignments[i].ParameterName);
            DataValue value = this.ParameterAssignments[i].Value as DataValue;
            // Only DataValue assignments are type-checked; a channel resource passes once its name
            // matches a parameter. The reported text has the form "name = value".
            if (parameter == null || (value != null && value.Type != parameter.DefaultValue.Type))
            {
              events.Add(CompilationEvent.InvalidChannelMapping(this, this.ParameterAssignments[i].ParameterName + " = " + this.ParameterAssignments[i].Value, i, seq.FileName));
            }
          }
        }

        DataValue output = seq.Variables.ReturnType.DefaultValue;
        // Boolean and numeric-bounds evaluations need a non-void return; always-pass and any other
        // type add nothing.
        switch (this.OutputEvaluationType)
        {
          case EvaluationType.AlwaysPass:
            break;
          case EvaluationType.Boolean:
            if (output.Type == DataType.Void)
            {
              events.Add(CompilationEvent.VoidReturnUsedInEvaluation(this, seq.FileName));
            }
            break;
          case EvaluationType.NumericBoundsCheck:
            if (output.Type == DataType.Void)
            {
              events.Add(CompilationEvent.VoidReturnUsedInEvaluation(this, seq.FileName));
            }
            break;
          default:
            break;
        }
      }

      return events.ToArray();
    }

    /// <summary>
    /// Assumes the sequence is valid at this point because the editor wouldnt allow it to be opened if it was invalid. 
    /// It does not assume that the user only changes the sequence with this editor, so it still needs to handle the 
    /// situation of a mismatch between the parameters.
    /// </summary>
    public void RefreshSequenceCall()
    {
      // Does nothing when the file is missing; unlike in the constructors, exceptions from reading
      // the file reach the caller.
      if (File.Exists(sequencePath))
        RefreshSequenceCall(new RealTimeSequence(sequencePath, false));
    }

    public void RefreshSequenceCall(RealTimeSequence sequence)
    {

      // Example: parameters A (Double) and B (Boolean), against assignments A holding a Boolean
      // value and C. A is reset to the Double default, B is added with its default, and C is
      // removed in the second pass.
      foreach (ParameterDeclaration parameter in sequence.Variables.Parameters.Variables)
      {

        var assignment = this.Find<RealTimeSequenceCallParameterAssignment>(x => x.ParameterName == parameter.Identifier);

        if (assignment == null)
        {
          DataResource value;
          // A default that names a channel takes precedence over the parameter's default value.
          if (!string.IsNullOrEmpty(parameter.DefaultAssignment.Channel))
            value = parameter.DefaultAssignment.Clone() as SystemDefinitionChannelResource;
          else
            value = parameter.DefaultValue.Clone() as DataValue;
          RealTimeSequenceCallParameterAssignment newAssignment =
            new RealTimeSequenceCallParameterAssignment(parameter.Identifier, value);
          // No assignment has this name, so this appends. New assignments land after the existing
          // children, so child order can differ from parameter order.
          this.AddReplaceParameterAssignment(newAssignment);
        }
        else
        {
          //Make sure data types of assignment and parameter still match
          if ((assignment.Value is DataValue) && (((DataValue)assignment.Value).Type != parameter.DefaultValue.Type))
          {
            // Only DataValue assignments are reset; a channel-valued assignment is kept whatever
            // the parameter's type.
            assignment.Value = parameter.DefaultValue.Clone() as DataValue;
          }
        }
      }

      //Remove all the children that aren't represented in the sequence anymore.
      List<RealTimeSequenceCallParameterAssignment> assignmentsForRemoval = new List<RealTimeSequenceCallParameterAssignment>();

      //Check for unneeded children
      foreach (RealTimeSequenceCallParameterAssignment paramAssignment in this.ParameterAssignments)
      {
        if (!sequence.Variables.Parameters.Variables.Any(x => x.Identifier == paramAssignment.ParameterName))
        {
          assignmentsForRemoval.Add(paramAssignment);
        }
      }

      // Removal runs after the scan, and each removed child is unsubscribed first so it stops
      // raising notices on the step.
      foreach (RealTimeSequenceCallParameterAssignment removeAssignment in assignmentsForRemoval)
      {
        removeAssignment.PropertyChanged -= new PropertyChangedEventHandler(OnRealTimeSequenceCallParameterAssignmentChanged);
        RemoveChild(removeAssignment);
      }

      //Update evaluation if needed
      switch (sequence.Variables.ReturnType.DataType)
      {
        case DataType.Void:
          if (OutputEvaluation.Type != EvaluationType.AlwaysPass)
            this.OutputEvaluation = new AlwaysPassEvaluation();
          break;
        case DataType.Boolean:
          if (OutputEvaluation.Type != EvaluationType.Boolean)
            this.OutputEvaluation = new BooleanEvaluation();
          break;
        default:
          if (OutputEvaluation.Type != EvaluationType.NumericBoundsCheck)
            this.OutputEvaluation = new NumericBoundsEvaluation();
          break;
      }
    }

    internal Test GetResult(DataValue Output, bool Aborted, DateTime StartTime, Error Error)
    {
      // Builds an ATML Test named after the sequence file without its extension and identified by
      // the step Id.
      Test atml = new Test();
      atml.name = Path.GetFileNameWithoutExtension(this.SequencePath);
      atml.ID = this.Id;
      if (string.IsNullOrEmpty(this.Description) == false)
      {
        atml.Description = this.Description;
      }

      // One ATML parameter per assignment, plus one that references the sequence file; for
      // example, Id "Step1" gives "Step1.SequenceFile".
      List<Parameter> parameters = new List<Parameter>();
      foreach (RealTimeSequenceCallParameterAssignment parameter in this.ParameterAssignments)
      {
        Parameter p = new Parameter();
        p.ID = parameter.ParameterName;
        p.Data = new Atml.Value(parameter.Value);
        parameters.Add(p);
      }

      Parameter sequenceFile = new Parameter();
      sequenceFile.ID = this.Id + ".SequenceFile";
      sequenceFile.name = Path.GetFileNameWithoutExtension(this.sequencePath);
      sequenceFile.Reference = new Atml.Document(this.sequencePath);
      parameters.Add(sequenceFile);

      atml.Parameters = parameters.ToArray();

      atml.TestResult = new TestResult[1];
      atml.TestResult[0] = new TestResult();

      // A fresh GUID makes each result ID distinct across calls.
      atml.TestResult[0].ID = "ID_" + Guid.NewGuid().ToString();
      try
      {
        // The sequence is read again only to name the result after its return variable.
        RealTimeSequenceDefinitionApi.RealTimeSequence seq = new RealTimeSequenceDefinitionApi.RealTimeSequence(this.SequencePath, false);
        atml.TestResult[0].name = seq.Variables.ReturnType.Identifier;
      }
      catch { } // A file that cannot be read (the call's error says why) leaves the result unnamed.
      atml.TestResult[0].TestData = new TestResultTestData();
      atml.TestResult[0].TestData.Item = new Atml.Value(Output).Item;

      // Limits are attached only for Boolean and numeric-bounds evaluations; other types yield
      // none.
      switch (this.outputEvaluation.Type)
      {
        case EvaluationType.Boolean:
          BooleanEvaluation booleanEval = (BooleanEvaluation)this.outputEvaluation;
          atml.TestResult[0].TestLimits = new Limit[1];
          atml.TestResult[0].TestLimits[0] = booleanEval.ToAtmlLimit();
          break;
        case EvaluationType.NumericBoundsCheck:
          NumericBoundsEvaluation numericEval = (NumericBoundsEvaluation)this.outputEvaluation;
          atml.TestResult[0].TestLimits = new Limit[1];
          atml.TestResult[0].TestLimits[0] = numericEval.ToAtmlLimit();
          break;
      }

      atml.Outcome = new Outcome();
      // Neither aborted nor in error gives Passed or Failed from the evaluation. Aborted gives
      // Aborted, with a qualifier only when Error == true holds. An error without an abort gives
      // Failed with "Error: code. Details: message". Error must not be null here.
      if (Aborted == false && Error.IsError == false)
      {
        atml.Outcome.value = outputEvaluation.Evaluate(Output) ? OutcomeValue.Passed : OutcomeValue.Failed;
      }
      else if (Aborted == true)
      {
        atml.Outcome.value = OutcomeValue.Aborted;
        if (Error == true)
        {
          atml.Outcome.qualifier = string.Format(CultureInfo.CurrentCulture, "Error: {0}. Details: {1}", (int)Error.Code, Error.Message);
        }
      }
      else
      {
        atml.Outcome.value = OutcomeValue.Failed;
        atml.Outcome.qualifier = string.Format(CultureInfo.CurrentCulture, "Error: {0}. Details: {1}", (int)Error.Code, Error.Message);
      }

      // The end time is taken now rather than passed in, so it also covers building this result.
      atml.startDateTime = StartTime;
      atml.endDateTime = DateTime.Now;
      atml.endDateTimeSpecified = true;

      return atml;
    }
    #endregion


    internal override void OnSerializing()
    {
      // The path is swapped for its symbolic form, relative to the root file's directory, before
      // the base serializes. OnSerialized restores the full path afterwards, so the in-memory path
      // is full outside serialization.
      sequencePath = DirectoryUtilities.GetSymbolicPath(this.SequencePath, System.IO.Path.GetDirectoryName(Root.FilePath), SpecialDirectories.ParentOfParentApi);
      base.OnSerializing();
    }

    internal override void OnSerialized()
    {
      string resolvedPath;
      DirectoryUtilities.TryGetFullPath(this.SequencePath, System.IO.Path.GetDirectoryName(Root.FilePath), out resolvedPath);
      this.sequencePath = resolvedPath;
      base.OnSerialized();
    }

    internal override void OnDeserialized()
    {
      string resolvedPath;
      // A loaded path is resolved against the directory of the root file, and resolvedPath is
      // stored as TryGetFullPath leaves it.
      DirectoryUtilities.TryGetFullPath(this.SequencePath, System.IO.Path.GetDirectoryName(Root.FilePath), out resolvedPath);
      this.sequencePath = resolvedPath;
      base.OnDeserialized();
    }

    #region Parameter Assignment Children
    internal override bool CheckRemoveProtection(int Index)
    {
      return false;
    }

    internal override bool IsChildTypeInsertableAt(int index, Type type)
    {
      // Only parameter assignments may be inserted, at any index from 0 to Children.Count
      // inclusive, the last meaning append.
      return type == typeof(RealTimeSequenceCallParameterAssignment)
        && !type.IsAbstract
        && index >= 0
        && index <= Children.Count;
    }

    public void AddReplaceParameterAssignment(RealTimeSequenceCallParameterAssignment parameterAssignment)
    {
      // The step subscribes before placing the assignment. An existing child with the same name is
      // replaced rather than duplicated, which keeps names unique among children added this way.
      parameterAssignment.PropertyChanged += OnRealTimeSequenceCallParameterAssignmentChanged;
      RealTimeSequenceCallParameterAssignment existingAssignment = this.Find<RealTimeSequenceCallParameterAssignment>(x => x.ParameterName == parameterAssignment.ParameterName);
     
      if (existingAssignment != null)
        this.ReplaceChild(existingAssignment, parameterAssignment);
      else
        this.AppendChild(parameterAssignment);
    }
    #endregion

    #region XML Serialized Members
    [XmlArray]
    [XmlArrayItem("ParameterAssignment")]
    public RealTimeSequenceCallParameterAssignment[] ParameterAssignments
    {
      get
      {
        // Builds a new array on each read by casting every child, so a child of any other type
        // throws InvalidCastException.
        List<RealTimeSequenceCallParameterAssignment> assignments = new List<RealTimeSequenceCallParameterAssignment>();
        foreach (BaseNode assignment in this.GetChildren())
        {
          assignments.Add((RealTimeSequenceCallParameterAssignment)assignment);
        }
        return assignments.ToArray();
      }
      set
      {
        // The setter unsubscribes and clears all current children, then appends and subscribes
        // each given assignment in order; null leaves the step with none. Unlike
        // AddReplaceParameterAssignment, it does not merge duplicate names.
        if (this.Children != null)
        {
          foreach (RealTimeSequenceCallParameterAssignment assignment in this.Children)
          {
            assignment.PropertyChanged -= new PropertyChangedEventHandler(OnRealTimeSequenceCallParameterAssignmentChanged);
          }
        }
        this.ClearChildren();
        if (value != null)
        {
          foreach (RealTimeSequenceCallParameterAssignment parameterAssignment in value)
          {
            this.AppendChild(parameterAssignment);
            parameterAssignment.PropertyChanged += new PropertyChangedEventHandler(OnRealTimeSequenceCallParameterAssignmentChanged);
          }
        }
      }
    }
    #endregion
  };
}
