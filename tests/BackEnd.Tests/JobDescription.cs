/*
 * Implements IJobDescription with plain settable values, so each test chooses the execution mode,
 * licence level, upgrade address and product name that a destination sees. Only ExecutionMode
 * raises PropertyChanged, and ActiveRequests is always empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Net.Tortevik.Destination.Core;

namespace BackEnd.Tests
{
    /// <summary>
    /// The job description a loading program hands in; each test sets its own.
    /// </summary>
    class JobDescription : IJobDescription
    {
        private ApplicationExecutionMode _executionMode;

        public event PropertyChangedEventHandler PropertyChanged;

        public ApplicationExecutionMode ExecutionMode
        {
            get { return _executionMode; }
            set
            {
                _executionMode = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ExecutionMode"));
            }
        }

        public int LicenseLevel { get; set; }

        public string UpgradeUrl { get; set; }

        public string ProductName { get; set; }

        public IEnumerable<object> ActiveRequests
        {
            // Returns a new empty array on every read.
            get { return new object[0]; }
        }
    }
}
