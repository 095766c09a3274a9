/*
 * Drives the whole program through Kiosk and checks how it behaves around the server: setting up
 * without params.txt, connection errors, licence and version answers, order-list requests, the
 * merged parameter file, the home slideshow and the statistics file. Each Kiosk runs the program's
 * window on its own thread, and the tests read or change the window's private fields and methods
 * by reflection, always on that thread. ServeVersion starts a one-request HTTP listener that
 * records the request body in lastRequest and answers with an XML-RPC string. It lets a test reach
 * the server's replies without the server that Kiosk starts.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using eBorne.WebService;
using eBorne.WebService.Interfaces;
using Xunit;

namespace eBorne.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void WithoutParamsTheKioskAsksToBeSetUp()
        {
            // With null settings Kiosk writes no params.txt, so the program starts with no
            // parameters at all.
            using (Kiosk kiosk = new Kiosk((string[])null))
            {
                kiosk.WaitFor(() => kiosk.Text("messageLabel") == "Paramétrage nécessaire : référez-vous à la documentation du produit.", "the set-up message");
            }
        }

        [Fact]
        public void WithTheServerDownTheErrorIsLoggedAndTheKioskIsDisconnected()
        {
            // false starts no server process, while params.txt still points ADRESSE_MG at the port
            // Kiosk chose, so the connection finds nothing listening.
            using (Kiosk kiosk = new Kiosk(false))
            {
                // The connection error shows as a message box, and the connection only ends once
                // that box is closed.
                kiosk.WaitFor(() => kiosk.CloseMessageBoxes() > 0, "the connection error");
                kiosk.WaitFor(() => !Application.OpenForms.OfType<Message>().Any(), "the end of the connection");

                Assert.Equal("Déconnecté", kiosk.Text("messageLabel"));
                // Kiosk deletes erreurs.txt before each run, so whatever it holds was logged
                // during this test.
                Assert.Contains("(6)", File.ReadAllText(Path.Combine(Kiosk.App, "erreurs.txt")));
            }
        }

        [Fact]
        public void TheStandInRefusesTheLicence()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                Message message = kiosk.Refused();

                Assert.Equal(Translate.CheckLicence, kiosk.Text("messageLabel"));
                // Kiosk cleared id_serial before starting, and a refused licence must leave it
                // empty.
                Assert.Equal("", constantes.id_serial);
            }
        }

        [Fact]
        public void AVersionOfNumbersCountsAsConnectedAndAnyOtherDoesNot()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                Message message = kiosk.Refused();
                // Runs on the window's thread because the version check's callback updates the
                // Message window.
                kiosk.Ui(() =>
                {
                    constantes.id_serial = "TEST-DEVICE";
                    AskVersion(message);
                });

                // The scanner is only created once the program starts after a successful
                // connection, so a non-null scanner shows the version "counted".
                kiosk.WaitFor(() => kiosk.Main.scanner != null, "the start that follows a connection");
                Assert.True(kiosk.Ui(() => message.btAfterTest.Enabled));
            }

            // The second run answers with "2.x", which has a character that is not a digit, and
            // the connection must fail, leaving no scanner.
            using (Kiosk kiosk = new Kiosk())
            using (HttpListener fake = ServeVersion("2.x"))
            {
                Message message = kiosk.Refused();
                kiosk.Ui(() =>
                {
                    constantes.id_serial = "TEST-DEVICE";
                    constantes.ADRESSE_MG = fake.Prefixes.Single();
                    AskVersion(message);
                });

                kiosk.WaitFor(() => kiosk.CloseMessageBoxes() > 0, "the failed connection");
                Assert.Equal("Déconnecté", kiosk.Text("messageLabel"));
                Assert.Null(kiosk.Main.scanner);
            }
        }

        /// <summary>Runs the version check as ConnectTest does once the licence is accepted.</summary>
        static void AskVersion(Message message)
        {
            // reqVersion is private, so the pending request is stored through reflection, in the
            // field where ConnectTest keeps it for ConnectTest_Callback.
            var field = typeof(Message).GetField("reqVersion", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(message, Server.getMGVersion(message.ConnectTest_Callback, new State()));
        }

        /// <summary>
        /// Written by the listener's thread before it sends the reply, so a test that has its reply
        /// can read the body of the request.
        /// </summary>
        static string lastRequest;

        /// <summary>An XML-RPC server on 127.0.0.1 that answers one call with the given version.</summary>
        static HttpListener ServeVersion(string version)
        {
            HttpListener listener = new HttpListener();
            // Next(20000, 30000) gives a port from 20000 to 29999, since its upper bound is
            // excluded.
            listener.Prefixes.Add("http://127.0.0.1:" + new Random().Next(20000, 30000) + "/");
            listener.Start();
            // The thread serves one request and ends, while the listener stays open until the test
            // disposes of it.
            new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                lastRequest = new StreamReader(context.Request.InputStream).ReadToEnd();
                // For version "1" the body carries <value><string>1</string></value>, a single
                // string result.
                byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><methodResponse><params><param><value><string>" + version
                    + "</string></value></param></params></methodResponse>");
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void OrdersAreListedWithTheFilterGiven()
        {
            using (HttpListener fake = ServeVersion("1"))
            {
                piecelist proxy = new piecelist { Url = fake.Prefixes.Single() };
                // The call is expected to throw on this reply. Only its request matters, and it
                // has been stored by the time the reply arrives.
                Assert.ThrowsAny<Exception>(() => proxy.getListCde("borne", "", new byte[0], new byte[0], "ETAT=1", new byte[0]));
                Assert.Contains("ETAT=1", lastRequest);
            }
            using (HttpListener fake = ServeVersion("1"))
            {
                piecelist proxy = new piecelist { Url = fake.Prefixes.Single() };
                // EndListCde waits for the reply, which comes after lastRequest is set, so the
                // assertion sees this asynchronous call's body.
                proxy.EndListCde(proxy.BeginListCde("borne", "", new byte[0], new byte[0], "ETAT=2", new byte[0], null, null));
                Assert.Contains("ETAT=2", lastRequest);
            }
        }

        [Fact]
        public void ServerParametersLandInTheAppFolderAndSetThePrices()
        {
            // The same check runs once with each ForcePrix value, each in a fresh Kiosk.
            foreach (string force in new[] { "ForcePrix=0", "ForcePrix=1" })
            {
                using (Kiosk kiosk = new Kiosk(force))
                {
                    // The server's PARAM0.TXT is written before Unlock, since the program fetches
                    // the parameters when it starts after the licence.
                    File.WriteAllText(Path.Combine(kiosk.Data, "PARAM0.TXT"), "ARRO_TYP=0;\r\nPREF_CLI=2800;\r\n");
                    kiosk.Unlock();

                    string param = File.ReadAllText(Path.Combine(Kiosk.App, "PARAM.TXT"));
                    // The merged file keeps a PREF_CLI=2900 line and ends with the server's lines,
                    // and the program reads 2800, so the later, server value wins.
                    Assert.Contains("PREF_CLI=2900;", param);
                    Assert.EndsWith("ARRO_TYP=0;\r\nPREF_CLI=2800;\r\n", param);
                    Assert.Equal("2800", Kiosk.Field<string>(kiosk.Main, "PREF_CLI"));

                    kiosk.Scan("EAN13 4006381333931");
                    kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "the article");
                    // The same article shows "2.00 € HT" with ForcePrix=0 and "2.40 € TTC" with
                    // ForcePrix=1.
                    Assert.Equal(force == "ForcePrix=0" ? "2.00 € HT" : "2.40 € TTC", kiosk.Text("prixLabel"));
                }
            }
        }

        [Fact]
        public void TheHomeSlideshowFollowsTheServersImages()
        {
            using (Kiosk kiosk = new Kiosk("DelaiImages=200", "ActualisationImages=1500"))
            {
                string images = Path.Combine(Kiosk.App, "images");
                kiosk.Unlock();
                // lastImageShowed is the index of the slide on screen, so 0 then 1 shows the
                // slideshow moving on.
                kiosk.WaitFor(() => Kiosk.Field<int>(kiosk.Main, "lastImageShowed") == 0, "the first image");
                kiosk.WaitFor(() => Kiosk.Field<int>(kiosk.Main, "lastImageShowed") == 1, "the second image");

                // Each slide releases the one before it.
                PictureBox picture = Kiosk.Field<PictureBox>(kiosk.Main, "picture");
                Image shown = null;
                // Takes the slide on screen, then runs one tick directly. The tick returns void,
                // so Call gives null and the condition holds once the tick has run.
                kiosk.WaitFor(() => (shown = picture.Image) != null && Kiosk.Call(kiosk.Main, "timerImages_Tick", null, EventArgs.Empty) == null, "a slide");
                // A disposed System.Drawing image throws ArgumentException when its Width is read,
                // which proves the tick released the slide it replaced.
                Assert.Throws<ArgumentException>(() => shown.Width);

                Assert.Equal(new[] { "ACCUEIL1.JPG", "ACCUEIL2.JPG" }, Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(f => f));

                // Changes the server's images: one removed and one made longer, so the next reload
                // must both delete and download again.
                File.Delete(Path.Combine(kiosk.Data, "IMAGES", "ACCUEIL2.JPG"));
                File.AppendAllText(Path.Combine(kiosk.Data, "IMAGES", "ACCUEIL1.JPG"), "changed");

                long size = new FileInfo(Path.Combine(kiosk.Data, "IMAGES", "ACCUEIL1.JPG")).Length;
                kiosk.WaitFor(() => !File.Exists(Path.Combine(images, "ACCUEIL2.JPG")), "the removed image to go");
                // The local copy has the server's new length, so the changed image was fetched
                // again and not kept.
                Assert.Equal(size, new FileInfo(Path.Combine(images, "ACCUEIL1.JPG")).Length);

                // A listing that fails ends the reload, so the next one runs.
                Assert.False(kiosk.Ui(() =>
                {
                    string address = constantes.ADRESSE_MG;
                    constantes.ADRESSE_MG = "http://127.0.0.1:1/";
                    Kiosk.Call(kiosk.Main, "timerReloadImages_Tick", null, EventArgs.Empty);
                    constantes.ADRESSE_MG = address;
                    return Kiosk.Field<bool>(kiosk.Main, "reloadingImages");
                }));
            }
        }

        [Fact]
        public void EachScanAddsALineToTheStatistics()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 4006381333931");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "the article");
                kiosk.Scan("EAN13 2900000012349");
                kiosk.WaitFor(() => kiosk.Text("prixLabel") == "150 points", "the card");

                string[] lines = File.ReadAllLines(Path.Combine(kiosk.Data, "STATS.TXT"));
                // The statistics hold the day as dd/MM/yyyy, so the expected prefix uses the
                // invariant culture.
                string day = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // STATS.TXT is read in the server's data folder, a fresh copy for each Kiosk, so
                // it holds exactly these two scans in order.
                Assert.Equal(2, lines.Length);
                Assert.Matches("^" + day + @";\d\d:\d\d;4006381333931;ARTICLE;4006381333931;CAHIER A4 96 PAGES$", lines[0]);
                Assert.Matches("^" + day + @";\d\d:\d\d;2900000012349;CLIENT;1234;MARTIN JEANNE$", lines[1]);
            }
        }
    }
}
