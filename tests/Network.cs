using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        /// <summary>The window as the program opens it.</summary>
        public static RemoteDeployment Open()
        {
            RemoteDeployment form = new RemoteDeployment();
            form.Show();
            return form;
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
