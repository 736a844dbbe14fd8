/*
 * Models one low-level instruction of a compiled sequence as an opcode, an optional label and
 * three 32-bit unsigned operands. The shorter constructors chain down to the five-argument one and
 * fill each operand they omit with -1. The static factories fix which operand slots each operation
 * uses. ToString renders the instruction as one listing line, and GenerateBinary turns it into raw
 * bytes. The fields are public and mutable, so Multitask.Compile can emit a Branch with a
 * placeholder target and write the real target into operand1 once the task body has been compiled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a single low-level instruction of a compiled sequence.
    /// </summary>
    internal class Instruction
    {
        public string label;
        public OpCode operation;
        public uint operand1;
        public uint operand2;
        public uint operand3;

        /// <summary>
        /// Operands are taken as int so callers can pass -1 and offsets computed from long counts.
        /// </summary>
        public Instruction(string label, OpCode operation, int op1, int op2, int op3)
        {
            this.label = label;
            this.operation = operation;
            // The int-to-uint cast wraps, so -1 is stored as 0xFFFFFFFF.
            operand1 = (uint)op1;
            operand2 = (uint)op2;
            operand3 = (uint)op3;
        }

        /// <summary>
        /// Fills operand3 with -1, which is stored as 0xFFFFFFFF.
        /// </summary>
        public Instruction(string label, OpCode operation, int op1, int op2)
            : this(label, operation, op1, op2, -1)
        {
        }

        public Instruction(string label, OpCode operation, int op1)
            : this(label, operation, op1, -1)
        {
        }

        public Instruction(string label, OpCode operation)
            : this(label, operation, -1)
        {
        }

        public override string ToString()
        {
            // An unlabeled instruction gets six spaces in place of the label. For example, label
            // "L1" with branch to 5 prints "L1:     branch: x0005 xFFFFFFFF xFFFFFFFF", because
            // the operation is right-aligned in 10 characters and X4 is only a minimum width.
            var prefix = string.IsNullOrEmpty(label) ? "      " : label + ": ";
            return string.Format(CultureInfo.InvariantCulture,
                "{4}{0,10}: x{1:X4} x{2:X4} x{3:X4}",
                operation, operand1, operand2, operand3, prefix);
        }

        /// <summary>
        /// Produces 16 bytes: the opcode as a uint, then operand1, operand2 and operand3, each in
        /// the machine's byte order from BitConverter. The label is not encoded.
        /// </summary>
        internal byte[] GenerateBinary()
        {
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes((uint)operation));
            bytes.AddRange(BitConverter.GetBytes(operand1));
            bytes.AddRange(BitConverter.GetBytes(operand2));
            bytes.AddRange(BitConverter.GetBytes(operand3));
            return bytes.ToArray();
        }

        public static Instruction Noop(string label)
        {
            return new Instruction(label, OpCode.noop);
        }

        public static Instruction Branch(string label, int location)
        {
            return new Instruction(label, OpCode.branch, location);
        }

        public static Instruction BranchIf(string label, int location, int condition)
        {
            return new Instruction(label, OpCode.branchif, location, condition);
        }

        public static Instruction BranchIfNot(string label, int location, int condition)
        {
            return new Instruction(label, OpCode.branchifnot, location, condition);
        }

        public static Instruction Call(string label, int sequence)
        {
            return new Instruction(label, OpCode.call, sequence);
        }

        public static Instruction Return(string label)
        {
            return new Instruction(label, OpCode.ret);
        }

        public static Instruction CleanUp(string label)
        {
            return new Instruction(label, OpCode.cleanup);
        }

        public static Instruction PushDS(string label, int sequence)
        {
            return new Instruction(label, OpCode.pushds, sequence);
        }

        /// <summary>
        /// Multitask passes the task offset relative to the enclosing task as operand1, and
        /// InstructionCount + 2 as the location. That location is the first instruction after this
        /// fork and the branch that follows it.
        /// </summary>
        public static Instruction Fork(string label, int task, int location)
        {
            return new Instruction(label, OpCode.fork, task, location);
        }

        public static Instruction Yield(string label)
        {
            return new Instruction(label, OpCode.@yield);
        }

        public static Instruction EndTask(string label)
        {
            return new Instruction(label, OpCode.endtask);
        }

        public static Instruction StopTask(string label, int task)
        {
            return new Instruction(label, OpCode.stoptask, task);
        }

        /// <summary>
        /// Unlike the other factories, this one fills the unused operands with int.MaxValue
        /// (0x7FFFFFFF) rather than the default 0xFFFFFFFF.
        /// </summary>
        public static Instruction WaitTask(string label, int task)
        {
            return new Instruction(label, OpCode.waittask, task, int.MaxValue, int.MaxValue);
        }

        public static Instruction Assign(string label, int destination, int source)
        {
            return new Instruction(label, OpCode.assign, destination, source);
        }

        public static Instruction ArgumentAssign(string label, int destination, int source)
        {
            return new Instruction(label, OpCode.argassign, destination, source);
        }

        public static Instruction ReturnAssign(string label, int destination)
        {
            return new Instruction(label, OpCode.retassign, destination);
        }

        /// <summary>
        /// LocalDeclaration passes the variable's data offset here, while ReturnDeclaration passes
        /// 1.
        /// </summary>
        public static Instruction DefaultAssign(string label, int destination)
        {
            return new Instruction(label, OpCode.defassign, destination);
        }

        /// <summary>
        /// Stop and Abort take no label, so they list with the blank six-space prefix.
        /// </summary>
        internal static Instruction Stop()
        {
            return new Instruction(string.Empty, OpCode.stopsequence);
        }

        internal static Instruction Abort()
        {
            return new Instruction(string.Empty, OpCode.abortsequence);
        }

        public static Instruction Multiply(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.mul, destination, argument1, argument2);
        }

        /// <summary>
        /// Each two-argument arithmetic overload leaves operand3 at 0xFFFFFFFF, which is how it
        /// differs in encoding from the three-argument form.
        /// </summary>
        public static Instruction Multiply(string label, int destination, int argument1)
        {
            return new Instruction(label, OpCode.mul, destination, argument1);
        }

        public static Instruction Divide(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.div, destination, argument1, argument2);
        }

        public static Instruction Divide(string label, int destination, int argument1)
        {
            return new Instruction(label, OpCode.div, destination, argument1);
        }

        public static Instruction Modulo(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.mod, destination, argument1, argument2);
        }

        public static Instruction Modulo(string label, int destination, int argument1)
        {
            return new Instruction(label, OpCode.mod, destination, argument1);
        }

        public static Instruction Add(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.@add, destination, argument1, argument2);
        }

        public static Instruction Add(string label, int destination, int argument1)
        {
            return new Instruction(label, OpCode.@add, destination, argument1);
        }

        public static Instruction Subtract(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.sub, destination, argument1, argument2);
        }

        public static Instruction Subtract(string label, int destination, int argument1)
        {
            return new Instruction(label, OpCode.sub, destination, argument1);
        }

        public static Instruction Equal(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.eq, destination, argument1, argument2);
        }

        public static Instruction NotEqual(string label, int destination, int argument1, int argument2)
        {
            return new Instruction(label, OpCode.neq, destination, argument1, argument2);
        }
    }
}
