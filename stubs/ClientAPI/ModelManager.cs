// Stand-in for the model manager part of the test system's client API (a host that cannot
// exist here): the parameters of the models on each target, kept in memory. A .m file sent to
// it defines parameters (lines "name = value;" with a number or a matrix "[1 2; 3 4]"); after
// that their values can be listed and set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.VeriStand.ClientAPI
{
    /// <summary>
    /// A model parameter's value: a scalar (Dim null) or a matrix with its dimensions, stored
    /// column-major.
    /// </summary>
    public class DataArray
    {
        public uint[] Dim { get; set; }

        public double[] Value { get; set; }
    }

    public interface IModelManager2
    {
        /// <summary>
        /// The names of the parameters of the models on a target.
        /// </summary>
        Error GetParametersList(string target, out string[] names);

        Error SetParameterValues(string target, string[] names, DataArray[] values);

        Error UpdateParametersFromFile(string target, string[] files);
    }

    internal class ModelManager : IModelManager2
    {
        internal const int UnknownParameter = -307600 - 12;
        private static readonly Regex Assignment = new Regex(@"^\s*([A-Za-z_][A-Za-z0-9_]*)\s*=\s*(.+?)\s*;?\s*$");
        private readonly Dictionary<string, Dictionary<string, DataArray>> targets = new Dictionary<string, Dictionary<string, DataArray>>();

        internal DataArray GetValue(string target, string name)
        {
            lock (targets)
            {
                return Parameters(target)[name];
            }
        }

        public Error GetParametersList(string target, out string[] names)
        {
            lock (targets)
            {
                names = Parameters(target).Keys.ToArray();
            }
            return Error.NoError;
        }

        public Error SetParameterValues(string target, string[] names, DataArray[] values)
        {
            lock (targets)
            {
                Dictionary<string, DataArray> parameters = Parameters(target);
                string unknown = names.FirstOrDefault(n => !parameters.ContainsKey(n));
                if (unknown != null)
                {
                    return new Error(unchecked((uint)UnknownParameter), unknown, "The model has no such parameter.");
                }
                for (int i = 0; i < names.Length; i++)
                {
                    parameters[names[i]] = values[i];
                }
            }
            return Error.NoError;
        }

        public Error UpdateParametersFromFile(string target, string[] files)
        {
            foreach (string file in files)
            {
                if (!File.Exists(file))
                {
                    return new Error(unchecked((uint)Gateway.FileNotFound), file, "The parameter file does not exist.");
                }
                foreach (Match match in File.ReadAllLines(file).Select(l => Assignment.Match(l)).Where(m => m.Success))
                {
                    string text = match.Groups[2].Value.Trim('[', ']', ' ');
                    string[][] rows = text.Split(';').Select(r => r.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)).Where(r => r.Length > 0).ToArray();
                    double[,] cells = new double[rows.Length, rows[0].Length];
                    for (int r = 0; r < rows.Length; r++)
                    {
                        for (int c = 0; c < rows[0].Length; c++)
                        {
                            cells[r, c] = double.Parse(rows[r][c], CultureInfo.InvariantCulture);
                        }
                    }
                    var value = new DataArray
                    {
                        Dim = rows.Length == 1 && rows[0].Length == 1 ? null : new[] { (uint)rows.Length, (uint)rows[0].Length },
                        Value = Enumerable.Range(0, cells.Length).Select(i => cells[i % rows.Length, i / rows.Length]).ToArray(),
                    };
                    lock (targets)
                    {
                        Parameters(target)[match.Groups[1].Value] = value;
                    }
                }
            }
            return Error.NoError;
        }

        private Dictionary<string, DataArray> Parameters(string target)
        {
            Dictionary<string, DataArray> parameters;
            if (!targets.TryGetValue(target, out parameters))
            {
                targets.Add(target, parameters = new Dictionary<string, DataArray>());
            }
            return parameters;
        }
    }
}
