// Stand-in for System.DirectoryServices (Active Directory): only what DorveLio calls.
// The forest is the folder $STUB_NETWORK/forest: each subfolder a domain named by its DNS name,
// inside it each file a directory object (lines of attribute=value, an attribute may repeat) and
// each subfolder a container.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.ActiveDirectory
{
    public class Forest
    {
        public DomainCollection Domains { get; } = new DomainCollection();

        public static Forest GetCurrentForest()
        {
            Forest forest = new Forest();
            foreach (string folder in Directory.GetDirectories(DirectoryEntry.ForestFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
                forest.Domains.Add(new Domain { Name = Path.GetFileName(folder) });
            }
            return forest;
        }
    }

    public class DomainCollection : List<Domain>
    {
    }

    public class Domain
    {
        public string Name { get; set; }
    }
}

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        internal static string ForestFolder => Path.Combine(Environment.GetEnvironmentVariable("STUB_NETWORK"), "forest");

        internal readonly string Folder;

        /// <summary>Binds to a domain, "LDAP://" followed by its DNS name.</summary>
        public DirectoryEntry(string path)
        {
            Folder = Path.Combine(ForestFolder, path.Substring("LDAP://".Length));
        }

        public void Dispose()
        {
        }
    }

    public class DirectorySearcher : IDisposable
    {
        private readonly DirectoryEntry root;

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            root = searchRoot;
        }

        /// <summary>One equality term, such as (objectClass=computer).</summary>
        public string Filter { get; set; }
        public int SizeLimit { get; set; }
        public int PageSize { get; set; }
        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        /// <summary>Every object in the whole subtree that matches Filter.</summary>
        public SearchResultCollection FindAll()
        {
            string[] term = Filter.Trim('(', ')').Split(new[] { '=' }, 2);
            SearchResultCollection results = new SearchResultCollection();
            foreach (string file in Directory.GetFiles(root.Folder, "*", SearchOption.AllDirectories))
            {
                ILookup<string, string> attributes = File.ReadLines(file)
                    .Where(line => line.Contains("="))
                    .Select(line => line.Split(new[] { '=' }, 2))
                    .ToLookup(pair => pair[0].Trim(), pair => pair[1].Trim(), StringComparer.OrdinalIgnoreCase);
                if (attributes[term[0]].Contains(term[1], StringComparer.OrdinalIgnoreCase))
                {
                    SearchResult result = new SearchResult();
                    foreach (string name in PropertiesToLoad)
                    {
                        result.Properties.Add(name, attributes[name].Cast<object>().ToList());
                    }
                    results.Add(result);
                }
            }
            return results;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>FindAll's results; here they hold nothing to release.</summary>
    public class SearchResultCollection : List<SearchResult>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
    }

    /// <summary>Values by attribute name, ignoring case; an attribute not loaded has no values.</summary>
    public class ResultPropertyCollection : Dictionary<string, List<object>>
    {
        public ResultPropertyCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public new List<object> this[string name] => TryGetValue(name, out List<object> found) ? found : new List<object>();
    }
}
