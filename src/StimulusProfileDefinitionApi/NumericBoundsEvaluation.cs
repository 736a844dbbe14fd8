using System;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Evaluates whether a measurement is within the limits of given scalar high and low limits.
    /// </summary>
    public class NumericBoundsEvaluation : Evaluation
    {
        #region Fields

        /// <summary>Holds the high limit when executing the measurement operation.</summary>
        ScalarDataValue highLimit;

        /// <summary>Holds the low limit when executing the measurement operation.</summary>
        ScalarDataValue lowLimit;

        /// <summary>Bounds check type.</summary>
        BoundsCheckType checkType;

        #endregion // Fields

        #region Methods

        /// <summary>Initializes a new instance of the NumericBoundsEvaluation class.</summary>
        public NumericBoundsEvaluation(ScalarDataValue highLimit, ScalarDataValue lowLimit,
                                       BoundsCheckType checkType)
        {
            // The constructor goes through the property setters, so the limits are cloned and
            // hooked for change notification.
            HighLimit = highLimit;
            LowLimit = lowLimit;
            this.checkType = checkType;
        }

        /// <summary>Initializes a new instance of the NumericBoundsEvaluation class.</summary>
        /// <param name="node">Instance to copy.</param>
        public NumericBoundsEvaluation(NumericBoundsEvaluation node)
            : base(node)
        {
            HighLimit = node.highLimit;
            LowLimit = node.lowLimit;
            checkType = node.checkType;
        }

        /// <summary>Initializes a new default instance of the NumericBoundsEvaluation class.</summary>
        public NumericBoundsEvaluation()
            : this(new DoubleValue(100.0), new DoubleValue(0.0), BoundsCheckType.Inbounds)
        { }

        /// <summary>
        /// Verifies that the supplied value passes the current Bounds check.
        /// </summary>
        /// <param name="value">Instance of value to evaluate</param>
        /// <returns>Boolean flag specifying whether the specified value passes the bounds check.</returns>
        public override bool Evaluate(DataValue value)
        {
            bool _result = false;

            // Check for scalar type.
            if (value is ScalarDataValue)
            {
                var _scalarValue = ((ScalarDataValue)value);

                // Both comparisons are done once; a value equal to a limit counts as in bounds,
                // e.g. 0 and 100 both pass Inbounds with the default 0..100 range.
                int _highComparison = _scalarValue.CompareTo(highLimit);
                int _lowComparison = _scalarValue.CompareTo(lowLimit);
                switch (checkType)
                {
                    case BoundsCheckType.Inbounds:
                        _result = (_highComparison <= 0) && (_lowComparison >= 0);
                        break;
                    case BoundsCheckType.OutOfBounds:
                        // OutOfBounds is the exact complement of Inbounds, so a value equal to a
                        // limit fails it.
                        _result = (_highComparison > 0) || (_lowComparison < 0);
                        break;
                }
            }
            else if (value is DataValueArray)
            {
                var _array = ((DataValueArray)value);
                switch (checkType)
                {
                    case BoundsCheckType.Inbounds:
                        _result = (_array.IsLessThanOrEqualTo(highLimit)) && (_array.IsGreaterThanOrEqualTo(lowLimit));
                        break;
                    case BoundsCheckType.OutOfBounds:
                        // Starts true and requires every element to lie outside the bounds; the
                        // first element inside stops the loop. An empty array therefore passes
                        // OutOfBounds.
                        _result = true;
                        foreach (var scalar in _array.GetValues())
                        {
                            _result &= scalar.CompareTo(highLimit) > 0 || scalar.CompareTo(lowLimit) < 0;
                            if (!_result)
                            {
                                break;
                            }
                        }
                        break;
                }
            }
            else
            {
                // Only scalar and array values are supported; any other DataValue kind throws.
                throw new NotImplementedException();
            }

            return _result;
        }

        #endregion

        #region Properties

        /// <summary>The type of evaluation for this class.</summary>
        [XmlIgnore]
        internal override EvaluationType Type { get { return EvaluationType.NumericBoundsCheck; } }

        /// <summary>The High limit for the bounds check.</summary>
        public ScalarDataValue HighLimit
        {
            get { return highLimit; }
            set
            {
                // Compares by reference, so assigning an equal but distinct instance still
                // replaces the limit and raises the event.
                if (highLimit != value)
                {
                    // Unhook old property changed events
                    if (highLimit != null) highLimit.PropertyChanged -= OnPropertyChanged;

                    // Clone the value to help with collisions.
                    highLimit = value.Clone() as ScalarDataValue;

                    // Hook new property changed events.
                    if (highLimit != null) highLimit.PropertyChanged += OnPropertyChanged;

                    // Notify bounds check changed.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HighLimit"));
                }
            }
        }

        /// <summary>The Low limit for the bounds check.</summary>
        public ScalarDataValue LowLimit
        {
            get { return lowLimit; }
            set
            {
                if (lowLimit != value)
                {
                    // Unhook old property changed events
                    if (lowLimit != null) lowLimit.PropertyChanged -= OnPropertyChanged;

                    // Clone the value to help with collisions.
                    lowLimit = value.Clone() as ScalarDataValue;

                    // Hook new property changed events.
                    if (lowLimit != null) lowLimit.PropertyChanged += OnPropertyChanged;

                    // Notify bounds check changed.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("LowLimit"));
                }
            }
        }

        /// <summary>The bounds check condition used for evaluations.</summary>
        [XmlAttribute("Condition")]
        public BoundsCheckType CheckType
        {
            get { return checkType; }
            set
            {
                // Check for an overridden bounds check type value.
                if (checkType != value)
                {
                    // Set the new bounds check type
                    checkType = value;

                    // Notify PropertyChanged.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CheckType"));
                }
            }
        }

        #endregion // Properties

        #region ATML Support

        /// <summary>Returns the specified object as an ATML limit element.</summary>
        /// <returns>The specified object as an ATML limit element.</returns>
        internal Atml.Limit ToAtmlLimit()
        {
            // Maps to the ATML limit pair so that Inbounds is high LE and low GE joined by And,
            // and OutOfBounds is high GT and low LT joined by Or, matching Evaluate.
            var _operator = this.CheckType == BoundsCheckType.Inbounds ? Atml.ComparisonOperator.LE : Atml.ComparisonOperator.GT;
            var _atmlHighLimit = new Atml.SingleLimit(new Atml.Value(this.HighLimit).Item, _operator);
            _operator = this.CheckType == BoundsCheckType.Inbounds ? Atml.ComparisonOperator.GE : Atml.ComparisonOperator.LT;
            var _atmlLowLimit = new Atml.SingleLimit(new Atml.Value(this.LowLimit).Item, _operator);
            var _limitPair = new Atml.LimitPair();
            _limitPair.Limit = new Atml.SingleLimit[] { _atmlHighLimit, _atmlLowLimit };
            _limitPair.@operator = this.CheckType == BoundsCheckType.Inbounds ? Atml.LogicalOperator.And : Atml.LogicalOperator.Or;

            return new Atml.Limit() { Item = _limitPair };
        }

        #endregion
    }
}
