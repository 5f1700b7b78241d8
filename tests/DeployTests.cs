/*
 * Drives RemoteDeployment's Deploy button and its static remote helpers against hosts that Network
 * builds, then reads back the hosts' process lists, product lists and disks. Each test calls
 * Network.Create, which points STUB_NETWORK at a new folder, and Network.Machine, which gives a
 * host its running image names and installed product names. The helpers take the host first,
 * except IsProgramInstalled, CloseProgram and RemoteUninstall, which take the name first.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace DorveLio.Tests
{
    public class DeployTests
    {
        /// <summary>
        /// Host for the direct helper calls; it has no forest entry and is only reachable once
        /// Network.Machine makes its folder.
        /// </summary>
        const string Host = "HOST01";

        /// <summary>
        /// Rows sort by hostname, so rows 0 and 2 are PC01 and PC03; clicking column 3 ticks them
        /// and leaves PC02 unticked. Each host starts with two client.exe processes and product
        /// version 1.4.
        /// </summary>
        [Fact]
        public void DeployCopiesClosesUninstallsAndInstallsOnTickedRows()
        {
            string root = Network.Create();
            foreach (string name in new[] { "PC01", "PC02", "PC03" })
            {
                Network.Computer(root, "alpha.test/" + name, name);
                Network.Machine(root, name + ".alpha.test", new[] { "client.exe", "explorer.exe", "client.exe" }, "Ixrivo Click 1.4", "Other");
            }
            // The package's first line is the product name that installing it adds; the test
            // expects this content copied to each ticked host.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(RemoteDeployment).Assembly.CodeBase).LocalPath), "Installer.msi"), "Ixrivo Click 2.0\n");

            using (RemoteDeployment form = Network.Open())
            {
                DataGridView grid = Network.Find<DataGridView>(form, "dataGridViewSystems");
                Network.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, 0));
                Network.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, 2));
                // Deploy pumps messages until buttonDeploy is enabled again, for at most 60
                // seconds.
                Network.Deploy(form, () => { });

                Assert.Equal(new[] { "Installed.", "Ready", "Installed." }, Network.Rows(form).Select(x => x.Message));
            }
            // Each ticked host got the package in temp, lost both client.exe processes, lost
            // version 1.4 and gained 2.0 after Other.
            foreach (string host in new[] { "PC01.alpha.test", "PC03.alpha.test" })
            {
                Assert.Equal("Ixrivo Click 2.0\n", File.ReadAllText(Network.Disk(host) + @"\temp\IxrivoClickInstaller.msi"));
                Assert.Equal(new[] { "explorer.exe" }, File.ReadAllLines(Path.Combine(root, "machines", host, "processes")));
                Assert.Equal(new[] { "Other", "Ixrivo Click 2.0" }, File.ReadAllLines(Path.Combine(root, "machines", host, "products")));
            }
            // PC02 was never ticked, so its three processes are untouched.
            Assert.Equal(3, File.ReadAllLines(Path.Combine(root, "machines", "PC02.alpha.test", "processes")).Length);
        }

        /// <summary>
        /// While the deployment runs, the search text pc01 filters the grid down to one row, yet
        /// both ticked hosts must still get the product.
        /// </summary>
        [Fact]
        public void ASearchDuringADeployDoesNotChangeItsRows()
        {
            string root = Network.Create();
            foreach (string name in new[] { "PC01", "PC02" })
            {
                Network.Computer(root, "alpha.test/" + name, name);
                Network.Machine(root, name + ".alpha.test", new string[0]);
            }
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(RemoteDeployment).Assembly.CodeBase).LocalPath), "Installer.msi"), "Ixrivo Click 2.0\n");

            using (RemoteDeployment form = Network.Open())
            {
                DataGridView grid = Network.Find<DataGridView>(form, "dataGridViewSystems");
                Network.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, 0));
                Network.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, 1));
                Network.Deploy(form, () => Network.Find<TextBox>(form, "textBoxHostnameSearch").Text = "pc01");
            }
            foreach (string host in new[] { "PC01.alpha.test", "PC02.alpha.test" })
            {
                Assert.Equal(new[] { "Ixrivo Click 2.0" }, File.ReadAllLines(Path.Combine(root, "machines", host, "products")));
            }
        }

        /// <summary>
        /// A lower-case whole name matches CLIENT.EXE; a prefix without .exe does not.
        /// </summary>
        [Fact]
        public void IsRunningMatchesTheWholeImageNameIgnoringCase()
        {
            Network.Machine(Network.Create(), Host, new[] { "CLIENT.EXE" });
            Assert.True(RemoteDeployment.IsRunning(Host, "client.exe"));
            Assert.False(RemoteDeployment.IsRunning(Host, "client"));
        }

        /// <summary>
        /// Any case-insensitive part of the product name matches; a longer name the product doesn't
        /// contain does not.
        /// </summary>
        [Fact]
        public void IsInstalledMatchesProductsContainingTheName()
        {
            Network.Machine(Network.Create(), Host, new string[0], "Ixrivo Click 1.4");
            Assert.True(RemoteDeployment.IsInstalled(Host, "ixrivo click"));
            Assert.False(RemoteDeployment.IsInstalled(Host, "Ixrivo Clicks"));
        }

        [Fact]
        public void IsProgramInstalledMatchesProductsContainingTheName()
        {
            Network.Machine(Network.Create(), Host, new string[0], "Ixrivo Click 1.4");
            Assert.True(RemoteDeployment.IsProgramInstalled("Click", Host));
            Assert.False(RemoteDeployment.IsProgramInstalled("Player", Host));
        }

        /// <summary>
        /// Both processes named client.exe are terminated; explorer.exe stays.
        /// </summary>
        [Fact]
        public void CloseProgramTerminatesEveryProcessWithThatName()
        {
            string root = Network.Create();
            Network.Machine(root, Host, new[] { "client.exe", "explorer.exe", "client.exe" });
            RemoteDeployment.CloseProgram("client.exe", Host);
            Assert.Equal(new[] { "explorer.exe" }, File.ReadAllLines(Path.Combine(root, "machines", Host, "processes")));
        }

        /// <summary>
        /// The first name matches two products, so nothing is removed and a refusal is returned;
        /// Tools matches one, so it returns an empty string and that product is gone.
        /// </summary>
        [Fact]
        public void RemoteUninstallRemovesTheOnlyMatchAndRefusesTwo()
        {
            Network.Machine(Network.Create(), Host, new string[0], "Ixrivo Click 1.4", "Ixrivo Click Tools", "Other");
            Assert.StartsWith("Unable to uninstall", RemoteDeployment.RemoteUninstall("Ixrivo Click", Host));
            Assert.True(RemoteDeployment.IsInstalled(Host, "Ixrivo Click 1.4"));

            Assert.Equal("", RemoteDeployment.RemoteUninstall("Tools", Host));
            Assert.False(RemoteDeployment.IsInstalled(Host, "Tools"));
        }

        /// <summary>
        /// The path is given as the host sees it, C:\tools\setup.exe, which Create reads from under
        /// Network.Disk(Host).
        /// </summary>
        [Fact]
        public void RemoteEXEStartsTheCommand()
        {
            Network.Machine(Network.Create(), Host, new string[0]);
            Directory.CreateDirectory(Network.Disk(Host) + @"\tools");
            File.WriteAllText(Network.Disk(Host) + @"\tools\setup.exe", "");
            Assert.Equal("Installing, verify success manually.", RemoteDeployment.RemoteEXE(Host, @"C:\tools\setup.exe", "/quiet"));
            Assert.True(RemoteDeployment.IsRunning(Host, "setup.exe"));
        }

        [Fact]
        public void RemoteMSIInstallsThePackage()
        {
            Network.Machine(Network.Create(), Host, new string[0]);
            Directory.CreateDirectory(Network.Disk(Host) + @"\temp");
            File.WriteAllText(Network.Disk(Host) + @"\temp\new.msi", "Ixrivo Click 2.0\n");
            Assert.Equal("Installed.", RemoteDeployment.RemoteMSI(Host, @"C:\temp\new.msi", "quiet=true"));
            Assert.True(RemoteDeployment.IsInstalled(Host, "Ixrivo Click 2.0"));
        }

        /// <summary>
        /// Create and Install return 3 for a missing folder, 2 for a missing file, 1619 when the
        /// package is a folder and 1620 for an empty package; each code maps to the message
        /// checked.
        /// </summary>
        [Fact]
        public void ReturnCodesGiveTheirMessages()
        {
            Network.Machine(Network.Create(), Host, new string[0]);
            Directory.CreateDirectory(Network.Disk(Host) + @"\temp\folder.msi");
            File.WriteAllText(Network.Disk(Host) + @"\temp\empty.msi", "");
            Assert.StartsWith("The system cannot find the path specified.", RemoteDeployment.RemoteEXE(Host, @"C:\none\setup.exe", ""));
            Assert.StartsWith("The system cannot find the specified file.", RemoteDeployment.RemoteEXE(Host, @"C:\temp\setup.exe", ""));
            Assert.StartsWith("The system cannot find the path specified.", RemoteDeployment.RemoteMSI(Host, @"C:\none\a.msi", ""));
            Assert.StartsWith("The system cannot find the specified file.", RemoteDeployment.RemoteMSI(Host, @"C:\temp\a.msi", ""));
            Assert.EndsWith("please verify that it is accessible.", RemoteDeployment.RemoteMSI(Host, @"C:\temp\folder.msi", ""));
            Assert.EndsWith("please verify that it is a valid MSI package.", RemoteDeployment.RemoteMSI(Host, @"C:\temp\empty.msi", ""));
        }

        /// <summary>
        /// The query accepts a quote or backslash only as \' or \\; unescaped, it is rejected, so
        /// true results show escaping.
        /// </summary>
        [Fact]
        public void NamesWithQuotesAndBackslashesAreEscaped()
        {
            Network.Machine(Network.Create(), Host, new[] { @"O'Brien\tool.exe" }, @"O'Brien\Suite");
            Assert.True(RemoteDeployment.IsRunning(Host, @"O'Brien\tool.exe"));
            Assert.True(RemoteDeployment.IsInstalled(Host, @"O'Brien\Suite"));
        }

        /// <summary>
        /// In the first pattern % spans the words before 2 and _ stands for the dot; in the second,
        /// _ takes the space after the first word, and C then fails to match 2.
        /// </summary>
        [Fact]
        public void PercentAndUnderscoreInANameAreWildcards()
        {
            Network.Machine(Network.Create(), Host, new string[0], "Ixrivo Click 2.0");
            Assert.True(RemoteDeployment.IsInstalled(Host, "Ixrivo%2_0"));
            Assert.False(RemoteDeployment.IsInstalled(Host, "Ixrivo_2"));
        }

        /// <summary>
        /// With no machines folder the host is unreachable, and the COMException reaches the
        /// caller.
        /// </summary>
        [Fact]
        public void AnUnreachableHostThrowsCOMException()
        {
            Network.Create();
            Assert.Throws<COMException>(() => RemoteDeployment.IsRunning(Host, "client.exe"));
        }
    }
}
