using System;

namespace NationalInstruments.VeriStand.Internal
{
    /// <summary>
    /// Type numbers of the engine that runs compiled sequences; they follow DataType.
    /// </summary>
    public enum TypeCodes
    {
        VoidTypeNum = (int)NationalInstruments.VeriStand.Data.DataType.Void,
    }

    /// <summary>
    /// Flags of a data space index entry.
    /// </summary>
    [Flags]
    public enum IndexEntryFlags
    {
        ARRAY = 0x10,
    }

    /// <summary>
    /// Folders that a stored path may be given relative to; GetSymbolicPath writes them as
    /// %Name% at the start of a path.
    /// </summary>
    public enum SpecialDirectories
    {
        ExecutableStartupPath,
        ParentOfParentApi,
        VeriStandProjectPath,
        SavedDataDirectory,
        WorkspaceSystemDefinitionFileDirectory,
    }

    public static class EnumUtils
    {
        /// <summary>
        /// The name of an enum member.
        /// </summary>
        public static string StringValueOf(Enum value)
        {
            return value.ToString();
        }

        /// <summary>
        /// The member of the given enum type named by text; throws ArgumentException for an
        /// unknown name.
        /// </summary>
        public static object EnumValueOf(string value, Type enumType)
        {
            return Enum.Parse(enumType, value);
        }

        /// <summary>
        /// The member named by text, or the fallback when the text is null or names no member.
        /// </summary>
        public static object EnumValueOf(string value, Type enumType, object fallback)
        {
            try
            {
                return value == null ? fallback : Enum.Parse(enumType, value);
            }
            catch (ArgumentException)
            {
                return fallback;
            }
        }
    }
}
