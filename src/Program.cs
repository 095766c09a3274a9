/*
 * Starts the app as a single instance: Main hands off to SingleInstance.Run, which either opens
 * the main form or brings an already running copy forward. The constantes class holds static state
 * shared across forms, and Resources serves strings from one embedded resource set.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace eBorne
{
    class Resources
    {
        private static System.Resources.ResourceManager m_rmNameValues;
        static Resources()
        {            
            // Runs once, before first use, binding to the base name CS_BarcodeSample1.Resources in
            // this assembly.
            m_rmNameValues = new System.Resources.ResourceManager("CS_BarcodeSample1"+ ".Resources", typeof(Resources).Assembly);
        }

        public static string GetString(string name)
        {
            // ResourceManager returns null for a name that is not in the set.
            return m_rmNameValues.GetString(name);
        }
    }

    static class Program
    {
        [MTAThread]
        static void Main()
        {
            SingleInstance.Run();
        }
    }

    class constantes
    {
        public static string ADRESSE_MG = "";
        public static int serial = 0;
        public static string id_serial = "";

        /// <summary>
        /// Set by SingleInstance.Run just before the message loop starts, so it is null until then.
        /// </summary>
        public static Main mainFrm = null;
        public static Settings settingsFrm = null;

        public constantes()
        {
        }
    }

    class SingleInstance
    {

        #region "Pinvokes"
        [DllImport("coredll.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("coredll.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("coredll.dll", SetLastError = true)]
        static extern IntPtr CreateMutex(IntPtr Attr, bool Own, string Name);

        [DllImport("coredll.dll", SetLastError = true)]
        static extern bool ReleaseMutex(IntPtr hMutex);

        private const int ALREADY_EXISTS = 183;
        #endregion

        public static void Run()
        {

            // Named after the assembly, so every copy of the program asks for the same mutex; the
            // last error must be read right away, before another call can overwrite it.
            IntPtr h = CreateMutex(IntPtr.Zero, true, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
            if (Marshal.GetLastWin32Error() == ALREADY_EXISTS)
            {
                // Error 183 means another copy already created the mutex, so this copy starts no
                // form and only raises the window titled RalviRo.
                IntPtr wh = FindWindow(null, "RalviRo");
                SetForegroundWindow(wh);
            }
            else
            {
                constantes.mainFrm = new Main();
                Application.Run(constantes.mainFrm);
            }
            // Runs only after the main form closes, since Application.Run blocks until then.
            ReleaseMutex(h);
        }
    }
}
