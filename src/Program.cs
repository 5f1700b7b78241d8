/*
 * Starts the Windows Forms message loop on the RemoteDeployment window.
 */
using System;
using System.Windows.Forms;

namespace DorveLio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new RemoteDeployment());
        }
    }
}
