// Stand-in for the sequence virtual machine: the engine of the target that runs compiled
// sequences, which is not rebuilt here. It reads the image that Compiler.CompiledInstance
// makes (sequence table, code, defaults, task table and data space instances) and keeps each
// deployed instance's data spaces with their default values, so the project's code can deploy
// an image and read its variables back. It runs no instructions: a time step only counts the
// ticks, so a variable reads as the value it was declared with.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.VeriStand.VirtualMachine
{
    public class VMWrapper
    {
        private readonly Dictionary<long, List<DataSpaceImage>> instances = new Dictionary<long, List<DataSpaceImage>>();
        private long nextInstance = 1;

        private class DataSpaceImage
        {
            internal long[] Offsets;
            internal byte[] Data;
        }

        /// <summary>
        /// Reads the image and returns the new instance's handle.
        /// </summary>
        public long DeployInstance(long[] image)
        {
            int at = 0;
            long sequences = image[at++];
            at += (int)sequences;
            long instructions = image[at++];
            at += (int)instructions * 2;
            for (long i = 0; i < sequences; i++)
            {
                ReadDataSpace(image, ref at);
            }
            long tasks = image[at++];
            at += (int)(tasks * (1 + sequences));
            long count = image[at++];
            var dataSpaces = new List<DataSpaceImage>();
            for (long i = 0; i < count; i++)
            {
                dataSpaces.Add(ReadDataSpace(image, ref at));
            }
            instances.Add(nextInstance, dataSpaces);
            return nextInstance++;
        }

        /// <summary>
        /// Runs the instance to its next time step; counts the tick.
        /// </summary>
        public bool RunUntilNextTimeStep(long instance, ref ulong ticks)
        {
            if (!instances.ContainsKey(instance))
            {
                throw new ArgumentException("No instance " + instance + " is deployed.", "instance");
            }
            ticks++;
            return true;
        }

        /// <summary>
        /// Copies the first bytes of a variable's data (as many as the buffer holds).
        /// </summary>
        public void GetVariableValue(long instance, int dataSpace, int variable, ref byte[] value)
        {
            DataSpaceImage image = instances[instance][dataSpace];
            int offset = (int)image.Offsets[variable];
            Array.Clear(value, 0, value.Length);
            Array.Copy(image.Data, offset, value, 0, Math.Min(value.Length, image.Data.Length - offset));
        }

        public void UndeployInstance(long instance)
        {
            instances.Remove(instance);
        }

        private static DataSpaceImage ReadDataSpace(long[] image, ref int at)
        {
            long entries = image[at++];
            var offsets = new long[entries];
            for (long e = 0; e < entries; e++)
            {
                // type, offset, size, flags, fault index
                offsets[e] = image[at + 1];
                at += 5;
            }
            long size = image[at++];
            var data = new byte[size];
            Buffer.BlockCopy(image, at * 8, data, 0, (int)size);
            at += (int)(size / 8);
            return new DataSpaceImage { Offsets = offsets, Data = data };
        }
    }
}
