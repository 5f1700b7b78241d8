/*
 * Lists the computers of every domain in the current Active Directory forest, resolves each one to
 * an IPv4 address and shows them in a filterable grid where clicks toggle a row's Selected flag.
 * Deploy works through the selected hosts on a thread-pool thread. For each host it copies
 * Installer.msi from the assembly's folder to the host's c$\temp share, terminates client.exe
 * there, removes a matching "Ixrivo Click" product and installs the copied package through WMI.
 * Status text goes into each row's Message through UpdateObjectMessage, which hands the change to
 * the UI thread. systemList holds every resolved host, and currentList is the filtered, sorted
 * view of those same objects that is bound to the grid.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DorveLio
{
    public partial class RemoteDeployment : Form
    {
        /// <summary>
        /// Forest.GetCurrentForest throws when no forest can be reached, and nothing here catches
        /// it, so updateList and the constructor fail with that exception.
        /// </summary>
        public static List<Domain> EnumerateDomains()
        {
            List<Domain> domainList = new List<Domain>();
            Forest currentForest = Forest.GetCurrentForest();
            DomainCollection myDomains = currentForest.Domains;
            foreach (Domain domain in myDomains)
            {
                domainList.Add(domain);
            }
            return domainList;
        }

        /// <param name="domain">Domain name</param>
        /// <returns>All computer objects from the specific domain</returns>
        public static List<string> GetComputers(string domain)
        {
            List<string> computerNames = new List<string>();
            using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domain))
            {
                using (DirectorySearcher mySearcher = new DirectorySearcher(entry))
                {
                    mySearcher.Filter = "(objectClass=computer)";
                    // No size limit, reads all objects
                    mySearcher.SizeLimit = 0;
                    // Read data in pages of 250 objects. Make sure this value is below the limit configured in your AD domain (if there is a limit)
                    mySearcher.PageSize = 250;
                    // Let searcher know which properties are going to be used, and only load those
                    mySearcher.PropertiesToLoad.Add("name");

                    // Because PageSize is set, FindAll pages through the results, so a domain
                    // holding more computers than the server's per-query limit still returns all
                    // of them. Only the short name comes back; updateList adds the domain suffix.
                    using (SearchResultCollection results = mySearcher.FindAll())
                    {
                        foreach (SearchResult resEnt in results)
                        {
                            // Note: Properties can contain multiple values. 
                            if (resEnt.Properties["name"].Count > 0)
                            {
                                string computerName = (string)resEnt.Properties["name"][0];
                                computerNames.Add(computerName);
                            }
                        }
                    }
                }
            }
            return computerNames;
        }
        /// <summary>
        /// systemList is every host that resolved during the last updateList. currentList holds the
        /// same object references, so Selected or Message set through the filtered view also
        /// changes the entries here.
        /// </summary>
        private List<DomainSystemDataObject> systemList = new List<DomainSystemDataObject>();
        private List<DomainSystemDataObject> currentList = new List<DomainSystemDataObject>();
        /// <summary>
        /// filter is kept in lowercase. An empty filter matches every hostname, because
        /// Contains("") is true.
        /// </summary>
        private string filter = "";

        /// <summary>
        /// Lookups run synchronously during construction, so the form is not created until every
        /// domain and DNS query has finished. AutoGenerateColumns is set to true here, overriding
        /// the designer's false, so the columns come from DomainSystemDataObject's properties.
        /// </summary>
        public RemoteDeployment()
        {
            InitializeComponent();
            updateList();
            domainSystemDataBindingSource.DataSource = currentList;
            dataGridViewSystems.AutoGenerateColumns = true;
            dataGridViewSystems.DataSource = domainSystemDataBindingSource;
        }

        public void updateList()
        {
            // The list is cleared first so that a repeated call does not duplicate hosts.
            systemList.Clear();
            List<Domain> domains = EnumerateDomains();
            List<string> computerNames = new List<string>();
            domains.ForEach(delegate (Domain domain)
            {
                GetComputers(domain.Name).ForEach(delegate (String computer)
                {
                    // For example, computer "WS01" in domain "corp.local" becomes
                    // "WS01.corp.local", which is the name later used for DNS, WMI and the admin
                    // share.
                    computerNames.Add(computer + "." + domain.Name);
                });
            });

            computerNames.ForEach(delegate (String x)
            {
                IPAddress[] ips;
                try
                {
                    ips = Dns.GetHostAddresses(x)
                       .Where(y => y.AddressFamily == AddressFamily.InterNetwork)
                       .OrderByDescending(y => y.ToString())
                       .ToArray();
                }
                catch (SocketException)
                {
                    // A host that DNS cannot resolve is dropped silently. The return leaves only
                    // this delegate, and the ForEach continues with the next name.
                    return;
                }

                // A host with only IPv6 addresses ends up with an empty array here and is also
                // left out.
                if (ips.Length > 0)
                {
                    DomainSystemDataObject obj = new DomainSystemDataObject { Hostname = x, IP = ips[0].ToString(), Message = "Ready" };
                    systemList.Add(obj);
                }
            });
            // The current filter is applied again, so a refresh keeps whatever search is active.
            currentList = systemList.Where(x => x.Hostname.ToLower().Contains(filter)).OrderBy(x => x.Hostname).ToList();
            domainSystemDataBindingSource.DataSource = currentList;
            // ResetBindings(false) makes the grid re-read every row; false means the columns are
            // unchanged.
            domainSystemDataBindingSource.ResetBindings(false);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Backslashes are escaped before quotes, so the backslash added for a quote is not doubled
        /// again. For example, a'b\c becomes a\'b\\c. A null value stays null, and the query then
        /// compares against ''.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Connects through WMI with the current user's credentials. It returns true at the first
        /// process whose image name equals executable exactly, and false when there is none.
        /// Connection failures are thrown to the caller.
        /// </summary>
        public static bool IsRunning(string machine, string executable)
        {
            ManagementScope scope = new ManagementScope("\\\\" + machine + "\\root\\CIMV2");

            SelectQuery query = new SelectQuery(
                    @"select * from Win32_process where name = '" + EscapeWql(executable) + "'");

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// LIKE '%program%' matches any product whose name contains the text. A '%' or '_' inside
        /// program is not escaped, so it acts as a LIKE wildcard.
        /// </summary>
        public static bool IsInstalled(string machine, string program)
        {
            SelectQuery sQuery = new SelectQuery("select * from Win32_Product where name like '%" + EscapeWql(program) + "%'");
            ManagementScope scope = new ManagementScope(@"\\" + machine + @"\root\CIMV2");

            EnumerationOptions enumOptions = new EnumerationOptions();
            // With ReturnImmediately on and Rewindable off, the result is a forward-only stream
            // that can be read only once, so it is consumed in a single foreach.
            enumOptions.ReturnImmediately = true;
            enumOptions.Rewindable = false;

            // Prepare the WMI's search. 
            using (ManagementObjectSearcher mosProduct
              = new ManagementObjectSearcher(scope, sQuery, enumOptions))
            using (ManagementObjectCollection products = mosProduct.Get())
            {
                // Apparently ".Count" may not work so use foreach
                foreach (ManagementObject sProduct in products)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Win32_Process.Create only starts the command line on the remote host and does not wait
        /// for it to finish. That is why a 0 result asks for a manual check. Any non-zero code is
        /// turned into a message, and WMI connection errors are not caught here.
        /// </summary>
        public static string RemoteEXE(string machine, string exe, string commandline)
        {
            string strError;
            ManagementClass remoteProcess = new ManagementClass(@"\\" + machine + @"\root\CIMV2:Win32_Process");

            ManagementBaseObject setup = remoteProcess.GetMethodParameters("Create");
            // exe and commandline are joined with one space. A path that contains spaces needs
            // quotes supplied by the caller.
            setup["CommandLine"] = exe + " " + commandline;
            ManagementBaseObject result = remoteProcess.InvokeMethod("Create", setup, null);

            switch (result["ReturnValue"].ToString())
            {
                case "0":
                    strError = "Installing, verify success manually.";
                    break;

                case "2":
                    strError = "The system cannot find the specified file. \n\r\n\r" + exe;
                    break;

                case "3":
                    strError = "The system cannot find the path specified. \n\r\n\r" + exe;
                    break;

                case "1619":
                    strError = "This installation package \n\r\n\r " + exe +
                        "\n\r\n\rcould not be opened, please verify that it is accessible.";
                    break;

                case "1620":
                    strError = "This installation package \n\r\n\r " + exe +
                        "\n\r\n\rcould not be opened, please verify that it is a valid MSI package.";
                    break;

                default:
                    strError = "Error code: " + result["ReturnValue"].ToString();
                    break;
            }
            return strError;
        }

        /// <summary>
        /// Win32_Product.Install runs the package on the remote host, so PackageLocation must be a
        /// path as that host sees it. Every normal outcome returns a message. A ManagementException
        /// or COMException first shows a MessageBox and then returns the fixed permissions text.
        /// Any other exception propagates.
        /// </summary>
        public static string RemoteMSI(string machine, string msi, string commandline)
        {
            try {
                // get the remote system's installer class
                ManagementScope scope = new ManagementScope(@"\\" + machine + @"\root\CIMV2");
                ManagementPath remotePath = new ManagementPath("Win32_Product");
                ManagementClass remoteProduct = new ManagementClass(scope, remotePath, null);

                // obtain in-parameters for the method
                ManagementBaseObject remoteProductParams = remoteProduct.GetMethodParameters("Install");

                // Add the input parameters.
                remoteProductParams["AllUsers"] = true;
                // Options is passed to the installation as its option string. The deploy loop, for
                // example, passes "quiet=true".
                remoteProductParams["Options"] = commandline;
                remoteProductParams["PackageLocation"] = msi;

                // Execute the method and obtain the return values.
                ManagementBaseObject result = remoteProduct.InvokeMethod("Install", remoteProductParams, null);

                string strError = null;

                switch (result["ReturnValue"].ToString())
                {
                    case "0":
                        strError = "Installed.";
                        break;

                    case "2":
                        strError = "The system cannot find the specified file. \n\r\n\r" + msi;
                        break;

                    case "3":
                        strError = "The system cannot find the path specified. \n\r\n\r" + msi;
                        break;

                    case "1619":
                        strError = "This installation package \n\r\n\r " + msi +
                            "\n\r\n\rcould not be opened, please verify that it is accessible.";
                        break;

                    case "1620":
                        strError = "This installation package \n\r\n\r " + msi +
                            "\n\r\n\rcould not be opened, please verify that it is a valid MSI package.";
                        break;

                    default:
                        strError = "Error code: " + result["ReturnValue"].ToString();
                        break;
                }
                return strError;
            }
            catch (ManagementException err)
            {
                MessageBox.Show(err.Message, "Management Exception");
            }
            catch (COMException err)
            {
                MessageBox.Show(err.Message, "COM Exception");
            }
            // This line is reached only after one of the two catch blocks has run.
            return "Error installing! Check permissions.";
        }

        /// <summary>
        /// Uses the same contains-match query as IsInstalled but collects every match. The result
        /// is true when at least one product name contains program.
        /// </summary>
        public static bool IsProgramInstalled(string program, string machine)
        {
            // query to check for the name of the program
            SelectQuery sQuery = new SelectQuery("select * from Win32_Product where name like '%" + EscapeWql(program) + "%'");

            // host computer
            ManagementScope mScope = new ManagementScope(@"\\" + machine + @"\root\CIMV2");

            EnumerationOptions enumOptions = new EnumerationOptions();
            enumOptions.ReturnImmediately = true;
            enumOptions.Rewindable = false;

            // Prepare the WMI's search. 
            List<ManagementObject> lst = new List<ManagementObject>();
            using (ManagementObjectSearcher mosProduct
                  = new ManagementObjectSearcher(mScope, sQuery, enumOptions))
            using (ManagementObjectCollection products = mosProduct.Get())
            {
                // Apparently ".Count" may not work so use foreach
                foreach (ManagementObject sProduct in products)
                {
                    lst.Add(sProduct);
                }
            }

            if (lst.Count >= 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The uninstall happens only when exactly one product name contains program. Zero or
        /// several matches return the refusal text and change nothing. Success returns the empty
        /// string, and the Uninstall method's own return value is not read.
        /// </summary>
        public static string RemoteUninstall(string program, string machine)
        {
            // query to check for the name of the program
            SelectQuery sQuery = new SelectQuery("select * from Win32_Product where name like '%" + EscapeWql(program) + "%'");

            // host computer
            ManagementScope mScope = new ManagementScope(@"\\" + machine + @"\root\CIMV2");

            EnumerationOptions enumOptions = new EnumerationOptions();
            enumOptions.ReturnImmediately = true;
            enumOptions.Rewindable = false;

            // Prepare the WMI's search. 
            List<ManagementObject> lst = new List<ManagementObject>();
            using (ManagementObjectSearcher mosProduct
                  = new ManagementObjectSearcher(mScope, sQuery, enumOptions))
            using (ManagementObjectCollection products = mosProduct.Get())
            {
                // Apparently ".Count" may not work so use foreach
                foreach (ManagementObject sProduct in products)
                {
                    lst.Add(sProduct);
                }
            }

            if (lst.Count != 1)
            {
                return "Unable to uninstall, need exactly one copy of the software installed to be able to uninstall.";
            }

            // A null argument calls the parameterless Uninstall method on that single product
            // instance.
            lst[0].InvokeMethod("Uninstall", null);

            return "";
        }

        /// <summary>
        /// Terminates every remote process whose image name equals program exactly. If no process
        /// matches, nothing happens. Errors reaching the host are thrown to the caller.
        /// </summary>
        public static void CloseProgram(string program, string machine)
        {
            ManagementScope scope = new ManagementScope(@"\\" + machine + @"\root\CIMV2");

            SelectQuery query = new SelectQuery(
                    @"select * from Win32_process where name = '" + EscapeWql(program) + "'");

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection processes = searcher.Get())
            {
                foreach (ManagementObject process in processes)
                {
                    process.InvokeMethod("Terminate", null);
                }
            }
        }

        /// <summary>
        /// Invoke blocks the worker thread until the UI thread has applied the message, so the row
        /// object is only changed on the UI thread and updates appear in order. ResetBindings
        /// refreshes the whole grid, because DomainSystemDataObject raises no change notifications.
        /// </summary>
        private void UpdateObjectMessage(DomainSystemDataObject obj, string message)
        {
            dataGridViewSystems.Invoke(new Action(() =>
            {
                obj.Message = message;
                domainSystemDataBindingSource.ResetBindings(false);
            }));
        }

        private void buttonDeploy_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the worker re-enables it, so a second click cannot
            // start an overlapping run.
            buttonDeploy.Enabled = false;
            string basePath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string installerPath = Path.Combine(basePath, "Installer.msi");
            // The rows shown now. A search typed during the deployment binds a new currentList to
            // the grid and leaves this one as it is.
            List<DomainSystemDataObject> rows = currentList;

            // Runs off the UI thread so the form keeps responding. Hosts are handled one after
            // another, never in parallel.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (object waitState)
            {
                // Walks the rows shown when Deploy was clicked. Selected hosts hidden by the search
                // at that moment are not deployed to.
                for (int i = 0; i < rows.Count; ++i)
                {
                    DomainSystemDataObject obj = rows[i];
                    if (obj.Selected)
                    {
                        try
                        {
                            UpdateObjectMessage(obj, "Initializing remote deployment");
                            string machine = obj.Hostname;
                            // Convert local path to remote directory path
                            string dir = @"\\" + machine + @"\c$\temp";

                            bool exists = false;
                            try
                            {
                                // Any error reaching the admin share, such as access denied or an
                                // offline host, ends the work for this host with a message and
                                // moves on to the next row.
                                exists = Directory.Exists(dir);
                            }
                            catch (Exception)
                            {
                                UpdateObjectMessage(obj, "Unable to remotely manage machine");
                                continue;
                            }
                            try
                            {
                                if (!exists)
                                {
                                    Directory.CreateDirectory(dir);
                                }
                            }
                            catch (Exception)
                            {
                                UpdateObjectMessage(obj, "Unable to remotely manage machine");
                                continue;
                            }
                            UpdateObjectMessage(obj, "Copying file to destination...");
                            try
                            {
                                // Overwrite is true, so a package left by an earlier run is
                                // replaced. The local Installer.msi is stored remotely under a
                                // different file name.
                                File.Copy(installerPath, Path.Combine(dir, "IxrivoClickInstaller.msi"), true);
                            }
                            catch (Exception)
                            {
                                UpdateObjectMessage(obj, "Unable to copy file to remote machine");
                                continue;
                            }
                            UpdateObjectMessage(obj, "Closing Smart Client...");

                            try
                            {
                                // Failing to close the client is only reported, and deployment
                                // continues.
                                CloseProgram("client.exe", machine);
                            }
                            catch (Exception ex)
                            {
                                UpdateObjectMessage(obj, "Unable to close old Smart Client: " + ex.Message);
                            }

                            UpdateObjectMessage(obj, "Preparing Ixrivo Click installation...");
                            // Remove previous version of Ixrivo Click.
                            try
                            {
                                // An error while checking or uninstalling is reported, and the
                                // install still goes ahead.
                                if (IsProgramInstalled("Ixrivo Click", machine))
                                {
                                    UpdateObjectMessage(obj, "Uninstalling old Click...");
                                    // The returned message is discarded. If several products
                                    // matched, nothing is removed and the install still runs.
                                    RemoteUninstall("Ixrivo Click", machine);
                                }
                            }
                            catch (Exception ex)
                            {
                                UpdateObjectMessage(obj, "Unable to check installation or uninstall Click:" + ex.Message);
                            }
                            UpdateObjectMessage(obj, "Installing Ixrivo Click...");

                            // Install MSI Remotely
                            string msg = RemoteMSI(machine, @"C:\temp\IxrivoClickInstaller.msi", "quiet=true");

                            UpdateObjectMessage(obj, msg);
                        }
                        catch (Exception ex)
                        {
                            // Catches anything not handled above, for example an exception from
                            // RemoteMSI other than ManagementException or COMException.
                            UpdateObjectMessage(obj, ex.Message);
                        }
                    }
                }
                // Invoked through buttonClose because it lives on the same UI thread as
                // buttonDeploy, which re-enables the button once every row has been processed.
                buttonClose.Invoke(new Action(() => { buttonDeploy.Enabled = true; }));
            }));
        }

        private void textBoxHostnameSearch_TextChanged(object sender, EventArgs e)
        {
            // Filtering rebuilds currentList from systemList each time. Selections survive a
            // search because they live on the shared objects.
            filter = textBoxHostnameSearch.Text.ToLower();
            currentList = systemList.Where(x => x.Hostname.ToLower().Contains(filter)).OrderBy(x => x.Hostname).ToList();
            domainSystemDataBindingSource.DataSource = currentList;
            domainSystemDataBindingSource.ResetBindings(false);
        }

        private void dataGridViewSystems_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on the column header row arrive with RowIndex -1 and are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }
            (dataGridViewSystems.Rows[e.RowIndex].DataBoundItem as DomainSystemDataObject).Selected = !(dataGridViewSystems.Rows[e.RowIndex].DataBoundItem as DomainSystemDataObject).Selected;
            domainSystemDataBindingSource.ResetBindings(false);
        }

        private void dataGridViewSystems_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            (dataGridViewSystems.Rows[e.RowIndex].DataBoundItem as DomainSystemDataObject).Selected = !(dataGridViewSystems.Rows[e.RowIndex].DataBoundItem as DomainSystemDataObject).Selected;
            domainSystemDataBindingSource.ResetBindings(false);
        }
    }

    public class DomainSystemDataObject
    {
        public string Hostname { get; set; }
        public string IP { get; set; }
        public string Message { get; set; }
        public bool Selected { get; set; }
    }
}
