/*
 * Checks which domain computers the RemoteDeployment grid lists, how the search box filters it,
 * how clicks toggle a row's Selected flag, and that Close closes the window. Each test writes
 * directory objects under the forest folder with Network.Computer or Network.Write, opens the
 * form, then reads the grid's bound rows. A hostname is the object's name plus its domain folder's
 * name, so it includes the domain.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DorveLio.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Domains are read in turn and rows end up sorted by hostname across them; each row shows
        /// its resolved address, status Ready and is unticked.
        /// </summary>
        [Fact]
        public void ListsEveryResolvableComputerOfEveryDomainSortedByHostname()
        {
            string root = Network.Create();
            Network.Computer(root, "beta.test/PC11", "PC11");
            Network.Computer(root, "alpha.test/PC03", "PC03");
            Network.Computer(root, "alpha.test/PC01", "PC01");

            using (RemoteDeployment form = Network.Open())
            {
                Assert.Equal(new[] { "PC01.alpha.test 127.0.10.1 Ready False", "PC03.alpha.test 127.0.10.3 Ready False", "PC11.beta.test 127.0.20.1 Ready False" },
                    Network.Rows(form).Select(x => x.Hostname + " " + x.IP + " " + x.Message + " " + x.Selected));
            }
        }

        /// <summary>
        /// The nested PC02 is found because the search covers the whole subtree. GHOST has no
        /// address, the unnamed computer has no name and PC01 is a user, not a computer, so none of
        /// them is listed.
        /// </summary>
        [Fact]
        public void LeavesOutUnresolvedAndUnnamedSearchesNestedAndListsEachHostOnce()
        {
            string root = Network.Create();
            Network.Computer(root, "alpha.test/Workstations/Floor2/PC02", "PC02");
            Network.Computer(root, "alpha.test/GHOST", "GHOST");
            Network.Write(root, "forest/alpha.test/unnamed", "objectClass=computer");
            Network.Write(root, "forest/alpha.test/PC01", "objectClass=user", "name=PC01");

            using (RemoteDeployment form = Network.Open())
            {
                // Reloading the list must not add PC02 a second time.
                form.updateList();
                Assert.Equal(new[] { "PC02.alpha.test" }, Network.Rows(form).Select(x => x.Hostname));
            }
        }

        /// <summary>
        /// The search text matches the domain part of the hostname, ignoring case.
        /// </summary>
        [Fact]
        public void SearchShowsHostnamesContainingTheTextIgnoringCase()
        {
            string root = Network.Create();
            Network.Computer(root, "alpha.test/PC01", "PC01");
            Network.Computer(root, "beta.test/PC11", "PC11");

            using (RemoteDeployment form = Network.Open())
            {
                Network.Find<TextBox>(form, "textBoxHostnameSearch").Text = "BETA";
                Assert.Equal(new[] { "PC11.beta.test" }, Network.Rows(form).Select(x => x.Hostname));
            }
        }

        /// <summary>
        /// A content click on column 3 ticks row 1; a row header click on the same row unticks it.
        /// </summary>
        [Fact]
        public void CellContentClickAndRowHeaderClickToggleSelected()
        {
            string root = Network.Create();
            Network.Computer(root, "alpha.test/PC01", "PC01");
            Network.Computer(root, "alpha.test/PC02", "PC02");

            using (RemoteDeployment form = Network.Open())
            {
                DataGridView grid = Network.Find<DataGridView>(form, "dataGridViewSystems");
                Network.Raise(grid, "OnCellContentClick", new DataGridViewCellEventArgs(3, 1));
                Assert.Equal(new[] { false, true }, Network.Rows(form).Select(x => x.Selected));

                // Mono never raises RowHeaderMouseClick, so the event is raised here in code.
                Network.Raise(grid, "OnRowHeaderMouseClick", new DataGridViewCellMouseEventArgs(-1, 1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                Assert.Equal(new[] { false, false }, Network.Rows(form).Select(x => x.Selected));
            }
        }

        /// <summary>
        /// The only object is a user, so the form opens with an empty list.
        /// </summary>
        [Fact]
        public void CloseClosesTheWindow()
        {
            Network.Write(Network.Create(), "forest/alpha.test/none", "objectClass=user");

            RemoteDeployment form = Network.Open();
            bool closed = false;
            form.FormClosed += (sender, e) => closed = true;
            Network.Find<Button>(form, "buttonClose").PerformClick();
            Assert.True(closed);
        }
    }
}
