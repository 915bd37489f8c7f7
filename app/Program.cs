using System;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Common.Persistence.Reflection;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Graphics.App
{
    /// <summary>
    /// Start of the program: <c>QUADATO.Harness.Graphics.App.exe [--2d | --3d] [scene file]</c>.
    /// </summary>
    public static class Program
    {
        /// <summary>Whether the library has been started.</summary>
        private static bool _started;

        /// <summary>
        /// Starts the library once: its persistent types and IoC services, and the services the program provides where none is registered.
        /// </summary>
        public static void StartLibrary()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            GraphicsInitializer initializer = new GraphicsInitializer();
            initializer.RegisterParsers(ClassSerializationInfoCollection.Instance);
            initializer.RegisterIoC();
            if (!SimpleIoCContainer.HasInstance(typeof(IReportColumnServiceForNailboard)))
            {
                SimpleIoCContainer.Register<IReportColumnServiceForNailboard>(LifeDefinition.Singleton, () => new ReportColumnService());
            }
        }

        /// <summary>
        /// Opens the main window: a 3D workspace view, or a 2D nail-board view with <c>--2d</c>,
        /// showing the scene file given on the command line.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            StartLibrary();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool nailboard = args.Contains("--2d");
            string path = args.FirstOrDefault(a => !a.StartsWith("--"));
            Application.Run(new MainForm(nailboard, path));
        }
    }
}
