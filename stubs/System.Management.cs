// Stand-in for System.Management (WMI on the remote machines): only what DorveLio calls.
// Host H is the folder $STUB_NETWORK/machines/H; a host without one is unreachable. Its Win32_Process
// instances are the lines (image names) of its file "processes", its Win32_Product instances the
// lines (product names) of "products". H's disk is its admin share, \\H\c$\...; a package is a text
// file whose first line is its product name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementScope
    {
        internal readonly string Host;

        /// <summary>\\host\root\CIMV2</summary>
        public ManagementScope(string path)
        {
            Host = path.Substring(2).Split('\\')[0];
        }
    }

    public class ManagementPath
    {
        internal readonly string ClassName;

        public ManagementPath(string path)
        {
            ClassName = path;
        }
    }

    public class SelectQuery
    {
        internal readonly string QueryString;

        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }
    }

    public class EnumerationOptions
    {
        public bool ReturnImmediately { get; set; }
        public bool Rewindable { get; set; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly SelectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query, EnumerationOptions options) : this(scope, query)
        {
        }

        /// <summary>
        /// Runs select * from CLASS where name = '...' or where name like '...', with \\ and \' as
        /// escapes and % and _ as LIKE's wildcards, ignoring case.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(query.QueryString, @"^select \* from (\w+) where name (=|like) '((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }
            string value = Regex.Replace(match.Groups[3].Value, @"\\(.)", "$1");
            string pattern = match.Groups[2].Value == "="
                ? Regex.Escape(value)
                : string.Concat(value.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString())));
            ManagementObjectCollection results = new ManagementObjectCollection();
            results.AddRange(ManagementObject.Instances(scope.Host, match.Groups[1].Value)
                .Where(name => Regex.IsMatch(name, "^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                .Select(name => new ManagementObject(scope.Host, match.Groups[1].Value, name)));
            return results;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A query's results; here they hold nothing to release.</summary>
    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal readonly string Host;
        internal readonly string ClassName;
        private readonly string name;

        internal ManagementObject(string host, string className, string name)
        {
            Host = host;
            ClassName = className;
            this.name = name;
        }

        /// <summary>The file that holds a class's instances on a host.</summary>
        internal static string InstanceFile(string host, string className)
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("STUB_NETWORK"), "machines", host);
            if (!Directory.Exists(folder))
            {
                throw new COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
            }
            switch (className.ToLowerInvariant())
            {
                case "win32_process":
                    return Path.Combine(folder, "processes");
                case "win32_product":
                    return Path.Combine(folder, "products");
                default:
                    throw new ManagementException("Invalid class");
            }
        }

        internal static List<string> Instances(string host, string className)
        {
            string file = InstanceFile(host, className);
            return File.Exists(file) ? File.ReadAllLines(file).Where(line => line.Trim() != "").ToList() : new List<string>();
        }

        /// <summary>Terminate on a process, Uninstall on a product: either removes this instance.</summary>
        public object InvokeMethod(string methodName, object[] args)
        {
            List<string> instances = Instances(Host, ClassName);
            instances.RemoveAt(instances.FindIndex(line => string.Equals(line, name, StringComparison.OrdinalIgnoreCase)));
            File.WriteAllLines(InstanceFile(Host, ClassName), instances);
            return 0u;
        }
    }

    public class ManagementClass : ManagementObject
    {
        /// <summary>\\host\root\CIMV2:CLASS</summary>
        public ManagementClass(string path) : this(new ManagementScope(path), new ManagementPath(path.Substring(path.IndexOf(':') + 1)), null)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, object options) : base(scope.Host, path.ClassName, null)
        {
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        /// <summary>
        /// Create on Win32_Process starts CommandLine's program; Install on Win32_Product installs
        /// PackageLocation. Both take a path as the host sees it, C:\dir\file, which is \\host\c$\dir\file.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            string file = InstanceFile(Host, ClassName);
            bool install = methodName == "Install";
            string path = install ? (string)inParameters["PackageLocation"] : ((string)inParameters["CommandLine"]).Split(' ')[0];
            string onHost = @"\\" + Host + @"\c$" + path.Substring(2);
            uint code = 0;
            if (!Directory.Exists(onHost.Substring(0, onHost.LastIndexOf('\\'))))
            {
                code = 3;
            }
            else if (install && Directory.Exists(onHost))
            {
                code = 1619;
            }
            else if (!File.Exists(onHost))
            {
                code = 2;
            }
            else
            {
                string instance = install ? File.ReadLines(onHost).FirstOrDefault() : Path.GetFileName(onHost);
                if (string.IsNullOrWhiteSpace(instance))
                {
                    code = 1620;
                }
                else
                {
                    File.AppendAllLines(file, new[] { instance });
                }
            }
            ManagementBaseObject result = new ManagementBaseObject();
            result["ReturnValue"] = code;
            return result;
        }
    }
}
