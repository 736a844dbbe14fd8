using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// This class represents a single node or grouping within the sequence execution tree.
    /// Such a tree structure is useful in allowing us to adaptively change how the sequence
    /// displayed in our visual user interface.
    /// </summary>
    /// <remarks>
    /// The InstructionMap is designed to complement a BaseNode tree, where both the
    /// BaseNode tree and InstructionMap tree have the same parent/child structure.  Because
    /// of this, we can restrict storage requirements by having the BaseNode structure contain
    /// the actual values (i.e. the String to uniquely identify a node) while the InstructionMap
    /// contains the number of instructions.
    ///
    /// Every child node will have an Index property that indicates where it appears in the
    /// parent node child list.  This is enough information to uniquely identify nodes.
    /// </remarks>
    internal class InstructionMap
    {
        /// <summary>
        /// The first instruction of this node.
        /// </summary>
        private long firstInstruction;

        /// <summary>
        /// How many instructions have been consumed by this node.
        /// </summary>
        private long instructionCount;

        /// <summary>
        /// The node's index within the parent's child list.
        /// </summary>
        private int index;

        /// <summary>
        /// A reference to the parent node.
        /// </summary>
        private InstructionMap parent;

        /// <summary>
        /// A list of child nodes.
        /// </summary>
        private List<InstructionMap> children;

        /// <summary>
        /// Initializes a new instance of the InstructionMap class.
        /// </summary>
        /// <param name="firstInstruction">The instruction this node starts with</param>
        /// <param name="index">What is this node's index in the parent List</param>
        /// <remarks>Do not use directly!</remarks>
        internal InstructionMap(long firstInstruction, int index)
        {
            // A new node starts empty. Its count grows only through AddInstruction.
            this.FirstInstruction = firstInstruction;
            this.InstructionCount = 0;
            this.Index = index;
            this.parent = null;
            this.children = new List<InstructionMap>();
        }

        /// <summary>
        /// Gets or sets the first instruction of this node.
        /// </summary>
        internal long FirstInstruction
        {
            get
            {
                return this.firstInstruction;
            }

            set
            {
                this.firstInstruction = value;
            }
        }

        /// <summary>
        /// Gets or sets the total number of instructions within this node.
        /// </summary>
        internal long InstructionCount
        {
            get
            {
                return this.instructionCount;
            }

            set
            {
                this.instructionCount = value;
            }
        }

        /// <summary>
        /// Gets the parent of this node.
        /// </summary>
        internal InstructionMap Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Gets an array containing all children of this node.
        /// </summary>
        internal InstructionMap[] Children
        {
            get
            {
                // A copy is returned, so callers cannot add or remove children except through
                // PushChild.
                return this.children.ToArray();
            }
        }

        /// <summary>
        /// Gets or sets the this node's index within the parent's child list.
        /// </summary>
        internal int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
            }
        }

        /// <summary>
        /// Convert current instruction map into a string expression for debugging purposes
        /// </summary>
        /// <returns>An XML String</returns>
        public override string ToString()
        {
            return this.ToString(0);
        }

        /// <summary>
        /// Adds a child node at a given index with its firstInstruction and this instance as parent.
        /// </summary>
        /// <param name="index">Child position in this node's children array</param>
        /// <returns>Returns a reference to the new node</returns>
        /// <remarks>Marks this instance as the child's parent.</remarks>
        internal InstructionMap PushChild(int index)
        {
            // A child starts right after the instructions the parent has counted so far. Example:
            // parent starting at 20 with 5 counted gives a child starting at 25. Instructions must
            // therefore be added in order.
            InstructionMap r = new InstructionMap(this.FirstInstruction + this.InstructionCount, index);
            this.children.Add(r);
            r.parent = this;
            return r;
        }

        /// <summary>
        /// Gets a reference to the parent node.
        /// </summary>
        /// <returns>Returns a reference to the parent node</returns>
        internal InstructionMap PopChild()
        {
            // The node is not removed; this only moves the cursor back to the parent after the
            // child is complete.
            return this.Parent;
        }

        /// <summary>
        /// Increases the instruction count of this node and all of its ancestors.
        /// </summary>
        internal void AddInstruction()
        {
            // Every ancestor is incremented too, so a parent's range always covers all of its
            // children's instructions.
            this.instructionCount++;

            for (InstructionMap parent = this.Parent; parent != null; parent = parent.Parent)
            {
                parent.instructionCount++;
            }
        }

        /// <summary>
        /// This method returns a hierarchical sequence of Index values for a given instruction
        /// </summary>
        /// <param name="instruction">What instruction to look for</param>
        /// <returns>A sequence of Index values, or null if the instruction is outside this node</returns>
        internal List<int> FindNodeByInstruction(long instruction)
        {
            // The range is half-open, so an empty node never matches.
            if (instruction < this.FirstInstruction || instruction >= this.FirstInstruction + this.InstructionCount)
            {
                return null;
            }

            foreach (InstructionMap child in this.children)
            {
                List<int> result = child.FindNodeByInstruction(instruction);

                if (result != null)
                {
                    // The child index is put at the front while unwinding, so the list runs root
                    // to leaf.
                    result.Insert(0, child.Index);
                    return result;
                }
            }

            // An empty list means the instruction is inside this node but in no child; null means
            // it is outside this node.
            return new List<int>();
        }

        /// <summary>
        /// Generate a set of tabs to lineup the call stack string versions
        /// </summary>
        /// <param name="depth">How many tabs to add</param>
        /// <returns>The requested number of tabs</returns>
        private static string DepthString(int depth)
        {
            StringBuilder b = new StringBuilder();

            for (int i = 0; i < depth; i++)
            {
                b.Append("\t");
            }

            return b.ToString();
        }

        /// <summary>
        /// Convert current instruction map into a string expression for debugging purposes
        /// </summary>
        /// <param name="depth">How deep inside the sequence call stack we are</param>
        /// <returns>An XML String</returns>
        private string ToString(int depth)
        {
            StringBuilder b = new StringBuilder();
            // The end attribute is inclusive, computed as FirstInstruction + InstructionCount - 1.
            b.AppendFormat(CultureInfo.InvariantCulture, "{4}<{0} idx=\"{1}\" start=\"{2}\" end=\"{3}\">\r\n", "Node", this.Index, this.FirstInstruction, this.FirstInstruction + this.InstructionCount - 1, InstructionMap.DepthString(depth));

            foreach (InstructionMap child in this.Children)
            {
                b.Append(child.ToString(depth + 1));
            }

            b.AppendFormat(CultureInfo.InvariantCulture, "{1}</{0}>\r\n", "Node", InstructionMap.DepthString(depth));

            return b.ToString();
        }
    }
}
