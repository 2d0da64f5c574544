/*
 * Has log4net read its settings from the app config, then runs the main form.
 */
[assembly: log4net.Config.XmlConfigurator()]

namespace BelteDex
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Pelranix.BelteDex.BelteDexMainForm());
        }
    }
}
