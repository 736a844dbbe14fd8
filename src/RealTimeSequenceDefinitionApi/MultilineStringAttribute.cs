using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Attribute to support multiline string entry in the properties
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MultilineStringAttribute : Attribute
    { }
}
