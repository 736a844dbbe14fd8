using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Provides information during test execution to steps about the test
    /// that are executing.
    /// </summary>
    internal class TestExecutionContext
    {
        private string gateway;
        private string resultdir;
        private string resultfile;
        private string uutSerialNo;
        private bool incleanup;
        /// <summary>
        /// Maps each active log configuration name to the resolved file path from its start step.
        /// The keys are unique and case-sensitive.
        /// </summary>
        private Dictionary<string, string> logCfgSet;

        /// <summary>
        /// Initializes a new instance of this class with the gateway address,
        /// results directory, results file, and serial number.
        /// </summary>
        /// <param name="gateway">The gateway to use. Empty string or null for local address.</param>
        /// <param name="resultsDirectory">The directory to place results.</param>
        /// <param name="resultFilePath">The path of the results file to place.</param>
        /// <param name="uutSerialNumber">The UUT serial number for this test.</param>
        internal TestExecutionContext(string gateway, string resultsDirectory, string resultFilePath, string uutSerialNumber)
        {
            this.gateway = gateway;
            this.resultdir = resultsDirectory;
            this.resultfile = resultFilePath;
            this.uutSerialNo = uutSerialNumber;
            this.incleanup = false;
            this.logCfgSet = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the gateway host that will be executing this test.
        /// </summary>
        internal string Gateway
        {
            get { return gateway; }
        }

        /// <summary>
        /// Indicates whether the gateway is remote (i.e. not blank, null, or localhost).
        /// </summary>
        internal bool IsGatewayRemote
        {
            get { return !string.IsNullOrEmpty(Gateway) && Gateway.ToLowerInvariant() != "localhost"; }
        }

        /// <summary>
        /// Gets the current results directory for this test. This is not the same as
        /// the package generation directory for results and is used exclusively for 
        /// test execution.
        /// </summary>
        internal string ResultsDirectory
        {
            get { return resultdir; }
        }

        /// <summary>
        /// Gets the complete path of the results file for this target execution.
        /// </summary>
        internal string ResultFilePath
        {
            get { return resultfile; }
        }

        /// <summary>
        /// Gets the serial number for the UUT in this test.
        /// </summary>
        internal string UUTSerialNumber
        {
            get { return uutSerialNo; }
        }

        /// <summary>
        /// Indicates whether cleanup steps are being executed.
        /// </summary>
        internal bool InCleanUp
        {
            get { return incleanup; }
            set { incleanup = value; }
        }

        internal void AddLogConfiguration(string configurationName, string filePath)
        {
            // Throws when the name is already registered, and does not overwrite it.
            logCfgSet.Add(configurationName, filePath);
        }

        internal bool RemoveLogConfiguration(string configurationName)
        {
            // Returns false for an unknown name and does not throw.
            return logCfgSet.Remove(configurationName);
        }

        internal string[] GetLogConfigurations()
        {
            return logCfgSet.Keys.ToArray();
        }

        internal bool TryGetLogConfigurationFilePath(string configurationName, out string filePath)
        {
            return logCfgSet.TryGetValue(configurationName, out filePath);
        }
    }
}
