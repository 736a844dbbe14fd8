namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using NationalInstruments.VeriStand.Internal;
	using NationalInstruments.VeriStand.Data;
	using System.Xml.Serialization;

	/// <summary>
	/// Defines the Parameter section of the sequence file per the Stimlet Schema
	/// </summary>
	public class Parameters : BaseNode, IEquatable<Parameters>
	{
		/// <summary>
		/// Creates a new Parameters node
		/// </summary>
        public Parameters()
            : base()
        {
			Uid = ResXKeys.Parameters;
        }
		
		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="node"></param>
		public Parameters(Parameters node)
			:base(node)
		{
		}

		/// <summary>
		/// Gets/Sets the array of ParameterDeclarations associated with this sequence
		/// </summary>
		[XmlElement(ElementName = "ParameterDeclaration")]
		public ParameterDeclaration[] Variables
		{
			get
			{
				// Every child is cast to ParameterDeclaration. The insertion check only allows
				// that type, but a child of any other type would throw InvalidCastException here.
				List<ParameterDeclaration> result = new List<ParameterDeclaration>();
				foreach(BaseNode var in GetChildren())
				{
					result.Add((ParameterDeclaration)var);
				}
				return result.ToArray();
			}
			set
			{
				// Replaces all children. A null array just clears the list.
				ClearChildren();
				if (value != null)
				{
					foreach (ParameterDeclaration var in value)
					{
						AppendChild(var);
					}
				}
			}
		}

		/// <summary>
		/// Adds a parameter to this sequence
		/// </summary>
		/// <param name="parameter"></param>
		public void AddParameter(ParameterDeclaration parameter)
		{
			AppendChild(parameter);
		}

		/// <summary>
		/// Clears all the parameters
		/// </summary>
		public void ClearParameters()
		{
			ClearChildren();
		}

		internal override void AllocateData(Compiler compiler)
		{
			// Parameters are allocated in child order, so the variable order in the data space
			// follows the order of declaration.
			foreach(ParameterDeclaration p in Variables)
			{
				p.AllocateData(compiler);
			}
		}

		internal override void Compile(Compiler compiler)
		{
			compiler.PushChild(Index);

			foreach (ParameterDeclaration p in Variables)
			{
				p.Compile(compiler);
			}
			compiler.PopChild();
		}

		/// <summary>
		/// Always false: removal is not blocked here.
		/// </summary>
		internal override bool CheckRemoveProtection(int Index)
		{
			// Doesn't contain any values
			return false;
		}

		internal override bool IsChildTypeInsertableAt(int index, Type type)
		{
			if (type == typeof(ParameterDeclaration))
			{
				// Insertion is allowed anywhere from the front up to the end, where index equals
				// Count.
				if (index >= 0 && index <= Children.Count)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified <see cref="Parameters"/> is equal to the current <see cref="Parameters"/>.
		/// </summary>
		/// <param name="other">The <see cref="Parameters"/> to compare with the current <see cref="Parameters"/>.</param>
		/// <returns>
		/// true if the specified <see cref="Parameters"/> is equal to the current <see cref="Parameters"/>; otherwise, false.
		/// </returns>
		public bool Equals(Parameters other)
		{
			if (other == null)
			{
				return false;
			}
			// Order-sensitive: the same parameters in another order are not equal.
			return this.Variables.SequenceEqual(other.Variables);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="Parameters"/>.
		/// </returns>
		public override int GetHashCode()
		{
			int hash = 0;
			foreach (var variable in this.Variables)
			{
				// The XOR ignores order, so reordered lists, which compare unequal, still hash the
				// same; that is allowed. Two identical parameters cancel each other out.
				hash ^= new { a = variable }.GetHashCode();
			}
			return hash;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			Parameters p = obj as Parameters;
			if (p == null)
				return false;
			return Equals(p);
		}
	}
}
