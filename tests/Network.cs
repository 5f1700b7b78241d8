using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share STUB_NETWORK, /etc/hosts and the hosts' disks.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorveLio.Tests
{
    /// <summary>A stand-in network of the test's own, in a new temporary folder named by STUB_NETWORK.</summary>
    static class Network
    {
        public static string Create()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Environment.SetEnvironmentVariable("STUB_NETWORK", root);
            return root;
        }

        public static void Write(string root, string file, params string[] lines)
        {
            string path = Path.Combine(root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }

        public static void Computer(string root, string file, string name)
        {
            Write(root, Path.Combine("forest", file), "objectClass=top", "objectClass=computer", "name=" + name);
        }

        /// <summary>A host with these processes and products, and an empty disk.</summary>
        public static void Machine(string root, string host, string[] processes, params string[] products)
        {
            Write(root, Path.Combine("machines", host, "processes"), processes);
            Write(root, Path.Combine("machines", host, "products"), products);
            if (Directory.Exists(Disk(host)))
            {
                Directory.Delete(Disk(host), true);
            }
        }

        /// <summary>The host's disk, as the deploy code reaches it.</summary>
        public static string Disk(string host)
        {
            return @"\\" + host + @"\c$";
        }

        /// <summary>Raises a grid event as a click on it would.</summary>
        public static void Raise(DataGridView grid, string method, EventArgs e)
        {
            typeof(DataGridView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { e });
        }

        /// <summary>The window as the program opens it.</summary>
        public static RemoteDeployment Open()
        {
            RemoteDeployment form = new RemoteDeployment();
            form.Show();
            return form;
        }

        /// <summary>Clicks Deploy, does meanwhile, then waits until the deployment is done.</summary>
        public static void Deploy(Form form, Action meanwhile)
        {
            Button deploy = Find<Button>(form, "buttonDeploy");
            deploy.PerformClick();
            meanwhile();
            Stopwatch waited = Stopwatch.StartNew();
            while (!deploy.Enabled && waited.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static List<DomainSystemDataObject> Rows(Form form)
        {
            return Find<DataGridView>(form, "dataGridViewSystems").Rows.Cast<DataGridViewRow>()
                .Select(row => (DomainSystemDataObject)row.DataBoundItem).ToList();
        }
    }
}
