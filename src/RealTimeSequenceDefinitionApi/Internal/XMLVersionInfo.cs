/*
 * Holds a four-part version as XML attributes and compares versions part by part in the order
 * major, minor, fix, build. Equals and == count as equal whenever CompareTo returns zero, so all
 * three agree. The implicit conversion from System.Version turns an undefined build or revision
 * (-1) into 0, so new Version(1, 0) becomes 1.0.0.0.
 */
using System;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.Internal
{
    /// <summary>
    /// A four-part version number as it is written in a file. Two versions are equal when their
    /// four parts are.
    /// </summary>
    [Serializable]
    public class XMLVersionInfo : IEquatable<XMLVersionInfo>, IComparable<XMLVersionInfo>
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public XMLVersionInfo() { }

        public XMLVersionInfo(uint major, uint minor, uint fix, uint build)
        {
            Major = major;
            Minor = minor;
            Fix = fix;
            Build = build;
        }

        [XmlAttribute] public uint Major { get; set; }
        [XmlAttribute] public uint Minor { get; set; }
        [XmlAttribute] public uint Fix { get; set; }
        [XmlAttribute] public uint Build { get; set; }

        public static implicit operator XMLVersionInfo(Version version)
        {
            return version == null ? null : new XMLVersionInfo((uint)version.Major, (uint)version.Minor,
                (uint)Math.Max(version.Build, 0), (uint)Math.Max(version.Revision, 0));
        }

        public bool Equals(XMLVersionInfo other)
        {
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public int CompareTo(XMLVersionInfo other)
        {
            // A null version counts as lower than any instance.
            if (ReferenceEquals(other, null)) return 1;
            int c = Major.CompareTo(other.Major);
            if (c == 0) c = Minor.CompareTo(other.Minor);
            if (c == 0) c = Fix.CompareTo(other.Fix);
            return c != 0 ? c : Build.CompareTo(other.Build);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as XMLVersionInfo);
        }

        public override int GetHashCode()
        {
            // Built only from the four parts, so any two versions that compare equal also hash
            // equal.
            return (int)(Major * 1000003 ^ Minor * 10007 ^ Fix * 101 ^ Build);
        }

        public static bool operator ==(XMLVersionInfo a, XMLVersionInfo b)
        {
            // Two nulls are equal, while null and any instance are not; this avoids calling Equals
            // on null.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(XMLVersionInfo a, XMLVersionInfo b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Fix, Build);
        }
    }
}
