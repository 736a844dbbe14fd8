/*
 * Describes a run's test results as classes whose fields XmlSerializer writes out, with XML
 * attributes and element names following the IEEE 1636.1 results schema and the IEEE 1671 common
 * types. The results form a tree: TestResults holds one TestGroup as its ResultSet, and a group's
 * Items can hold Tests and further TestGroups. A Test's Outcome comes from an Error, and a Value
 * comes from a DataResource, turned into a Datum or a Collection. SaveTestResults serializes the
 * whole tree into one file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Data;

// The test results that a profile run writes, shaped after the IEEE 1636.1 test results schema
// and the IEEE 1671 common types it uses, with only what the steps fill in.
namespace NationalInstruments.VeriStand.Atml
{
    /// <summary>
    /// XmlSerializer writes the member name as text, such as value="Failed"; Action's Aborted and
    /// Failed properties read it back.
    /// </summary>
    public enum OutcomeValue
    {
        Passed,
        Failed,
        Aborted,
    }

    public class Outcome
    {
        [XmlAttribute] public OutcomeValue value;
        [XmlAttribute] public string qualifier;
    }

    /// <summary>
    /// A file a result refers to.
    /// </summary>
    public class Document
    {
        public Document() { }

        public Document(string uri)
        {
            this.uri = uri;
        }

        [XmlAttribute] public string uri;
    }

    /// <summary>
    /// One value as text, with its type.
    /// </summary>
    public class Datum
    {
        [XmlAttribute] public string type;
        [XmlAttribute] public string value;
        [XmlAttribute] public string unit;
    }

    /// <summary>
    /// The values of an array.
    /// </summary>
    public class Collection
    {
        [XmlElement("Item")] public Datum[] Item;
    }

    /// <summary>
    /// The @ lets the class be named string; Value and Parameter write it as a String element with
    /// a value attribute.
    /// </summary>
    public class @string
    {
        [XmlAttribute("value")] public string Value;
    }

    public class boolean
    {
        [XmlAttribute] public bool value;
    }

    public class Value
    {
        public Value() { }

        /// <summary>
        /// A value, an array or a channel (by its path) as a datum or a collection.
        /// </summary>
        public Value(DataResource resource)
        {
            // An array becomes a Collection with one Item per element, each converted by ToDatum;
            // any other resource becomes a single Datum.
            var array = resource as DataValueArray;
            if (array != null)
            {
                Item = new Collection { Item = array.GetValues().Select(v => ToDatum(v)).ToArray() };
            }
            else
            {
                Item = ToDatum(resource);
            }
        }

        /// <summary>
        /// XmlSerializer chooses the element name from Item's runtime type. Assigning a type that
        /// is not in this list makes serialization fail.
        /// </summary>
        [XmlElement("Datum", typeof(Datum))]
        [XmlElement("Collection", typeof(Collection))]
        [XmlElement("String", typeof(@string))]
        [XmlElement("Boolean", typeof(boolean))]
        public object Item;

        private static Datum ToDatum(DataResource resource)
        {
            // Anything that is not a DataValue gets the type "Channel". A channel's value is its
            // path; other resources are written as invariant-culture text. An empty unit is set to
            // null so that the unit attribute is left out.
            var value = resource as DataValue;
            var channel = resource as SystemDefinitionChannelResource;
            return new Datum
            {
                type = value != null ? value.Type.ToString() : "Channel",
                value = channel != null ? channel.Channel : Convert.ToString(resource, CultureInfo.InvariantCulture),
                unit = value == null || string.IsNullOrEmpty(value.Units) ? null : value.Units,
            };
        }
    }

    public class Parameter
    {
        public Parameter() { }

        /// <summary>
        /// The id is used for both ID and name, and the text is wrapped as a String element.
        /// </summary>
        public Parameter(string id, string value)
        {
            ID = id;
            name = id;
            Data = new Value { Item = new @string { Value = value } };
        }

        /// <summary>
        /// Formats the number with the invariant culture, so 1234 is written as "1234" under any
        /// current culture.
        /// </summary>
        public Parameter(string id, int value)
            : this(id, value.ToString(CultureInfo.InvariantCulture))
        {
        }

        [XmlAttribute] public string ID;
        [XmlAttribute] public string name;
        public Document Reference;
        public Value Data;
    }

    public enum ComparisonOperator
    {
        LT,
        LE,
        GT,
        GE,
    }

    public enum EqualityComparisonOperator
    {
        EqualTo,
        NotEqualTo,
    }

    public enum LogicalOperator
    {
        And,
        Or,
    }

    public class SingleLimit
    {
        public SingleLimit() { }

        public SingleLimit(object datum, ComparisonOperator comparator)
        {
            // The argument must be a Datum or null; any other object throws InvalidCastException
            // here.
            Datum = (Datum)datum;
            this.comparator = comparator;
        }

        public Datum Datum;
        [XmlAttribute] public ComparisonOperator comparator;
    }

    public class LimitPair
    {
        [XmlElement("Limit")] public SingleLimit[] Limit;
        /// <summary>
        /// The @ escapes the C# keyword; the XML attribute is named operator.
        /// </summary>
        [XmlAttribute] public LogicalOperator @operator;
    }

    public class LimitExpected
    {
        /// <summary>
        /// An expected limit holds either a Boolean or a Datum, and comparator chooses between
        /// equal and not equal.
        /// </summary>
        [XmlElement("Boolean", typeof(boolean))]
        [XmlElement("Datum", typeof(Datum))]
        public object Item;
        [XmlAttribute] public EqualityComparisonOperator comparator;
    }

    public class Limit
    {
        [XmlElement("Expected", typeof(LimitExpected))]
        [XmlElement("LimitPair", typeof(LimitPair))]
        public object Item;
    }

    public class TestResultTestData
    {
        [XmlElement("Datum", typeof(Datum))]
        [XmlElement("Collection", typeof(Collection))]
        public object Item;
    }

    public class TestResult
    {
        [XmlAttribute] public string ID;
        [XmlAttribute] public string name;
        public TestResultTestData TestData;
        /// <summary>
        /// The limits are written inside one TestLimits element, as a child Limit element for each
        /// entry.
        /// </summary>
        [XmlArrayItem("Limit")] public Limit[] TestLimits;
    }

    /// <summary>
    /// One thing the run did, with when and how it ended.
    /// </summary>
    [XmlInclude(typeof(Test)), XmlInclude(typeof(TestGroup))]
    public class Action
    {
        [XmlAttribute] public string ID;
        [XmlAttribute] public string name;
        public string Description;
        [XmlAttribute] public DateTime startDateTime;
        [XmlAttribute] public DateTime endDateTime;
        /// <summary>
        /// XmlSerializer writes endDateTime only when this flag is true. startDateTime has no flag,
        /// so it is always written, even when it was never set.
        /// </summary>
        [XmlIgnore] public bool endDateTimeSpecified;
        [XmlArrayItem("Parameter")] public Parameter[] Parameters;
        public Outcome Outcome;

        [XmlIgnore]
        public bool Aborted
        {
            // A missing Outcome counts as neither aborted nor failed, and Qualifier is null in
            // that case.
            get { return Outcome != null && Outcome.value == OutcomeValue.Aborted; }
        }

        [XmlIgnore]
        public bool Failed
        {
            get { return Outcome != null && Outcome.value == OutcomeValue.Failed; }
        }

        [XmlIgnore]
        public string Qualifier
        {
            get { return Outcome == null ? null : Outcome.qualifier; }
        }
    }

    public class Test : Action
    {
        public Test() { }

        /// <summary>
        /// A test that passed, or failed with the error's code, message and details.
        /// </summary>
        public Test(Error error)
        {
            // Only IsError makes the test fail. A nonzero code without IsError still passes but
            // gets a qualifier. For example, code 5 with message "m" gives "Error: 5. Details: m",
            // and adding details "d" gives "Error: 5. Details: m (d)".
            Outcome = new Outcome { value = error.IsError ? OutcomeValue.Failed : OutcomeValue.Passed };
            if (error.IsError || error.Code != 0)
            {
                Outcome.qualifier = string.Format(CultureInfo.CurrentCulture, "Error: {0}. Details: {1}", (int)error.Code,
                    string.IsNullOrEmpty(error.Details) ? error.Message : error.Message + " (" + error.Details + ")");
            }
        }

        public Value Data;
        [XmlElement("TestResult")] public TestResult[] TestResult;
    }

    public class TestGroup : Test
    {
        /// <summary>
        /// Each child is written as a Test or TestGroup element according to its runtime type, so
        /// groups nest to any depth.
        /// </summary>
        [XmlElement("Test", typeof(Test))]
        [XmlElement("TestGroup", typeof(TestGroup))]
        public Action[] Items;
    }

    public class Person
    {
        [XmlAttribute] public string ID;
    }

    public class TestResultsPersonnel
    {
        public Person SystemOperator;
    }

    public class ItemInstance
    {
        public string SerialNumber;
    }

    public class TestResultsReference
    {
        public TestResultsReference() { }

        public TestResultsReference(string path)
        {
            Document = new Document(path);
        }

        public Document Document;
    }

    public class ItemDescriptionIdentification
    {
        public string ModelName;
    }

    public class ItemDescription
    {
        public string Description;
        public ItemDescriptionIdentification Identification;
        [XmlAttribute] public string version;
    }

    public class ItemDescriptionReference
    {
        [XmlElement("Definition", typeof(ItemDescription))]
        public object Item;
    }

    [XmlRoot(Namespace = Namespace)]
    public class TestResults
    {
        /// <summary>
        /// The root element and every element in the tree use this XML namespace.
        /// </summary>
        public const string Namespace = "urn:IEEE-1636.1:2011:01:TestResults";

        [XmlAttribute] public string uuid;
        public TestResultsPersonnel Personnel;
        [XmlArrayItem("Reference")] public TestResultsReference[] References;
        public ItemInstance UUT;
        public ItemDescriptionReference TestDescription;
        public TestGroup ResultSet;

        /// <summary>
        /// Writes the results as XML, creating the file's folder.
        /// </summary>
        public static void SaveTestResults(TestResults results, string path)
        {
            // A bare file name has an empty directory, so nothing is created and the file goes
            // into the current directory.
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // StreamWriter replaces any existing file at the path rather than appending to it.
            using (var writer = new StreamWriter(path))
            {
                // The serializer is built from the TestResults type. It reaches Test and TestGroup
                // through the element and include attributes on Action and its fields.
                new XmlSerializer(typeof(TestResults)).Serialize(writer, results);
            }
        }
    }
}
