/*
 * Covers start-up: the main window opens visible with its title, and a second SingleInstance.Run
 * leaves only one Main form. Closing the main window ends the program. A lang.txt under Ressources
 * replaces the home text, and any names it lacks are appended to it. The translation test saves
 * Translate.Main and, in finally, restores it and deletes the file so that neither the static
 * value nor the file carries into later tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace eBorne.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheMainWindowAndASecondCopyEnds()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                Assert.Equal("RalviRo", kiosk.Ui(() => kiosk.Main.Text));
                Assert.True(kiosk.Ui(() => kiosk.Main.Visible));

                SingleInstance.Run();

                Assert.Single(kiosk.Forms().OfType<Main>());
            }
        }

        [Fact]
        public void TranslationsReplaceTheHomeTextAndMissingNamesAreAppended()
        {
            string lang = Path.Combine(Kiosk.App, "Ressources", "lang.txt");
            string home = Translate.Main;
            File.WriteAllText(lang, "Main=Bienvenue au magasin\n");
            try
            {
                using (Kiosk kiosk = new Kiosk())
                {
                    kiosk.Unlock();

                    kiosk.WaitFor(() => kiosk.Text("accueilLabel") == "Bienvenue au magasin", "the translated home text");
                }
                string[] lines = File.ReadAllLines(lang);
                Assert.Equal("Main=Bienvenue au magasin", lines[0]);
                Assert.Contains("CardNotFound=Carte non trouvée", lines);
                // A key already in the file is kept as written rather than appended again, so
                // Main= appears once.
                Assert.Single(lines, l => l.StartsWith("Main="));
            }
            finally
            {
                Translate.Main = home;
                File.Delete(lang);
            }
        }

        [Fact]
        public void ClosingTheMainWindowEndsTheProgram()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Ui(() => kiosk.Main.Close());

                Assert.True(kiosk.Ended());
            }
        }
    }
}
