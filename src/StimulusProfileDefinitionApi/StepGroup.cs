using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Represents a node that contains a group of <see cref="ActionStep"/> nodes.
    /// </summary>
    public class StepGroup : ActionStep
    {
        #region Fields

        private const string K_defaultName = "Group";
        private string groupName;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="StepGroup"/> class.
        /// </summary>
        public StepGroup() : this(K_defaultName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepGroup"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public StepGroup(StepGroup node) : base(node)
        {
            // The Uid comes from the base copy constructor, so a copied subclass keeps the key of
            // the node it was copied from.
            groupName = node.groupName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepGroup"/> class.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        public StepGroup(string groupName) : base()
        {
            this.groupName = groupName;
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.Group;
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        /// <exception cref="System.ArgumentNullException"></exception>
        [XmlAttribute("Name")]
        [PropertyUIDisplay("StepGroup.GroupName")]
        public string GroupName
        {
            get { return this.groupName; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (this.groupName != value)
                {
                    this.groupName = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("GroupName"));
                }
            }
        }

        /// <summary>
        /// Gets the step name.
        /// </summary>
        /// <value>
        /// The step name.
        /// </value>
        public override string StepName
        {
            get { return this.groupName; }
        }

        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        [XmlElement(ElementName = "Step")]
        public ActionStep[] Steps
        {
            get
            {
                var steps = new List<ActionStep>();
                foreach (ActionStep step in this.GetChildren())
                {
                    steps.Add(step);
                }
                return steps.ToArray();
            }
            set
            {
                // Assignment replaces every child; a null array leaves the group empty.
                this.ClearChildren();
                if (value != null)
                {
                    foreach (ActionStep step in value)
                    {
                        this.AppendChild(step);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the state of the node.
        /// </summary>
        internal override void ResetState()
        {
            base.ResetState();

            // Resets every direct child; a nested plain group resets its own children in turn.
            foreach (ActionStep step in this.Steps)
            {
                step.ResetState();
            }
        }

        /// <summary>
        /// Checks for errors within the node hierarchy.
        /// </summary>
        /// <returns>Collection of compilation events</returns>
        public override CompilationEvent[] CheckForErrors()
        {
            var events = new List<CompilationEvent>();
            foreach (ActionStep step in this.Steps)
            {
                events.AddRange(step.CheckForErrors());
            }
            return events.ToArray();
        }

        /// <summary>
        /// Checks to see if the child node at the element specified by the index is protected by the node.
        /// </summary>
        /// <param name="Index">The index of the child</param>
        /// <returns><see langword="true"/> if the child is protected, <see langword="false"/> otherwise.</returns>
        internal override bool CheckRemoveProtection(int Index)
        {
            return false;
        }

        /// <summary>
        /// Query to see if a node is allowed to be inserted at a particular index as a child node.
        /// </summary>
        /// <param name="index">The index in the Children list that refers to the position where this node may be added.</param>
        /// <param name="type">The type of the node attempting to be inserted as a child.</param>
        /// <returns> True if the node can be inserted, false if not.</returns>
        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Concrete ActionStep subclasses only: a plain StepGroup may nest, its subclasses (the
            // Setup, Main and CleanUp groups) may not; index may equal Children.Count to append.
            return type.IsSubclassOf(typeof(ActionStep))
                && !type.IsSubclassOf(typeof(StepGroup))
                && !type.IsAbstract
                && index >= 0
                && index <= base.Children.Count;
        }
    }
}
