using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.Data;
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Always evaluates as pass.
    /// </summary>
    public class AlwaysPassEvaluation : Evaluation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlwaysPassEvaluation"/> class.
        /// </summary>
        public AlwaysPassEvaluation()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlwaysPassEvaluation"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public AlwaysPassEvaluation(AlwaysPassEvaluation node) : base(node)
        { }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [XmlIgnore]
        internal override EvaluationType Type
        {
            get { return EvaluationType.AlwaysPass; }
        }

        /// <summary>
        /// Evaluates the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool Evaluate(DataValue value)
        {
            return true;
        }
    }

    /// <summary>
    /// Represents an evaluation that evaluates the a boolean value.
    /// </summary>
    public class BooleanEvaluation : Evaluation
    {
        private bool invert;

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanEvaluation"/> class.
        /// </summary>
        /// <param name="invert">if set to <c>true</c> [invert].</param>
        public BooleanEvaluation(bool invert)
        {
            this.invert = invert;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanEvaluation"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public BooleanEvaluation(BooleanEvaluation node) : base(node)
        {
            this.invert = node.invert;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanEvaluation"/> class.
        /// </summary>
        public BooleanEvaluation() : this(false)
        { }

        /// <summary>
        /// Gets or sets a value indicating whether [invert].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [invert]; otherwise, <c>false</c>.
        /// </value>
        public bool Invert
        {
            get { return invert; }
            set
            {
                if (invert != value)
                {
                    invert = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Invert"));
                }
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [XmlIgnore]
        internal override EvaluationType Type
        {
            get { return EvaluationType.Boolean; }
        }

        /// <summary>
        /// Evaluates the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool Evaluate(DataValue value)
        {
            if (value != null)
            {
                if (value is ScalarDataValue)
                {
                    ScalarDataValue scalar = value as ScalarDataValue;
                    return invert ? !scalar.ToBoolean() : scalar.ToBoolean();
                }
                else
                {
                    // A value that is not scalar is treated as an array; with invert, every
                    // element must be false, and an empty array passes either way.
                    return (value as DataValueArray).GetValues().All(x => { return invert ? !x.ToBoolean() : x.ToBoolean(); });
                }
            }
            else
            {
                // A null value throws rather than counting as a failure.
                throw new ArgumentNullException("value");
            }
        }

        /// <summary>
        /// Returns an ATML Limit which can be used to describe what the value should be
        /// </summary>
        /// <returns></returns>
        internal Limit ToAtmlLimit()
        {
            boolean b = new boolean();
            // The expected value is always true; invert is expressed by the comparator instead of
            // flipping this value.
            b.value = true;

            LimitExpected le = new LimitExpected();
            le.Item = b;
            le.comparator = invert ? EqualityComparisonOperator.NotEqualTo : EqualityComparisonOperator.EqualTo;

            return new Limit() { Item = le };
        }
    }
}
