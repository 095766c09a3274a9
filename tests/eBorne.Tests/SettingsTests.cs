/*
 * Drives the technician path to the settings form through the keypad. OpenSettings types 1234 then
 * Valider and reads the form back from the static constantes.settingsFrm. A wrong code leaves the
 * keypad open and empty, and Annuler hands reading and focus back to the main window. Saving
 * writes params.txt and updates Server, and the licence test removes a stored device id. Closing
 * the form clears it so that scanning can resume.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eBorne.Controls;
using eBorne.WebService;
using Microsoft.Win32;
using Xunit;

namespace eBorne.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Every caller unlocks the kiosk first; the form is not returned by the keypad, so it is
        /// taken from constantes.settingsFrm after Valider.
        /// </summary>
        static Settings OpenSettings(Kiosk kiosk)
        {
            kiosk.Press(kiosk.OpenKeyPad(), "1", "2", "3", "4", "Valider");
            return kiosk.Ui(() => constantes.settingsFrm);
        }

        [Fact]
        public void TheTechnicianReachesTheSettingsWithTheRightCodeOnly()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                var pad = kiosk.OpenKeyPad();
                Assert.NotNull(pad);
                kiosk.Press(pad, "1", "1", "Valider");
                // The wrong code 11 is wiped from the value label, and the same keypad stays
                // referenced by the main window's keyPad field.
                Assert.Equal("", kiosk.Ui(() => pad.valueLabel.Text));
                Assert.Same(pad, kiosk.Ui(() => Kiosk.Field<object>(kiosk.Main, "keyPad")));

                // A tapped key holds the focus; once the keypad goes, the window must take the keys back.
                kiosk.Ui(() => pad.Controls.Cast<Control>().Single(c => c.Text == "1").Focus());
                kiosk.Press(pad, "Annuler");
                Assert.Null(kiosk.Ui(() => Kiosk.Field<object>(kiosk.Main, "keyPad")));
                Assert.True(kiosk.Ui(() => Kiosk.Field<bool>(kiosk.Main, "isReading")));
                Assert.True(kiosk.Ui(() => kiosk.Main.Focused));

                // A keypad that nothing listens to ignores Annuler and Valider.
                KeyPad alone = kiosk.Ui(() => { KeyPad p = new KeyPad(); p.FormatControl(); return p; });
                // These presses on a keypad with no owner must simply not throw; nothing else is
                // asserted.
                kiosk.Press(alone, "Annuler", "Valider");

                kiosk.OpenKeyPad();
                // This keypad is opened and left untouched; the test waits up to 12000 ms for the
                // main window to drop it by itself.
                kiosk.WaitFor(() => Kiosk.Field<object>(kiosk.Main, "keyPad") == null, "the keypad to go", 12000);

                Settings settings = OpenSettings(kiosk);
                Assert.NotNull(settings);
                Assert.Equal("borne", kiosk.Ui(() => Kiosk.Field<TextBox>(settings, "user").Text));
                Assert.Equal("IMAGES", kiosk.Ui(() => Kiosk.Field<TextBox>(settings, "DossierImages").Text));
                // Index 4 and a checked F2 box are the values this test expects the form to have
                // loaded.
                Assert.Equal(4, kiosk.Ui(() => Kiosk.Field<ComboBox>(settings, "ChampsInfo").SelectedIndex));
                Assert.True(kiosk.Ui(() => Kiosk.Field<CheckBox>(settings, "F2").Checked));
                // While the settings form is open, the scanner has no Reader.
                Assert.Null(kiosk.Main.scanner.Reader);
            }
        }

        [Fact]
        public void SavedSettingsAreReadNextAndTesterAsksToActivate()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                Settings settings = OpenSettings(kiosk);
                kiosk.Ui(() => Kiosk.Field<TextBox>(settings, "FichStat").Text = "SCANS.TXT");
                // Save must both write FichStat=SCANS.TXT into params.txt in the app folder and
                // set Server.FichStat, and the next asserts read both back.
                kiosk.Click(Kiosk.Field<Control>(settings, "btSave"));

                Assert.Contains("FichStat=SCANS.TXT", File.ReadAllLines(Path.Combine(Kiosk.App, "params.txt")));
                Assert.True(Server.isConfigured());
                Assert.Equal("SCANS.TXT", Server.FichStat);

                // A device id is planted under HKEY_LOCAL_MACHINE so the licence test can be seen
                // to remove it; this needs write access to that hive.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LanraTec"))
                    key.SetValue("id", "OLD-DEVICE");
                kiosk.Click(settings.btServer_test);

                // The button text turning to Activer marks that the licence answer has arrived,
                // and the message form then shows the refusal.
                kiosk.WaitFor(() => settings.btServer_test.Text == "Activer", "the licence answer");
                Assert.Equal("Licence non valide", kiosk.Message().lb_Message.Text);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\LanraTec"))
                    Assert.Null(key.GetValue("id"));
            }
        }

        [Fact]
        public void ClosingTheSettingsConnectsAgain()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                kiosk.Unlock();
                Settings settings = OpenSettings(kiosk);
                kiosk.Click(Kiosk.Field<Control>(settings, "btClose"));

                Assert.Null(constantes.settingsFrm);
                Assert.DoesNotContain(settings, kiosk.Forms());
                // Unlock is called again before scanning, as in the other scan tests.
                kiosk.Unlock();
                kiosk.Scan("EAN13 4006381333931");
                kiosk.WaitFor(() => kiosk.Text("refLabel") == "4006381333931", "a scan after the settings");
            }
        }
    }
}
