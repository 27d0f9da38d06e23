/*
 * Carries the outcome of loading one CSV entry: a LoadState, plus the rule sets the load touched
 * or, on failure, the entry's own name. Results can be merged.
 */
namespace Brimedor.CSV.CSVLoaders
{
    using System;
    using System.Collections.Generic;

    public class CSVLoadEventArgs
    {
        public enum LoadState
        {
            Failed,
            LoadedIntoRules,
            LoadedIntoModel,
            LoadedToCSV
        }

        /// <summary>
        /// One instance is shared by every caller of NullArgs. Its Result is Failed, the enum's
        /// first member, and it has no dependencies. Any change made to it is seen by all callers.
        /// </summary>
        private static CSVLoadEventArgs _nullArgs = new CSVLoadEventArgs();

        public static CSVLoadEventArgs NullArgs{get { return _nullArgs; }} 

        public LoadState Result { get; set; }
        public List<string> RuleDependencies { get; private set; }

        public CSVLoadEventArgs(LoadState result, params string[] dependencies)
        {
            RuleDependencies = new List<string>();
            Result = result;
            for (int i = 0; i < dependencies.Length; i++)
            {
                RuleDependencies.Add(dependencies[i]);
            }
        }

        public CSVLoadEventArgs()
        {
            RuleDependencies = new List<string>();
        }

        /// <summary>
        /// Compares only Result; the dependency lists play no part.
        /// </summary>
        public bool HasSameResult(CSVLoadEventArgs other)
        {
            return Result == other.Result;
        }
        
        /// <summary>
        /// Appends each of other's dependencies that is not already present, keeping the existing
        /// order.
        /// </summary>
        public void AddOtherDependenices(CSVLoadEventArgs other)
        {
            foreach (var dependency in other.RuleDependencies)
            {
                if(!RuleDependencies.Contains(dependency))
                    RuleDependencies.Add(dependency);
            }
        }
    }
}
