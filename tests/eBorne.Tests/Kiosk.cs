using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using eBorne.Controls;
using eBorne.WebService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eBorne.Tests
{
    /// <summary>
    /// Runs the program as Program.Main does (SingleInstance.Run on a thread of its own) against a
    /// fresh MG server stand-in on 127.0.0.1, serving a copy of stubs/mgserver/data. Scans reach
    /// the scanner stand-in through standard input.
    /// </summary>
    sealed class Kiosk : IDisposable
    {
        public static readonly string App = Path.GetDirectoryName(typeof(Main).Assembly.Location);
        public static readonly string Stubs = FindStubs();
        static readonly Scans scans = new Scans();

        public readonly string Data = Path.Combine(Path.GetTempPath(), "mgdata-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        readonly Process server;
        readonly Thread ui;

        /// <param name="settings">params.txt lines that replace the sample's, e.g. "Bip=0";
        /// null for no params.txt at all.</param>
        public Kiosk(params string[] settings) : this(true, settings)
        {
        }

        public Kiosk(bool serverUp, params string[] settings)
        {
            foreach (string f in new[] { "params.txt", "PARAM.TXT", "erreurs.txt" })
                File.Delete(Path.Combine(App, f));
            if (Directory.Exists(Path.Combine(App, "images")))
                Directory.Delete(Path.Combine(App, "images"), true);
            constantes.id_serial = "";
            Console.SetIn(scans);
            while (scans.Lines.TryTake(out _)) { }

            CopyFolder(Path.Combine(Stubs, "mgserver", "data"), Data);
            if (settings != null)
            {
                var lines = File.ReadAllLines(Path.Combine(Stubs, "params.txt"))
                    .Select(l => l.StartsWith("ADRESSE_MG=") ? "ADRESSE_MG=http://127.0.0.1:" + Port + "/" : l).ToList();
                foreach (string s in settings)
                {
                    lines.RemoveAll(l => l.Split('=')[0] == s.Split('=')[0]);
                    lines.Add(s);
                }
                File.WriteAllLines(Path.Combine(App, "params.txt"), lines);
            }
            if (serverUp)
            {
                server = Process.Start(new ProcessStartInfo("python3", string.Join(" ", Path.Combine(Stubs, "mgserver", "mgserver.py"), Port, Data, "borne", "borne"))
                { UseShellExecute = false, RedirectStandardOutput = true });
                server.StandardOutput.ReadLine();
            }

            constantes.mainFrm = null;
            constantes.settingsFrm = null;
            ui = new Thread(SingleInstance.Run);
            ui.Start();
            try
            {
                Until(() => constantes.mainFrm != null && constantes.mainFrm.IsHandleCreated, "the main window");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public Main Main { get { return constantes.mainFrm; } }

        public T Ui<T>(Func<T> f)
        {
            return (T)Main.Invoke(f);
        }

        public void Ui(Action a)
        {
            Main.Invoke(a);
        }

        /// <summary>Waits until the condition, checked on the program's thread, holds.</summary>
        public void WaitFor(Func<bool> condition, string what, int ms = 10000)
        {
            Until(() => Ui(condition), what, ms);
        }

        static void Until(Func<bool> condition, string what, int ms = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    throw new TimeoutException("waited in vain for " + what);
                Thread.Sleep(50);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>The text of one of the main window's controls, read on its thread.</summary>
        public string Text(string control)
        {
            return Ui(() => Field<Control>(Main, control).Text);
        }

        public bool Shows(string control)
        {
            return Ui(() => Field<Control>(Main, control).Visible);
        }

        public Form[] Forms()
        {
            return Ui(() => Application.OpenForms.Cast<Form>().ToArray());
        }

        public Message Message()
        {
            Message message = null;
            WaitFor(() => (message = Application.OpenForms.OfType<Message>().LastOrDefault()) != null, "the Message window");
            return message;
        }

        /// <summary>Closes the message boxes that are open, and tells how many there were.</summary>
        public int CloseMessageBoxes()
        {
            return Ui(() =>
            {
                Form[] boxes = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToArray();
                foreach (Form box in boxes)
                    box.Close();
                return boxes.Length;
            });
        }

        /// <summary>The Message window that Main_Load opened, once it tells the licence is refused.</summary>
        public Message Refused()
        {
            Message message = Message();
            WaitFor(() => message.lb_Message.Text == "Licence non valide", "the licence answer");
            return message;
        }

        /// <summary>
        /// Takes the program where an accepted licence leaves it: the stand-in refuses the licence,
        /// so, as ConnectTest_Method does once licence and version are accepted, this sets
        /// constantes.id_serial and enables btAfterTest of the Message window Main_Load opened.
        /// </summary>
        public void Unlock()
        {
            Message message = Refused();
            Ui(() =>
            {
                constantes.id_serial = "TEST-DEVICE";
                message.btAfterTest.Enabled = true;
            });
            WaitFor(() => Main.scanner != null && Main.scanner.Reader != null, "the scanner");
        }

        /// <summary>A scan, as the scanner stand-in reads it: "TYPE DATA" or "DATA".</summary>
        public void Scan(string line)
        {
            scans.Lines.Add(line);
        }

        public void Key(string method, Keys key)
        {
            Ui(() => Call(Main, method, new KeyEventArgs(key)));
        }

        public void Click(Control control)
        {
            Ui(() => Call(control, "OnClick", EventArgs.Empty));
        }

        /// <summary>The technician's way in: Enter and Up held, a tap on the picture.</summary>
        public KeyPad OpenKeyPad()
        {
            Key("OnKeyDown", Keys.Enter);
            Key("OnKeyDown", Keys.Up);
            Click(Field<Control>(Main, "picture"));
            Key("OnKeyUp", Keys.Up);
            Key("OnKeyUp", Keys.Enter);
            return Ui(() => Field<KeyPad>(Main, "keyPad"));
        }

        /// <summary>Taps the keypad's buttons, e.g. "1", "2", "Valider" or "Annuler".</summary>
        public void Press(KeyPad pad, params string[] keys)
        {
            foreach (string key in keys)
                Click(Ui(() => pad.Controls.Cast<Control>().Single(c => c.Text == key)));
        }

        public bool Ended(int ms = 10000)
        {
            return ui.Join(ms);
        }

        public void Dispose()
        {
            // A close asked while the window still loads (a message box open in Main_Load) is
            // lost, so ask again until the program ends.
            for (int i = 0; i < 20 && !ui.Join(i == 0 ? 0 : 500); i++)
            {
                try
                {
                    CloseMessageBoxes();
                    Ui(() => Main.Close());
                }
                catch (InvalidOperationException)
                {
                    // The window was closing already.
                }
            }
            if (ui.IsAlive)
                Console.Error.WriteLine("the program did not end");
            if (server != null && !server.HasExited)
                server.Kill();
            Directory.Delete(Data, true);
        }

        static string FindStubs()
        {
            string dir = App;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "mgserver")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs");
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>Standard input for the scanner stand-in: the lines the tests hand it.</summary>
        sealed class Scans : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

            public override string ReadLine()
            {
                string line;
                return Lines.TryTake(out line, 100) ? line : null;
            }
        }
    }
}
