namespace DalneZo
{
    // Standard Library
    using System;
    using System.Windows.Forms;
    // DalneZo
    using Models;
    using Services;



    internal static class Program
    {
        /// <summary>
        /// start of the program: args[0] is the path of the settings file written by the desktop application
        /// </summary>
        /// <param name="args">command line arguments</param>
        /// <returns>DalneZoServiceResult of the order process as exit code</returns>
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Session session = new Session(args[0]);
            return (int)new DalneZoService { Session = session }.GetReport();
        }
    }
}
