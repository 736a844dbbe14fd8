using System;
using System.ComponentModel;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>The means of evaluating this measurement against a pass/fail criterion.</summary>
    [XmlInclude(typeof(BooleanEvaluation))]
    [XmlInclude(typeof(NumericBoundsEvaluation))]
    [XmlInclude(typeof(AlwaysPassEvaluation))]
    [Serializable]
    public abstract class Evaluation : INotifyPropertyChanged, ICloneable
    {
        #region properties
        /// <summary>Returns the type of the current object.</summary>
        // This value is used for dynamically instantiating the class when
        // simply cloning can't be used.
        [XmlIgnore]
        internal abstract EvaluationType Type { get; }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>Occurs when the value of a property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>Evaluates the specified value.</summary>
        /// <param name="value">Value to evaluate.</param>
        /// <returns>True or false, base on the evaluation criterion.</returns>
        public abstract bool Evaluate(DataValue value);

        /// <summary>Initializes a new default instance of the Evaluation class.</summary>
        protected Evaluation() { }

        /// <summary>Initializes a new instance of the Evaluation class.</summary>
        /// <param name="node">Object to copy.</param>
        protected Evaluation(Evaluation node) { }

        #region Public Methods

        /// <summary>Returns an evaluation instance of the specified type.</summary>
        /// <param name="type">EvaluationType to instantiate.</param>
        /// <returns>A new Evaluation instance, based on the given type.</returns>
        public static Evaluation GetEvaluationOfType(EvaluationType type)
        {
            // Each EvaluationType value must have a case here; a value with no case reaches the
            // default branch and throws NotImplementedException.
            switch (type)
            {
                case EvaluationType.AlwaysPass:
                    return new AlwaysPassEvaluation();
                case EvaluationType.Boolean:
                    return new BooleanEvaluation();
                case EvaluationType.NumericBoundsCheck:
                    return new NumericBoundsEvaluation();
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>Generates a deep copy of this instance.</summary>
        /// <remarks>Type specific clone functions for Evaluation derived objects hide this
        //function, however this function must be accessible for cloning
        //from the base type.</remarks>
        /// <returns>A deep copy of this instance.</returns>
        public object Clone()
        {
            // Relies on every derived type declaring a public constructor that takes its own type
            // as the only argument; a derived class without one makes Activator throw
            // MissingMethodException at run time.
            return Activator.CreateInstance(GetType(), new object[] { this });
        }

        #endregion

        #region Internal Methods

        /// <summary>Sinks the specified value into the PropertyChanged event.</summary>
        /// <param name="sender">Reference to the event originator.</param>
        /// <param name="args">Data associated with the PropertyChanged event.</param>
        internal virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The event is null when no handler is attached, so raising it without this check
            // would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                // Call the events associated with the Evaluation.
                PropertyChanged(sender, args);
            }
        }

        #endregion // Internal Methods
    }
}
