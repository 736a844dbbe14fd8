using System;
using System.ComponentModel;
using System.Globalization;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using Microsoft.VisualBasic;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>An action step acts as a MessageBox.</summary>
    public class MessageBoxStep : ActionStep
    {
        #region constants
        const string K_MessageID = @"Message";
        #endregion constants

        #region fields
        string message;
        string title;
        string defaultText;
        #endregion fields

        #region Methods

        /// <summary>Initializes a new instance of the MessageBoxStep class.</summary>
        /// <param name="message">Message string.</param>
        /// <param name="title">Message caption.</param>
        /// <param name="defaultText">Message default text.</param>
        public MessageBoxStep(string message,  
            string title, 
            string defaultText) :
            base()
        {
            this.message = message;
            this.title = title;
            this.defaultText = defaultText;
            Uid = ResXKeys.MessageBox;
        }

        /// <summary>Initializes a new instance of the MessageBoxStep class.</summary>
        public MessageBoxStep()
            : this(string.Empty, string.Empty,string.Empty)
        { }

        /// <summary>Performs a deep copy of the specified instance.</summary>
        /// <param name="node">Instance to copy.</param>
        public MessageBoxStep(MessageBoxStep node)
            : base(node)
        {
            message = node.message;
            title = node.title;
            defaultText = node.defaultText;
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);

            // InputBox blocks until the operator responds, so the recorded duration includes the
            // operator's wait time.
            DateTime startTime = DateTime.Now;

            Test test = new Test();

            // Obtain and store the result of the input box prompt.
            var str = new @string();
            str.Value = Interaction.InputBox(message, title, defaultText);

            test.Data = new Value();
            test.Data.Item = str;

            test.Parameters = new Parameter[] { new Parameter(K_MessageID, message) };

            test.Outcome = new Outcome();
            // InputBox returns an empty string when the operator cancels, so cancelling and
            // confirming with empty text are both recorded as Aborted.
            test.Outcome.value = string.IsNullOrEmpty(str.Value) ? OutcomeValue.Aborted : OutcomeValue.Passed;

            // Store the result data.
            StoreResultData(test, startTime, DateTime.Now);

            // Invoke the step completed event to provide a report.
            OnExecuteStepCompleted(test);
        }

        #endregion Methods

        #region properties
        /// <inheritdoc cref="ActionStep.StepName" />
        public override string StepName
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, @"Prompt Operator: {0}",
                title);
            }
        }
        /// <summary>The message to display in the dialog.</summary>
        [PropertyUIDisplay("MessageBoxStep.Message")]
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                // Check for a changed value.
                if (value != null && message != value)
                {
                    // Set the instance.
                    message = value;

                    // Raises the event with the constant "Message", which matches the property
                    // name Message.
                    OnPropertyChanged(this, new PropertyChangedEventArgs(K_MessageID));
                }
            }
        }

        /// <summary>The title of the message box.</summary>
        [PropertyUIDisplay("MessageBoxStep.Title")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Check for a changed value.
                if (value != null && title != value)
                {
                    // Set the instance.
                    title = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(@"Title"));
                }
            }
        }

        /// <summary>The deafult text to display in the message box.</summary>
        [PropertyUIDisplay("MessageBoxStep.DefaultText")]
        public string DefaultText
        {
            get
            {
                return defaultText;
            }
            set
            {
                // Check for a changed value.
                if (value != null && defaultText != value)
                {
                    // Set the instance.
                    defaultText = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(@"DefaultText"));
                }
            }
        }
        #endregion properties
    }
}
