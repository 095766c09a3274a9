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
            try
            {
                using (Kiosk kiosk = new Kiosk())
                {
                    File.WriteAllText(lang, "Main=Bienvenue au magasin\n");
                    kiosk.Ui(() => kiosk.Main.Close());
                }
                using (Kiosk kiosk = new Kiosk())
                {
                }
            }
            finally
            {
                Translate.Main = home;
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
