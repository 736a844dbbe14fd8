/*
 * An exception carrying the recorded compilation events, thrown by Compiler.AbortIfError when any
 * recorded event is an error.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    using System;

    [Serializable]
    public class StimulusProfileCompilationException : VeriStandException
    {
        private const uint CompilationException_ErrorCode = 222u;

        private const string EventsKey = "CompilationEvents";

        public StimulusProfileCompilationException() : base(CompilationException_ErrorCode)
        {
        }

        public StimulusProfileCompilationException(CompilationEvent[] events) : base(CompilationException_ErrorCode)
        {
            this.Events = events;
        }

        public CompilationEvent[] Events
        {
            get
            {
                // Events live in Exception.Data under EventsKey rather than in a field; the
                // parameterless constructor never sets them, so reading them then gives null.
                return (CompilationEvent[])this.Data[EventsKey];
            }
            set
            {
                this.Data[EventsKey] = value;
            }
        }
    }
}
