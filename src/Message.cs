/*
 * Shows a full-screen progress window that checks the kiosk can reach its server and activates its
 * licence. The constructor lays out the controls, shows the window and runs ConnectTest at once.
 * ConnectTest checks the configuration and reads the hardware ID through KernelIoControl. It then
 * asks the server for the licence status, writes or removes the stored id in the registry, and
 * updates the shared main and settings forms. When the licence is accepted, a version request
 * starts asynchronously; its callback validates the reply and passes the outcome to
 * ConnectTest_Method through Invoke, while a 50 ms timer fills the bar and closes the window
 * according to the fin and serialInvalide flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using eBorne.WebService;
using eBorne.Outils;
using eBorne.WebService.Interfaces;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using System.Text;
using Microsoft.Win32;

using CookComputing.XmlRpc;

namespace eBorne
{
    public class Message : System.Windows.Forms.Form
    {
        #region Import Native
        #region Constantes

        /// <summary>
        /// Error Constant.
        /// </summary>
        private const int ERROR_NOT_SUPPORTED = 50;

        /// <summary>
        /// Error Constant.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 0x7A;

        /// <summary>
        /// Buffered IO Constant.
        /// </summary>
        private static int METHOD_BUFFERED = 0;

        /// <summary>
        /// Buffered IO Constant.
        /// </summary>
        private static int FILE_ANY_ACCESS = 0;

        /// <summary>
        /// Device Constant.
        /// </summary>
        private static int FILE_DEVICE_HAL = 0x101;

        /// <summary>
        /// Control Code Constant.  DEVICE_ID = HAL_DEVICE << 16 || ANY_ACCESS << 14 || BUFFERED.
        /// </summary>
        private static int IOCTL_HAL_GET_DEVICEID = (FILE_DEVICE_HAL << 16 | FILE_ANY_ACCESS << 14 | 0x54 | METHOD_BUFFERED); //(0x01010054);

        #endregion 
        #region Methods

        /// <summary>
        /// KernelIoControl imported function.  Note relevant parameters.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool KernelIoControl(
        int dwIoControlCode,
        IntPtr lpInBuf,
        int nInBufSize,
        byte[] lpOutBuf,
        int nOutBufSize,
        ref int lpBytesReturned);


        #endregion
        #endregion
        #region Déclarations

        /// <summary>
        /// Created in the constructor and passed to Invoke, so ConnectTest_Callback can reach
        /// ConnectTest_Method on the form's thread.
        /// </summary>
        public ConnectTest_End ConnectTest_Delegate = null;
        public delegate void ConnectTest_End(bool result,string executant);
        public System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Proxy returned by Server.getMGVersion; ConnectTest_Callback needs this same instance to
        /// call EndGetVersion.
        /// </summary>
        private version reqVersion;
        /// <summary>
        /// Replaced for each version request; btAnnuler_Click marks it Canceled so a late callback
        /// skips Invoke.
        /// </summary>
        private State state = null;
        /// <summary>
        /// When true, ConnectTest skips the configuration check, and a failed version check leaves
        /// the main form's screen unchanged.
        /// </summary>
        private bool test = false;
        // showWindowTest : Pas de popUp pour message OK
	    private bool testShow = false;
        /// <summary>
        /// Set when the server rejects the licence; it makes timer_Tick count down to closing and
        /// makes the cancel button do nothing.
        /// </summary>
        private bool serialInvalide = false;
        /// <summary>
        /// Counts ticks after the bar is full with an invalid licence; the window closes once the
        /// count passes 30, about 31 ticks of 50 ms.
        /// </summary>
        private int serialTimer = 0;

        /// <summary>
        /// Makes the next timer tick close the window; set after a failed version check.
        /// </summary>
        public bool fin = false;
        /// <summary>
        /// Stops timer_Tick from advancing the bar, so later ticks serve only fin and the
        /// invalid-licence countdown.
        /// </summary>
        public bool blockAutoProgress = false;
        /// <summary>
        /// Shown in test mode after a successful check; ConnectTest replaces it when this device is
        /// activated for the first time.
        /// </summary>
        private string messageFin = "Test réussi !";

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ProgressBar progress;
        public System.Windows.Forms.Label lb_Message;
        public System.Windows.Forms.Button btAnnuler;
        public Button btAfterTest;
        #endregion

        /// <summary>
        /// Order matters: test and testShow must be set before ConnectTest reads them, and Show
        /// comes first so the window is on screen during the synchronous server calls.
        /// </summary>
        public Message(string text, bool _test,bool _testShow)
        {		
            InitializeComponent();
            progress.Maximum = 100;
            progress.Minimum = 0;
            progress.Value = 0;
            Tools.formToWMVersion(this);

            this.MinimizeBox = false;
            this.WindowState = FormWindowState.Normal;

            Tools.HideTaskBar();

            this.Width = Screen.PrimaryScreen.Bounds.Width;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

            this.lb_Message.Text = text;

            // Layout follows the screen: on a 240x320 screen centerWidth is 120 and centerHeight
            // 160, giving a label at top 80, height 80, a bar at left 40, top 160, width 160,
            // height 26, and a button at left 80, top 200, width 80, height 26.
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            int centerWidth = bounds.Width / 2;
            int centerHeight = bounds.Height / 2;
            lb_Message.Bounds = bounds;
            lb_Message.Top = centerHeight / 2;
            lb_Message.Height = centerHeight / 2;

            progress.Left = centerWidth / 3;
            progress.Top = centerHeight;
            progress.Width = centerWidth + (centerWidth/3);
            progress.Height = centerHeight / 6;

            btAnnuler.Left = centerWidth - (centerWidth / 3);
            btAnnuler.Top = centerHeight + (centerHeight/4);
            btAnnuler.Width = centerWidth - (centerWidth / 3);
            btAnnuler.Height = centerHeight / 6;
            
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            ConnectTest_Delegate = new ConnectTest_End(ConnectTest_Method);

            this.Show();
            this.test = _test;
            this.testShow = _testShow;
            ConnectTest("");
        }

        /// <summary>
        /// fin is checked first, so a pending close wins; otherwise the bar grows by one per tick,
        /// so filling it from 0 takes at least 100 ticks, about 5 seconds at 50 ms.
        /// </summary>
        public void timer_Tick(object sender, EventArgs e)
        {
            if (fin)
		    {
			    this.Close(); 
			    return;
		    }

		    if(!blockAutoProgress && progress.Value < 100)
		    {
			    progress.Value += 1;
			    return;
		    }

            // Reached only once the bar is full or blocked; the invalid-licence path sets both, so
            // this counts ticks until closing.
            if (serialInvalide)
            {
                timer.Interval = 50;
                serialTimer++;

                if (serialTimer > 30)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Refresh repaints at once, so callers doing long work on the UI thread still see the new
        /// text.
        /// </summary>
        public void SetMessage(string value)
        {
            lb_Message.Text = value;
            this.Refresh();
            this.Focus();		
        }
        /// <summary>
        /// Values above Maximum are clamped, e.g. 150 shows as 100; no lower bound is checked.
        /// </summary>
        public void SetPourcent(int value)
        {
            if (value <= progress.Maximum)
            {
                progress.Value = value;
            }
            else
            {
                progress.Value = progress.Maximum;
            }
            this.Refresh();
            this.Focus();
        }

        /// <summary>
        /// Runs synchronously on the UI thread from the constructor; every exit closes or hides the
        /// window or hands off to the timer and the asynchronous version check. The executant
        /// argument is not read here.
        /// </summary>
        public void ConnectTest(string executant)
        {
            if (!test && !Server.isConfigured())
            {
                // A missing params file means the kiosk was never set up, so only the main form's
                // label is shown; otherwise settings exist but are wrong and a message box is
                // shown.
                if (!System.IO.File.Exists(Tools.getPathOfApp() + @"\params.txt"))
                {
                    constantes.mainFrm.messageLabel.Text = "Paramétrage nécessaire : référez-vous à la documentation du produit.";
                    constantes.mainFrm.formatWindow(WindowType.Message);
                    this.Close();
                    return;
                }
                constantes.mainFrm.messageLabel.Text = "Déconnecté";
                constantes.mainFrm.formatWindow(WindowType.Message);
                this.Hide();
                MessageBox.Show("Mauvais Paramétrage\n" +
                                    "veuillez configurer la borne" ,
                                    "Configuration");
                this.Close();
                return;                
            }
            // Checked even in test mode, unlike the configuration check above.
            if (!Server.IsOperationnel)
            {
                constantes.mainFrm.messageLabel.Text = "Déconnecté";
                constantes.mainFrm.formatWindow(WindowType.Message);
                this.Hide();
                MessageBox.Show("Paramètres manquants\n" +
                                    "veuillez configurer la borne", "Configuration");
                this.Close();
                return;
            }
            try
            {
                String deviceID = GetDeviceID();
                btAnnuler.Visible = false;
                this.Show();
                this.Refresh();
                // The server answers with a status code: 2 means the device is activated, 1 that
                // the activated-device limit is reached, and any other value an invalid licence.
                constantes.serial = Server.getInitPda(deviceID,0);
                
                btAnnuler.Enabled = true;
                if (constantes.serial == 2)
                {

                    // An empty id_serial means no activation is known yet, so the hardware ID is
                    // written to the registry and the final message announces the activation; a
                    // repeat check keeps the stored value.
                    if (constantes.id_serial == "")
                    {
                        // initialisation du reg 
                        RegistryKey root = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE");
                        RegistryKey sk = root.CreateSubKey("LanraTec");
                        sk.SetValue("id", deviceID);
                        sk.Close();

                        messageFin = "Activation réussie";
                    }
                    constantes.id_serial = deviceID;

                    Server.getLabels("Article");                    

                    if (constantes.mainFrm != null)
                    {
                        constantes.mainFrm.formatWindow(WindowType.Accueil);
                    }
                    if (constantes.settingsFrm != null)
                    {
                        constantes.settingsFrm.btServer_test.Text = "Tester";
                        constantes.settingsFrm.Focus();
                    }

                    // The version request completes in ConnectTest_Callback; a new State per call
                    // lets cancellation target just this request.
                    AsyncCallback callback = new AsyncCallback(this.ConnectTest_Callback);
                    state = new State();
                    reqVersion = Server.getMGVersion(callback, state);

                    // The timer fills the bar while the request is pending; ConnectTest_Method
                    // stops it when the result arrives.
                    timer.Interval = 50;
                    timer.Enabled = true;
                }
                else
                {
                    // suppression de la clé
                    RegistryKey root = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE").CreateSubKey("LanraTec");
                    if (root.GetValue("id") != null)
                        root.DeleteValue("id");
                    root.Close();

                    constantes.id_serial = "";
                    if (constantes.mainFrm != null)
                    {
                        constantes.mainFrm.messageLabel.Text = Translate.CheckLicence;
                        constantes.mainFrm.formatWindow(WindowType.Message);
                    }

                    if (constantes.settingsFrm != null)
                    {
                        constantes.settingsFrm.btServer_test.Text = "Activer";
                    }

                    // The bar is forced full and blocked so timer_Tick goes straight to the
                    // countdown, closing the window about 1.5 seconds later.
                    btAnnuler.Visible = false;
                    this.blockAutoProgress = true;
                    progress.Value = 100;
                    serialInvalide = true;

                    timer.Interval = 50;
                    timer.Enabled = true;

                    if (constantes.serial == 1)
                        lb_Message.Text = "La limite des PDA activés est déjà atteinte";
                    else
                        lb_Message.Text = "Licence non valide";

                    return;
                }

                return;
            }
            catch (Exception err)
            {
                // Any exception from GetDeviceID, the server calls or the registry lands here and
                // ends with the window closed.
                constantes.mainFrm.messageLabel.Text = "Déconnecté";
                constantes.mainFrm.formatWindow(WindowType.Message);

                string messageError = err.Message;

                // Text up to the first ']' is dropped, e.g. '[Server] Unknown host' becomes
                // 'Unknown host'.
                if (messageError.IndexOf(']') >= 0)
                    messageError = messageError.Substring(messageError.IndexOf(']') + 1).Trim();


                // Time-outs are shown but not logged; the test uses the trimmed message while the
                // log keeps the full one.
                if (messageError.IndexOf("timed-out") < 0)
                {
                    eBorne.Outils.Tools.LogError(6, "Erreur connexion au serveur. Message:" + err.Message);
                }
                this.Hide();
                MessageBox.Show("Erreur de connexion au Serveur !" + '\r' +
                                messageError, "Erreur");
                this.Close();

            }
		    
        }

        /// <summary>
        /// May run off the UI thread, so it touches no controls and hands its result to
        /// ConnectTest_Method through Invoke; a canceled request is dropped silently.
        /// </summary>
        public void ConnectTest_Callback(IAsyncResult ar)
        {
            if (!((State)ar.AsyncState).Canceled)
            {
             
             bool resultConnecte = true;
             string messageError = "";

             try
             {
                string strVersion = reqVersion.EndGetVersion(ar);

                // The reply counts as valid only if every dot-separated part parses as an integer:
                // '2.1.3' passes, while '2.x' or an empty part fails, as does any exception from
                // EndGetVersion.
                string[] version = strVersion.Split('.');
                foreach (string unePartie in version)
                {
                    int.Parse(unePartie);
                }
             }
             catch
             {
                resultConnecte = false;
             }

             // messageError is always empty here, so ConnectTest_Method shows its failure box.
             this.Invoke(ConnectTest_Delegate, new object[] { resultConnecte, messageError });
            }        
        }

        public void ConnectTest_Method(bool result, string executant)
        {
            //Arret du timer
            timer.Enabled = false;
		
            // Cas ou connection OK
		    if(result)
		    { 
                Server.getLabels("Article");                
                if (test && testShow)
                {
                    this.Hide(); 
                    MessageBox.Show(messageFin, "");
                }
                else
                    constantes.mainFrm.formatWindow(WindowType.Accueil);

			    // fin stays false, so the restarted timer keeps filling the bar rather than
			    // closing the window.
			    this.timer.Enabled = true;
                this.btAfterTest.Enabled = true;
			    return; 		
		    } 
		    else
		    {
			    if(!test)
			    {
				    constantes.mainFrm.messageLabel.Text =  "Déconnecté";
				    constantes.mainFrm.formatWindow(WindowType.Message);
			    }
			    if (executant != "INVALIDE")
			    {
				    this.Hide();
				    MessageBox.Show("Impossible de se connecter\n" +
					    "Vérifiez les paramètres serveur.","");
			    }
			    // Setting fin and restarting the timer closes the window on the next tick rather
			    // than inside this call.
			    this.fin = true; 
			    this.timer.Enabled = true;
			    return; 		
		    }
		    
        }
	
        /// <summary>
        /// Every close is followed by Dispose, so the form cannot be shown again.
        /// </summary>
        private void Frm_Message_Closed(object sender, System.EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Ignored during the invalid-licence countdown; otherwise the pending version request is
        /// flagged so its callback skips Invoke.
        /// </summary>
        private void btAnnuler_Click(object sender, EventArgs e)
        {
            if (!serialInvalide)
            {
                if (state != null)
                    state.Canceled = true;
                timer.Enabled = false;
                this.Close();
            }
        }

        /// <summary>
        /// Stopping the timer here keeps ticks from reaching a closing form.
        /// </summary>
        private void Frm_Message_Closing(object sender, CancelEventArgs e)
        {
            // désactivation du timer
		    timer.Enabled = false ;
        }

        #region Device id
        /// <summary>
        /// Get Device ID
        /// </summary>
        private static string GetDeviceID()
        {
            // The first four bytes of the buffer carry its size, 20 here; the next four fields are
            // offsets and sizes read after the call.
            byte[] outbuff = new byte[20];
            byte[] temp;
            int i = 20;

            temp = BitConverter.GetBytes(i);
            temp.CopyTo(outbuff, 0);

            int outsize = 0;
            bool rc = false;
            // Retries until the call succeeds: on an insufficient buffer the first four bytes hold
            // the size needed, e.g. 40, so a 40-byte buffer is allocated with 40 written at its
            // start and the call is repeated. Other errors throw.
            while (rc == false)
            {
                if (KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, outbuff, i, ref outsize))
                {
                    rc = true;
                }
                else
                {
                    int error = Marshal.GetLastWin32Error();
                    switch (error)
                    {
                        case ERROR_NOT_SUPPORTED:
                            throw new NotSupportedException("IOCTL_HAL_GET_DEVICEID is not supported on this device",
                                new Win32Exception(error));
                        case ERROR_INSUFFICIENT_BUFFER:
                            i = BitConverter.ToInt32(outbuff, 0);
                            outbuff = new byte[i];
                            temp = BitConverter.GetBytes(i);
                            temp.CopyTo(outbuff, 0);
                            break;
                        default:
                            throw new Win32Exception(error, "Unexpected error");
                    }
                }
            }

            // These offsets count from the start of the buffer and index it directly.
            int npresetIDOffset = BitConverter.ToInt32(outbuff, 4);
            int npresetIDSize = BitConverter.ToInt32(outbuff, 8);
            int nplatformIDOffset = BitConverter.ToInt32(outbuff, 12);
            int nplatformIDSize = BitConverter.ToInt32(outbuff, 16);

            // Each byte becomes two uppercase hex digits and the two IDs are joined by a dash,
            // e.g. preset bytes 0A FF and platform byte 01 give '0AFF-01'.
            StringBuilder sb = new StringBuilder();

            for (int i1 = npresetIDOffset; i1 < (npresetIDOffset + npresetIDSize); i1++)
            {
                sb.Append(string.Format("{0:X2}", outbuff[i1]));
            }
            sb.Append("-");
            for (int i2 = nplatformIDOffset; i2 < (nplatformIDOffset + nplatformIDSize); i2++)
            {
                sb.Append(string.Format("{0:X2}", outbuff[i2]));
            }

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Hides the taskbar again whenever the window regains focus, as the constructor did.
        /// </summary>
        private void Message_GotFocus(object sender, EventArgs e)
        {
            Tools.HideTaskBar();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Sizes set here are overridden by the constructor's screen-based layout; btAfterTest
        /// starts hidden and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.progress = new System.Windows.Forms.ProgressBar();
            this.lb_Message = new System.Windows.Forms.Label();
            this.btAnnuler = new System.Windows.Forms.Button();
            this.btAfterTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progress
            // 
            this.progress.Location = new System.Drawing.Point(36, 143);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(164, 20);
            // 
            // lb_Message
            // 
            this.lb_Message.ForeColor = System.Drawing.Color.Black;
            this.lb_Message.Location = new System.Drawing.Point(4, 83);
            this.lb_Message.Name = "lb_Message";
            this.lb_Message.Size = new System.Drawing.Size(231, 57);
            this.lb_Message.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btAnnuler
            // 
            this.btAnnuler.Location = new System.Drawing.Point(83, 169);
            this.btAnnuler.Name = "btAnnuler";
            this.btAnnuler.Size = new System.Drawing.Size(72, 20);
            this.btAnnuler.TabIndex = 2;
            this.btAnnuler.Text = "Annuler";
            this.btAnnuler.Click += new System.EventHandler(this.btAnnuler_Click);
            // 
            // btAfterTest
            // 
            this.btAfterTest.Enabled = false;
            this.btAfterTest.Location = new System.Drawing.Point(67, 227);
            this.btAfterTest.Name = "btAfterTest";
            this.btAfterTest.Size = new System.Drawing.Size(72, 20);
            this.btAfterTest.TabIndex = 8;
            this.btAfterTest.Text = "button1";
            this.btAfterTest.Visible = false;
            // 
            // Message
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.btAfterTest);
            this.Controls.Add(this.btAnnuler);
            this.Controls.Add(this.lb_Message);
            this.Controls.Add(this.progress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Message";
            this.Text = "RalviRo";
            this.Closed += new System.EventHandler(this.Frm_Message_Closed);
            this.GotFocus += new System.EventHandler(this.Message_GotFocus);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Frm_Message_Closing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
