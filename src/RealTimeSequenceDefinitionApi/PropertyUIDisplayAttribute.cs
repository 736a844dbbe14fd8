using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// PropertyUIDisplayAttribute labels a BaseNode property to be displayed in the 
    /// RealTimeSequence Editor properties and optionally specifies a property
    /// name to be Data Bound.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class PropertyUIDisplayAttribute : Attribute
    {
        private string identifier;

        /// <summary>
        /// Initializes a new instance of the Display Attribute class.
        /// </summary>
        /// <param name="identifier"></param>
        public PropertyUIDisplayAttribute(string identifier)
        {
            // Stores the key given to the attribute, such as "Identifier" or "Task Name".
            this.identifier = identifier;
        }

        /// <summary>
        /// PropertyUIDisplayAttribute Identifier : The String identifies the parent object being labeled.
        /// </summary>
        public String Identifier
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// Gets or sets the Property to Bind.
        /// </summary>
        /// <value>The Property to Bind.</value>
        public String DottedProperty { get; set; }
    }
}
