/*
 * Checks the main window's barcode reader through the Kiosk helper. A Bip=0 setting gives a zero
 * success beep time, and each scan puts its code in refLabel while reading goes on. A scan made
 * while the keypad is open shows only after Annuler closes it. Closing the window ends the program
 * and leaves the scanner's Reader null.
 */
using Xunit;

namespace eBorne.Tests
{
    public class ScannerTests
    {
        [Fact]
        public void OnceConnectedTheReaderReadsWithoutBeepWhenBipIsOff()
        {
            using (Kiosk kiosk = new Kiosk("Bip=0"))
            {
                kiosk.Unlock();

                // Bip=0, passed to the Kiosk, must show up as a zero success beep time in the
                // reader's feedback parameters.
                Assert.Equal(0, kiosk.Ui(() => kiosk.Main.scanner.Reader.Parameters.Feedback.Success.BeepTime));
                Assert.True(kiosk.Ui(() => Kiosk.Field<bool>(kiosk.Main, "isReading")));
            }
        }

        [Fact]
        public void EachScanShowsItsArticleAndReadingGoesOn()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                kiosk.Scan("EAN13 4006381333931");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "the first article");
                kiosk.Scan("EAN8 40170725");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "40170725", "the second article");
            }
        }

        [Fact]
        public void TheReaderStopsWhileTheKeypadIsOpenAndWhenTheWindowCloses()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                var pad = kiosk.OpenKeyPad();
                kiosk.Scan("EAN13 4006381333931");
                // The fixed one-second wait gives a scan time to reach refLabel if reading were
                // still on, so the next assert can see that it did not.
                System.Threading.Thread.Sleep(1000);
                Assert.NotEqual("4006381333931", kiosk.Text("refLabel"));

                kiosk.Press(pad, "Annuler");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "the scan once the keypad is gone");

                // The scanner is kept in a local before the close because its Reader is checked
                // after the main window is gone.
                var scanner = kiosk.Main.scanner;
                kiosk.Ui(() => kiosk.Main.Close());
                Assert.True(kiosk.Ended());
                Assert.Null(scanner.Reader);
            }
        }
    }
}
