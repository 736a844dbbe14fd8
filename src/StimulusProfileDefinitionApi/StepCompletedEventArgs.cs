using System;
using NationalInstruments.VeriStand.Atml;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
	/// <summary>
	/// Encapsulates the payload of <see cref="Step.ExecuteStepCompleted"/> event.
	/// </summary>
	internal class StepCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Set once in the constructor and only read afterwards.
		/// </summary>
		private ActionStep step; // The step whose execution has completed.
		private Atml.Action result; // Contains the results of the step's execution.

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="Step">The step whose execution has completed.</param>
		/// <param name="Result">Contains the results of the step's execution.</param>
		internal StepCompletedEventArgs(ActionStep Step, Atml.Action Result)
		{
			step = Step;
			result = Result;
		}

		/// <summary>
		/// Gets the result payload for the action step's execution.
		/// </summary>
		internal Atml.Action Result
		{
			get { return result; }
		}

		/// <summary>
		/// Gets the step whose execution has completed.
		/// </summary>
		internal ActionStep Step
		{
			get { return step; }
		}
	}
}
