namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using System;
	using NationalInstruments.VeriStand.Data;
	using NationalInstruments.VeriStand.Internal;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Globalization;
	using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

	/// <summary>
	/// ParameterDeclaration is used to declare a variable taking its value from or assigned to the specified system parameter for Sequence execution.
	/// </summary>
	public class ParameterDeclaration : AbstractDeclaration, IEquatable<ParameterDeclaration>
	{
		private const string DefaultIdentifier = "Parameter";
		private EvaluationMethod evaluationMethod;
		private SystemDefinitionChannelResource defaultAssignment;

		/// <summary>
		/// Constructs a new ParameterDeclaration.
		/// </summary>
		public ParameterDeclaration()
			: this(DefaultIdentifier, new DoubleValue(), EvaluationMethod.ByReference)
		{
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="node"></param>
		public ParameterDeclaration(ParameterDeclaration node)
			: base(node)
		{
			this.EvaluationMethod = node.EvaluationMethod;
			// Clones the assignment so the copy does not share it, and with it the change
			// forwarding, with the source node.
			this.DefaultAssignment = node.DefaultAssignment.Clone() as SystemDefinitionChannelResource;
		}

		/// <summary>
		/// Constructor that converts another declaration into a ParameterDeclaration.
		/// </summary>
		/// <param name="node"></param>
		internal ParameterDeclaration(AbstractDeclaration node)
			: base(node)
		{
			// A converted declaration always becomes by reference. Only a channel reference keeps
			// its channel; any other kind gets an empty channel path.
			this.EvaluationMethod = EvaluationMethod.ByReference;
			if (node is ChannelReferenceDeclaration)
				this.DefaultAssignment = (node as ChannelReferenceDeclaration).Channel;
			else
				this.DefaultAssignment = new SystemDefinitionChannelResource(string.Empty);
		}

		/// <summary>
		/// Constructs a new ParameterDeclaration.
		/// </summary>
		/// <param name="identifier">Name of the variable.</param>
		/// <param name="defaultValue">Default value of the variable.  This initial
		/// value is used for variables that are not taking their value from, or are
		/// assigning values to system parameters.</param>
		/// <param name="evaluationMethod">Signifies whether the evaluation should be by reference, which is customizable by the user, <br/> 
		/// or by value, which is pre-compiled before run time.  Use "by value" if the parameter should be checked for validity at Load Sequence time.</param>
		public ParameterDeclaration(string identifier, DataValue defaultValue, EvaluationMethod evaluationMethod)
			: base(identifier, defaultValue)
		{
			EvaluationMethod = evaluationMethod;
			// Starts with an empty channel path, so a new parameter is never left with a null
			// assignment, which the setter would reject.
			this.DefaultAssignment = new SystemDefinitionChannelResource(string.Empty);
			this.Uid = ResXKeys.ParameterDeclaration;
		}
		
		#region Public Properties

		/// <summary>
		/// The default value of the variable if the variable is not bound to a channel.
		/// </summary>
		[PropertyUIDisplayAttribute("Default Value", DottedProperty="Value")]
		public override DataValue DefaultValue
		{
			get
			{
				return base.DefaultValue;
			}
			set
			{
			    // Imported double arrays are rejected as parameter defaults; every other type is
			    // passed to the base setter.
			    if (value is ImportedDoubleValueArray)
			    {
			        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidDefaultValueType, GetType().ToString(), value.GetType().ToString()));
			    }
			    base.DefaultValue = value;
			}
		}

		/// <summary>
		/// Used to signify evaluation by value or reference.
		/// </summary>
		[PropertyUIDisplayAttribute("Evaluation Method")]
		public EvaluationMethod EvaluationMethod
		{
			get
			{
				return evaluationMethod;
			}
			set
			{
				if(evaluationMethod != value)
				{
					evaluationMethod = value;
					base.OnPropertyChanged(this, new PropertyChangedEventArgs("EvaluationMethod"));
				}
			}
		}

		/// <summary>
		/// System Parameter from which value to take or to which to assign value, chosen during the path selection process when initializing a sequence.
		/// </summary>
		[PropertyUIDisplayAttribute("ParameterDeclaration.DefaultAssignment")]
		public SystemDefinitionChannelResource DefaultAssignment
		{
			get
			{
				return defaultAssignment;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Assigning the same instance again changes nothing, so forwarding goes on.
				if(defaultAssignment != value)
				{
					if(defaultAssignment != null)
					{
						defaultAssignment.PropertyChanged -= PropertyChangedForwardingDefaultAssignment;
					}
					defaultAssignment = value;
					defaultAssignment.PropertyChanged += PropertyChangedForwardingDefaultAssignment;
					base.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultAssignment"));
				}
			}
		}

		#endregion

		#region Public operators

		/// <summary>
		/// Converts the specified <see cref="ParameterDeclaration"/> into a <see cref="LocalDeclaration"/>.
		/// </summary>
		/// <param name="node">The <see cref="ParameterDeclaration"/> to be cast.</param>
		/// <returns>The result of the explicit cast.</returns>
		public static explicit operator LocalDeclaration(ParameterDeclaration node)
		{
			return new LocalDeclaration(node);
		}

		/// <summary>
		/// Converts the specified <see cref="ParameterDeclaration"/> into a <see cref="ChannelReferenceDeclaration"/>.
		/// </summary>
		/// <param name="node">The <see cref="ParameterDeclaration"/> to be cast.</param>
		/// <returns>The result of the explicit cast.</returns>
		public static explicit operator ChannelReferenceDeclaration(ParameterDeclaration node)
		{
			return new ChannelReferenceDeclaration(node);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Determines whether the specified <see cref="ParameterDeclaration"/> is equal to the current <see cref="ParameterDeclaration"/>.
		/// </summary>
		/// <param name="other">The <see cref="ParameterDeclaration"/> to compare with the current <see cref="ParameterDeclaration"/>.</param>
		/// <returns>
		/// true if the specified <see cref="ParameterDeclaration"/> is equal to the current <see cref="ParameterDeclaration"/>; otherwise, false.
		/// </returns>
		public bool Equals(ParameterDeclaration other)
		{
			if (other == null)
			{
				return false;
			}
			// The base comparison runs first and then the channel and evaluation method.
			// DefaultAssignment is never null, because the setter rejects null.
			return base.Equals(other)
				&& DefaultAssignment.Equals(other.DefaultAssignment)
				&& this.EvaluationMethod.Equals(other.EvaluationMethod);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="ParameterDeclaration"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Combines the base hash with the same extra members that Equals compares.
			return base.GetHashCode() ^ new { a = this.DefaultAssignment, b = this.EvaluationMethod }.GetHashCode();
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			ParameterDeclaration p = obj as ParameterDeclaration;
			if (p == null)
				return false;
			return Equals(p);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Re-raises any change inside the channel resource as a change of DefaultAssignment, so
		/// observers of this node see edits to the channel path.
		/// </summary>
		internal void PropertyChangedForwardingDefaultAssignment(object sender, PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultAssignment"));
		}

		internal override void AllocateData(Compiler compiler)
		{
			// An array variable is declared with its element type; its size comes from
			// DefaultValue.Size.
			DataType dtype = DefaultValue.Type == DataType.ValueArray ? ((DataValueArray)DefaultValue).ChildType : DefaultValue.Type;
			long flags = 0L;
			// By-reference parameters and all arrays get the reference flag and mark the compilation
			// as containing faulting variables. The serializer then writes the fixed fill for them
			// instead of their defaults.
			if (evaluationMethod == EvaluationMethod.ByReference || DefaultValue.Type == DataType.ValueArray)
			{
				flags |= Compiler.FlagReference;
				compiler.SetContainsFaulting(true);
			}

			if (DefaultValue.Type == DataType.ValueArray)
				flags |= Compiler.FlagArray | Compiler.FlagInlineArray;
			try
			{
				// A duplicate identifier becomes a redeclaration event, so compilation continues.
				compiler.CreateVariable(dtype, this.Identifier, DefaultValue.Size, flags, DefaultValue);
			}
			catch(ArgumentException )
			{
				compiler.ReportEvent(CompilationEvent.VariableRedeclaration(this,Identifier));
			}
		}

		internal override void Compile(Compiler compiler)
		{
			// Emits no instructions; the push and pop only keep the compiler's child path
			// balanced.
			compiler.PushChild(Index);
			compiler.PopChild();
		}

		#endregion
	}
}
