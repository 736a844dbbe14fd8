using System;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>Represents the variables for a TaskBlOCK or FunctionBlock definition.</summary>
   public class Variables : BaseNode, IEquatable<Variables>
   {
      /// <summary>
      /// Fixed slot layout for the four children, matching the insertion order in the constructor.
      /// </summary>
      internal const int RETURN_TYPE_INDEX = 0;
      internal const int PARAMETERS_INDEX = 1;
      internal const int LOCAL_VARIABLES_INDEX = 2;
      internal const int CHANNEL_REFERENCES_INDEX = 3;

      /// <summary>Initializes a new instance of the Variables class.</summary>
      /// <remarks>An empty Parameters node, LocalVariables node, ChannelReferences node, and ReturnDeclaration
      /// node are all automatically created and linked as children.</remarks>
      public Variables()
      {
         InsertAndLinkChild(RETURN_TYPE_INDEX, new ReturnDeclaration());
         InsertAndLinkChild(PARAMETERS_INDEX, new Parameters());
         InsertAndLinkChild(LOCAL_VARIABLES_INDEX, new LocalVariables());
         InsertAndLinkChild(CHANNEL_REFERENCES_INDEX, new ChannelReferences());
         Uid = ResXKeys.Variables;
      }

      /// <summary>Initializes a new instance of a Variables class.</summary>
      /// <param name="node">A Variables object.</param>
      public Variables(Variables node) :
         base(node)
      {
      }

      /// <summary>Gets or sets the return type of a FunctionBlock definition. The property has no value for a TaskBlock definition.</summary>
      /// <value>A ReturnDeclaration object.</value>
      public ReturnDeclaration ReturnType
      {
         get
         {
            return (ReturnDeclaration)GetChild(RETURN_TYPE_INDEX);
         }
         set
         {
            SetChild(RETURN_TYPE_INDEX, value);
         }
      }

      /// <summary>Gets or sets a Variables node's parameters.</summary>
      /// <value>A Parameters object.</value>
      public Parameters Parameters
      {
         get
         {
            return (Parameters)GetChild(PARAMETERS_INDEX);
         }
         set
         {
            SetChild(PARAMETERS_INDEX, value);
         }
      }

      /// <summary>Gets or sets a Variables node's local variables.</summary>
      /// <value>A LocalVariables object.</value>
      public LocalVariables LocalVariables
      {
         get
         {
            return (LocalVariables)GetChild(LOCAL_VARIABLES_INDEX);
         }
         set
         {
            SetChild(LOCAL_VARIABLES_INDEX, value);
         }
      }

      /// <summary>Gets or sets a Variables node's channel references.</summary>
      /// <value>A ChannelReferences object.</value>
      public ChannelReferences ChannelReferences
      {
         get
         {
            return (ChannelReferences)GetChild(CHANNEL_REFERENCES_INDEX);
         }
         set
         {
            SetChild(CHANNEL_REFERENCES_INDEX, value);
         }
      }

      /// <summary>
      /// The return declaration gets no allocation step. Parameters are allocated before channel
      /// references and locals, an order that differs from Compile.
      /// </summary>
      internal override void AllocateData(Compiler compiler)
      {
         Parameters.AllocateData(compiler);
         ChannelReferences.AllocateData(compiler);
         LocalVariables.AllocateData(compiler);
      }

      internal override void Compile(Compiler compiler)
      {
         // The compiler is moved into this node's child path so that events are attributed to it,
         // and is popped back out after the four children have compiled.
         compiler.PushChild(Index);
         ReturnType.Compile(compiler);
         Parameters.Compile(compiler);
         ChannelReferences.Compile(compiler);
         LocalVariables.Compile(compiler);
         compiler.PopChild();
      }

      /// <summary>
      /// Returns true for every child index and ignores its argument.
      /// </summary>
      internal override bool CheckRemoveProtection(int Index)
      {
         return true;
      }

      /// <summary>
      /// Returns false for every index and type, so the four fixed children cannot be added to.
      /// </summary>
      internal override bool IsChildTypeInsertableAt(int index, Type type)
      {
         return false;
      }

      /// <summary>
      /// Finds a variable with a given identifier in an AbstractDeclaration's children and gets the variable.
      /// </summary>
      /// <param name="identifier">A string containing an identifier of the variable to find.</param>
      /// <param name="variable">The variable with the given identifier, if it exists.</param>
      /// <returns>True if the variable was found; otherwise, false.</returns>
      public bool FindVariable(string identifier, out AbstractDeclaration variable)
      {
         return FindVariable<AbstractDeclaration>(identifier, out variable);
      }

      /// <summary>
      /// Finds a variable with a given identifier in an AbstractDeclaration's children and gets the variable.
      /// </summary>
      /// <param name="identifier">A string containing an identifier of the variable to find.</param>
      /// <param name="variable">The variable with the given identifier, if it exists.</param>
      /// <returns>True if the variable was found; otherwise, false.</returns>
      public bool FindVariable<T>(string identifier, out T variable) where T : AbstractDeclaration
      {
         // Searches every descendant of type T with ordinal, case-sensitive matching, so "X" and
         // "x" are different variables.
         variable = FindRecursive<T>(Node => { return Node.Identifier.Equals(identifier); });
         return variable != null;
      }

      /// <summary>Determines whether two Variables objects have the same value.</summary>
      /// <param name="other">A Variables object.</param>
      /// <returns>true if the value of the other parameter is the same as this instance; otherwise, false. If other is null, the method returns false.</returns>
      public bool Equals(Variables other)
      {
         if (other == null)
         {
            // When other is null, the result falls back to the base class comparison rather than
            // returning false directly.
            return base.Equals(other);
         }
         // All four children must compare equal; the order of the comparisons has no effect on the
         // result.
         if (Parameters.Equals(other.Parameters) && ChannelReferences.Equals(other.ChannelReferences) && LocalVariables.Equals(other.LocalVariables) && ReturnType.Equals(other.ReturnType))
         {
            return true;
         }
         return false;
      }

      /// <summary>Returns the hash code for this instance.</summary>
      /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
      public override int GetHashCode()
      {
         // The hash uses the same four children as Equals, so equal instances produce equal
         // hashes.
         return new { Parameters, ChannelReferences, LocalVariables, ReturnType }.GetHashCode();
      }

      /// <summary>Returns a value that indicates whether this instance is equal to a
      /// given object.</summary>
      /// <param name="obj">The object to compare with this instance.</param>
      /// <returns>true if the other parameter is the same as this instance; otherwise, false. If the other parameter is null, the method returns false.</returns>
      public override bool Equals(object obj)
      {
         Variables otherVariables = obj as Variables;
         if (otherVariables == null)
         {
            return false;
         }
         return Equals(otherVariables);
      }
   }
}
