using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using eBorne.Outils;
using eBorne.Controls;
using eBorne.WebService;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using Symbol.Barcode;
using CookComputing.XmlRpc;

namespace eBorne
{
    public class Main : System.Windows.Forms.Form
    {
        /// <summary>
        /// Container holding the InputPanel; Dispose frees it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        System.Windows.Forms.Label refLabel;
        System.Windows.Forms.Label desiLabel;
        public System.Windows.Forms.Label prixLabel;
        System.Windows.Forms.Label prixKgLabel;
        System.Windows.Forms.Label promoLabel;
        Loading loading;
        System.Windows.Forms.Label accueilLabel;
        public System.Windows.Forms.Label messageLabel;
        System.Windows.Forms.Timer timerAccueil;
        public System.Windows.Forms.Label prixOriLabel;
        System.Windows.Forms.PictureBox picture;
        Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        System.Windows.Forms.PictureBox infoButton;
        System.Windows.Forms.Label infoLabel;
        System.Windows.Forms.PictureBox closeInfoButton;
        System.Windows.Forms.Timer timerPassword;
        System.Windows.Forms.Timer timerReloadImages;
        System.Windows.Forms.Timer timerImages;

        /// <summary>
        /// Non-null only while the password keypad is on screen; OnScan, timerPassword_Tick,
        /// keyPad_onCancel and keyPad_onValid each remove it from Controls, dispose it and set this
        /// back to null.
        /// </summary>
        eBorne.Controls.KeyPad keyPad = null;
        
        /// <summary>
        /// Chooses the price columns OnScan requests: true asks for the TTC fields and the " € TTC"
        /// suffix, false for the HT ones; Main_Load sets it from Server.ForcePrix and ARRO_TYP.
        /// </summary>
        bool PrixTTC = true;

        /// <summary>
        /// Field tags for the article query; the Server.Champs* settings are 1-based indexes into
        /// this table, so 7 selects "[ARTFAM]" and 0 selects nothing. OnScan uses each selected
        /// tag's Length as that column's width when slicing a result row, so the dots in a tag are
        /// significant.
        /// </summary>
        static string[] EditsArticle = { "[REF ARTICLE......]", "[DESIGNATION ARTICLE.............................]", "[1 DESCRIPTIF ARTICLE............................]",
                           "[2 DESCRIPTIF ARTICLE............................]", "[3 DESCRIPTIF ARTICLE............................]", "[4 DESCRIPTIF ARTICLE............................]",
                           "[ARTFAM]", "[ARTFOU]", "[1CPARTI]", "[2CPARTI]", "[QTE STO]", "[QTE COM]", "[QTE LIM]", "[PA.U HT]", "[QTE REA]", "[TVA]",
                           "[PV1U HT.2]", "[PV2U HT.2]", "[PV3U HT.2]", "[M%1U HT]", "[M%2U HT]", "[M%3U HT]", "[REF ARTICLE......]", "[REF ARTICLE......]",
                           "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]",
                           "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]", "[REF ARTICLE......]", "[5 DESCRIPTIF ARTICLE............................]",
                           "[6 DESCRIPTIF ARTICLE............................]", "[7 DESCRIPTIF ARTICLE............................]", "[8 DESCRIPTIF ARTICLE............................]",
                           "[UNITE V]", "[VOLUME]", "[PUNV.HT]", "[DATE.CRE]", "[DATE.MOD]", "[DATE.ENT]", "[QTEDENT]", "[PV4U HT.2]", "[PV5U HT.2]", "[PV6U HT.2]",
                           "[M%4U HT]", "[M%5U HT]", "[M%6U HT]", "[REMIS.%]", "[FRAIS.%]", "[PA.B HT]", "[COEFQTE]", "[REMIS.M]", "[FRAIS.M]", "[9 DESCRIPTIF ARTICLE............................]",
                           "[10 DESCRIPTIF ARTICLE............................]", "[11 DESCRIPTIF ARTICLE............................]", "[12 DESCRIPTIF ARTICLE............................]",
                           "[13 DESCRIPTIF ARTICLE............................]", "[14 DESCRIPTIF ARTICLE............................]", "[15 DESCRIPTIF ARTICLE............................]", "[16 DESCRIPTIF ARTICLE............................]"};

        /// <summary>
        /// Screen currently laid out; formatWindow writes it only after the new layout is built,
        /// and the photo callback, image timers and key handlers test it before acting.
        /// </summary>
        WindowType typeWindow = WindowType.Accueil;
        /// <summary>
        /// Picture box size captured by the Article layout; GetPhoto_Callback scales the downloaded
        /// photo to it because it runs after the layout has been built.
        /// </summary>
        int imageWidth = 0;
        int imageHeight = 0;
        /// <summary>
        /// True only when the current article row names a photo; formatWindow(Article) then keeps
        /// the left part of the screen for the picture, otherwise the text labels start at x = 0
        /// and take the full width.
        /// </summary>
        bool chargePhotoAsync = false;


        /// <summary>
        /// Used with Invoke so the bitmap decoded in GetPhoto_Callback is assigned to the picture
        /// box on the UI thread.
        /// </summary>
        public delegate void GetPhoto_End(Bitmap photo);
        public GetPhoto_End GetPhoto_Delegate;

        #region "Chargement photo"
        /// <summary>
        /// state and fileGet belong to the pending asynchronous photo download; GetPhoto_Callback
        /// ends the call through fileGet, and each scan that finds a photo replaces both.
        /// </summary>
        State state = null;
        eBorne.WebService.Interfaces.methodHandle fileGet;
        #endregion

        #region "Déclaration Scan code-barres"

        public API scanner;

        /// <summary>
        /// Kept in fields so the same delegate instances can be passed back to Invoke when a
        /// notification arrives off the UI thread, and reattached after OnScan detaches the status
        /// notification.
        /// </summary>
        private EventHandler myReadNotifyHandler, myStatusNotifyHandler;

        /// <summary>
        /// Set from InitReader's result in Main_Load; every call on scanner in this form is guarded
        /// by it, so the form still works as a display when no reader is available.
        /// </summary>
        private bool isReaderInitiated = false;
        /// <summary>
        /// Whether a read should be pending; the status and read handlers restart the reader only
        /// while it is true, so clearing it before StopRead keeps them from restarting the reader
        /// during a lookup or while the keypad is shown.
        /// </summary>
        private bool isReading = false;
        /// <summary>
        /// Last status seen by myReader_StatusNotify, used to spot a CONTINUOUS status that
        /// directly follows SCANNING.
        /// </summary>
        private Symbol.Barcode.States prevState = Symbol.Barcode.States.WAITING;

        #endregion

        #region "Password"
        /// <summary>
        /// Hardware key states kept by Main_KeyDown and Main_KeyUp; picture_Click opens the keypad
        /// only when Enter and Up are held and Down is not.
        /// </summary>
        bool LeftButtonPressed = false;
        bool MiddleButtonPressed = false;
        bool RightButtonPressed = false;
        #endregion

        #region "Images"
        /// <summary>
        /// Set for the length of timerReloadImages_Tick; a second call returns at once, and
        /// timerImages_Tick leaves the slideshow alone while the list is being rebuilt.
        /// </summary>
        bool reloadingImages = false;
        /// <summary>
        /// Set when a reload tick arrives while an article, client, info or message screen is
        /// shown, so the sync is postponed rather than replacing that screen.
        /// </summary>
        bool needToReloadImages = false;
        /// <summary>
        /// Sorted file names found in the local images folder; a non-empty list switches the
        /// welcome layout from plain text to the full-screen slideshow.
        /// </summary>
        List<String> imagesAccueil = new List<String>();
        /// <summary>
        /// Index of the last slide shown; -1 makes the next tick show index 0.
        /// </summary>
        int lastImageShowed = -1;
        #endregion


        #region "Paramètres"
        /// <summary>
        /// Barcode prefix that marks a loyalty card; while it is empty every scan goes to the
        /// article branch of OnScan.
        /// </summary>
        public string PREF_CLI = "";
        /// <summary>
        /// When Server.ForcePrix is 0, the value 1 selects TTC prices; any other value selects HT.
        /// </summary>
        int ARRO_TYP = 3;
        /// <summary>
        /// Price level inserted in the price tags, e.g. 1 gives "[PV1UTTC]" and "[PV1UTTCO]" when
        /// prices are TTC.
        /// </summary>
        int PRIU_BAS = 1;
        /// <summary>
        /// A non-zero value shows a card balance followed by the points text instead of " €".
        /// </summary>
        decimal MT_POINT = 0;

        #endregion

        /// <summary>
        /// Disposes the components container (the InputPanel) before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, timers and form events. Most of the positions and sizes set here
        /// are replaced by formatWindow from the real screen size. timerAccueil's interval is reset
        /// for each screen, and the image timers take their intervals from Server settings in
        /// Main_Load and formatWindow. KeyPreview lets the form see the hardware keys before any
        /// child control does.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picture = new System.Windows.Forms.PictureBox();
            this.refLabel = new System.Windows.Forms.Label();
            this.desiLabel = new System.Windows.Forms.Label();
            this.prixLabel = new System.Windows.Forms.Label();
            this.prixKgLabel = new System.Windows.Forms.Label();
            this.promoLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.accueilLabel = new System.Windows.Forms.Label();
            this.timerAccueil = new System.Windows.Forms.Timer();
            this.prixOriLabel = new System.Windows.Forms.Label();
            this.loading = new Loading();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.infoButton = new System.Windows.Forms.PictureBox();
            this.infoLabel = new System.Windows.Forms.Label();
            this.closeInfoButton = new System.Windows.Forms.PictureBox();
            this.timerPassword = new System.Windows.Forms.Timer();
            this.timerReloadImages = new System.Windows.Forms.Timer();
            this.timerImages = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // picture
            // 
            this.picture.BackColor = System.Drawing.Color.White;
            this.picture.Location = new System.Drawing.Point(3, 3);
            this.picture.Name = "picture";
            this.picture.Size = new System.Drawing.Size(37, 44);
            this.picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picture.Click += new System.EventHandler(this.picture_Click);
            // 
            // refLabel
            // 
            this.refLabel.Location = new System.Drawing.Point(46, 0);
            this.refLabel.Name = "refLabel";
            this.refLabel.Size = new System.Drawing.Size(156, 32);
            this.refLabel.Text = "Référence";
            // 
            // desiLabel
            // 
            this.desiLabel.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.desiLabel.Location = new System.Drawing.Point(46, 32);
            this.desiLabel.Name = "desiLabel";
            this.desiLabel.Size = new System.Drawing.Size(195, 33);
            this.desiLabel.Text = "PETARD LE TIGRE UNICK 0.05";
            this.desiLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // prixLabel
            // 
            this.prixLabel.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Regular);
            this.prixLabel.ForeColor = System.Drawing.Color.Red;
            this.prixLabel.Location = new System.Drawing.Point(56, 65);
            this.prixLabel.Name = "prixLabel";
            this.prixLabel.Size = new System.Drawing.Size(133, 41);
            this.prixLabel.Text = "9.99€";
            this.prixLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // prixKgLabel
            // 
            this.prixKgLabel.Location = new System.Drawing.Point(56, 106);
            this.prixKgLabel.Name = "prixKgLabel";
            this.prixKgLabel.Size = new System.Drawing.Size(133, 21);
            this.prixKgLabel.Text = "1.20€/kg";
            this.prixKgLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // promoLabel
            // 
            this.promoLabel.BackColor = System.Drawing.Color.Gold;
            this.promoLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.promoLabel.ForeColor = System.Drawing.Color.Red;
            this.promoLabel.Location = new System.Drawing.Point(46, 127);
            this.promoLabel.Name = "promoLabel";
            this.promoLabel.Size = new System.Drawing.Size(133, 31);
            this.promoLabel.Text = "-20% DU 01/03/14 AU 31/03/14";
            this.promoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // messageLabel
            // 
            this.messageLabel.BackColor = System.Drawing.Color.Gold;
            this.messageLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.messageLabel.ForeColor = System.Drawing.Color.Red;
            this.messageLabel.Location = new System.Drawing.Point(17, 195);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(237, 20);
            this.messageLabel.Text = "Message text";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // accueilLabel
            // 
            this.accueilLabel.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
            this.accueilLabel.Location = new System.Drawing.Point(142, 328);
            this.accueilLabel.Name = "accueilLabel";
            this.accueilLabel.Size = new System.Drawing.Size(225, 81);
            this.accueilLabel.Text = "Scannez un article\r\n";
            // 
            // timerAccueil
            // 
            this.timerAccueil.Interval = 3000;
            this.timerAccueil.Tick += new System.EventHandler(this.timerAccueil_Tick);
            // 
            // prixOriLabel
            // 
            this.prixOriLabel.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
            this.prixOriLabel.ForeColor = System.Drawing.Color.Black;
            this.prixOriLabel.Location = new System.Drawing.Point(214, 65);
            this.prixOriLabel.Name = "prixOriLabel";
            this.prixOriLabel.Size = new System.Drawing.Size(133, 41);
            this.prixOriLabel.Text = "Au lieu de 19.99€";
            this.prixOriLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // loading
            // 
            this.loading.Location = new System.Drawing.Point(397, 106);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(122, 52);
            this.loading.TabIndex = 7;
            this.loading.Visible = false;
            // 
            // infoButton
            // 
            this.infoButton.BackColor = System.Drawing.Color.White;
            this.infoButton.Location = new System.Drawing.Point(3, 62);
            this.infoButton.Name = "infoButton";
            this.infoButton.Size = new System.Drawing.Size(37, 44);
            this.infoButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.infoButton.Click += new System.EventHandler(this.infoButton_Click);
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.infoLabel.Location = new System.Drawing.Point(369, 231);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(136, 89);
            this.infoLabel.Text = "Info";
            // 
            // closeInfoButton
            // 
            this.closeInfoButton.BackColor = System.Drawing.Color.White;
            this.closeInfoButton.Location = new System.Drawing.Point(369, 253);
            this.closeInfoButton.Name = "closeInfoButton";
            this.closeInfoButton.Size = new System.Drawing.Size(37, 44);
            this.closeInfoButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.closeInfoButton.Click += new System.EventHandler(this.closeInfoButton_Click);
            // 
            // timerPassword
            // 
            this.timerPassword.Interval = 10000;
            this.timerPassword.Tick += new System.EventHandler(this.timerPassword_Tick);
            // 
            // timerReloadImages
            // 
            this.timerReloadImages.Interval = 600000;
            this.timerReloadImages.Tick += new System.EventHandler(this.timerReloadImages_Tick);
            // 
            // timerImages
            // 
            this.timerImages.Interval = 5000;
            this.timerImages.Tick += new System.EventHandler(this.timerImages_Tick);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.closeInfoButton);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.infoButton);
            this.Controls.Add(this.prixOriLabel);
            this.Controls.Add(this.accueilLabel);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.promoLabel);
            this.Controls.Add(this.prixKgLabel);
            this.Controls.Add(this.prixLabel);
            this.Controls.Add(this.desiLabel);
            this.Controls.Add(this.refLabel);
            this.Controls.Add(this.picture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.Text = "RalviRo";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Main_Load);
            this.GotFocus += new System.EventHandler(this.Main_GotFocus);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Main_Closing);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Main_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the form, loads the licence id from the registry and shows either the welcome
        /// screen or the licence message.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            // Translations are loaded before any Translate text is put on a label here or in
            // formatWindow.
            Translate.LoadTraduction();
            GetPhoto_Delegate = new GetPhoto_End(GetPhoto_Method); 
            
            this.MinimizeBox = false;
            this.WindowState = FormWindowState.Normal;
            // The designer maximizes the form; here it is reset to Normal and sized to the primary
            // screen bounds, with the task bar hidden, so it covers the whole display.
            Tools.HideTaskBar();

            this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

            RegistryKey rKey, rKey1;
            // Reads the id value from a subkey under HKLM\SOFTWARE; each key is closed once read,
            // and a missing key simply leaves constantes.id_serial as it was.
            rKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
            if (rKey != null)
            {
                rKey1 = rKey.OpenSubKey("LanraTec");
                if (rKey1 != null)
                {
                    // The default "0" stands for a missing value, and "0" is never copied into
                    // constantes.id_serial.
                    var id = rKey1.GetValue("id", "0");
                    if (id.ToString() != "0")
                        constantes.id_serial = id.ToString();
                    rKey1.Close();
                }
                rKey.Close();
            }

            // Without an id the licence message is shown; formatWindow also turns any later
            // request for another screen into this message while the id stays empty.
            if (constantes.id_serial == "")
            {
                this.messageLabel.Text = Translate.CheckLicence;
                this.formatWindow(WindowType.Message);
            }
            else
                this.formatWindow(WindowType.Accueil);
        }

        /// <summary>
        /// Hides the task bar and soft keyboard and shows a wait screen and a connection message
        /// form. All further start-up is deferred to the handler below.
        /// </summary>
        public void Main_Load(object sender, System.EventArgs e)
        {
            Tools.HideTaskBar();
            // Keeps the soft input panel closed on a kiosk screen that only takes scans and key
            // presses.
            inputPanel1.Enabled = false;
            this.accueilLabel.Text = Translate.PleaseWait;
            formatWindow(WindowType.Information);
            this.Show();
            Message myFrmMessage = new Message(Translate.ServerConnecting + "\r\n" + Translate.Wait, false, false);
            // Everything from here runs only when the message form's btAfterTest changes its
            // Enabled state: parameters are reloaded, the price mode is chosen, welcome images are
            // synced and the scanner is started.
            myFrmMessage.btAfterTest.EnabledChanged += (s, ev) =>
            {                              
                myFrmMessage.fin = true;

                Server.IsOperationnel = false;
                this.accueilLabel.Text = Translate.PleaseWait;
                formatWindow(WindowType.Information);
                this.Refresh();

                // Charger fichier paramètres
                ChargerParams();
                // ChargerParams must run first because it refreshes the local PARAM.TXT that
                // LoadParams parses.
                LoadParams();


                // ForcePrix 0 follows ARRO_TYP (1 means TTC), 1 forces TTC and 2 forces HT; any
                // other value leaves PrixTTC at its current value, which starts as true.
                switch (Server.ForcePrix)
                {
                    case 0:
                        PrixTTC = (ARRO_TYP == 1);
                        break;
                    case 1:
                        PrixTTC = true;
                        break;
                    case 2:
                        PrixTTC = false;
                        break;
                }

                // Chargement images accueil
                if (Server.DossierImages != "")
                {
                    // Both image timers are stopped while the first sync runs. The sync is called
                    // directly, and because the screen is Information at this point it goes ahead
                    // and ends by showing the welcome screen.
                    this.timerReloadImages.Enabled = false;
                    this.timerImages.Enabled = false;
                    this.timerReloadImages_Tick(null, null);

                    // Timer intervals are in milliseconds; a value of 0 or less leaves periodic
                    // reloading off, so images are synced once per start.
                    if (Server.ActualisationImages > 0)
                    {
                        this.timerReloadImages.Interval = Server.ActualisationImages;
                        this.timerReloadImages.Enabled = true;
                    }
                }
                else
                {
                    // With no image folder configured, the welcome screen is the text-only layout.
                    formatWindow(WindowType.Accueil);
                    this.Refresh();
                }

                # region "Déclenchement du scan"
                try
                {
                    scanner = new API();
                    // InitReader's result decides whether any later scanner call is made; on
                    // failure the reader is left unused and a message is shown.
                    isReaderInitiated = scanner.InitReader();

                    if (!isReaderInitiated)
                    {
                        this.messageLabel.Text = Translate.UnableToInitScanner;
                        formatWindow(WindowType.Message);
                    }
                    else
                    {
                        // Attaches the myStatusNotifyHandler to the scanner
                        this.myStatusNotifyHandler = new EventHandler(this.myReader_StatusNotify);
                        // Both notifications are attached before any parameter changes and before
                        // the first StartRead, so no status or read event is missed.
                        scanner.AttachStatusNotify(myStatusNotifyHandler);

                        
                        // Attaches the myReadNotifyHandler to the scanner for scanning the barcode
                        this.myReadNotifyHandler = new EventHandler(this.myReader_ReadNotify);
                        scanner.AttachReadNotify(this.myReadNotifyHandler);

                        // Turn beam timer off (aim mode only)
                        if (scanner.Reader.ReaderParameters.ReaderType == Symbol.Barcode.READER_TYPE.IMAGER)
                            scanner.Reader.ReaderParameters.ReaderSpecific.ImagerSpecific.BeamTimer = 0;
                        if (scanner.Reader.ReaderParameters.ReaderType == Symbol.Barcode.READER_TYPE.LASER)
                            scanner.Reader.ReaderParameters.ReaderSpecific.LaserSpecific.BeamTimer = 0;

                        // With the beep option off, the success beep time is set to 0, and only
                        // where the reader reports that feedback setting as supported.
                        if (!Server.Bip && scanner.Reader.Parameters.Feedback.Success.IsSupported)
                            scanner.Reader.Parameters.Feedback.Success.BeepTime = 0;

                        // Applies the beam timer and beep changes above to the reader; it must
                        // come after them and before StartRead.
                        scanner.Reader.Actions.SetParameters();

                        // isReading is set before StartRead so the notification handlers restart
                        // reading after timeouts and failures.
                        isReading = true;
                        scanner.StartRead(true);
                    }
                }
                catch (Exception e1)
                {
                    // Any exception during scanner start is logged with code 10 and replaced by a
                    // message asking for a reboot; the form stays up without a reader.
                    Tools.LogError(10, "Impossible d'initialiser le scanner SYMBOL. Message:" + e1.Message);
                    this.messageLabel.Text = Translate.UnableToInitScanner + "\r\n" + Translate.TryToReboot;
                    formatWindow(WindowType.Message);
                }
                #endregion

            
            };
           
        }

        /// <summary>
        /// Handles reader status changes. Called off the UI thread, it re-invokes itself through
        /// the stored delegate, so the status is read and prevState updated on the UI thread only.
        /// </summary>
        private void myReader_StatusNotify(System.Object Sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Windows Forms are not thread safe, 
                // check InvokeRequired and use Invoke when accessing user interfaces.
                this.Invoke(this.myStatusNotifyHandler, new object[] { Sender, e });
            }
            else
            {
                BarcodeStatus status = scanner.Reader.GetNextStatus();

                switch (status.State)
                {
                    case States.CONTINUOUS:
                        // A CONTINUOUS state right after SCANNING triggers a stop and, if a read
                        // is still wanted, a restart; WAITING and SCANNING need no action.
                        if (prevState == States.SCANNING)
                        {
                            // Scanning interrupted before end of callback routine so ok to Stop and re-Start
                            scanner.StopRead();
                            if (isReading)
                                scanner.StartRead(true);
                        }
                        break;

                    case States.WAITING:
                        break;

                    case States.SCANNING:
                        break;
                }
                // Recorded for every state, including ones the switch ignores, so the next
                // notification compares against the latest state.
                prevState = status.State;
            }
        }

        /// <summary>
        /// Handles a completed read. It marshals to the UI thread like the status handler, then
        /// acts on the result code of the next reader data.
        /// </summary>
        private void myReader_ReadNotify(System.Object Sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Windows Forms are not thread safe, 
                // check InvokeRequired and use Invoke when accessing user interfaces.
                this.Invoke(this.myReadNotifyHandler, new object[] { Sender, e });
            }
            else
            {
                // GetNextReaderData is taken on the UI thread, after the Invoke above, so only one
                // copy of this handler consumes it.
                Symbol.Barcode.ReaderData readerData = scanner.Reader.GetNextReaderData();

                switch (readerData.Result)
                {
                    // After a device failure the read is stopped and, if still wanted, started
                    // again.
                    case Symbol.Results.E_SCN_DEVICEFAILURE:
                        {
                            scanner.StopRead();
                            if (isReading)
                                scanner.StartRead(true);
                            break;
                        }

                    // A cancelled read is not restarted; this is the case after OnScan or the
                    // keypad stops the reader, and those paths restart it themselves.
                    case Symbol.Results.CANCELED:
                        {
                            // Scanning was cancelled
                            break;
                        }

                    // After a timeout a new read is started without a StopRead, and only while
                    // isReading is true.
                    case Symbol.Results.E_SCN_READTIMEOUT:      // Current operation has timed out
                        {
                            // Scanning time out interval elapsed, decode attempt failed
                            if (isReading)
                                scanner.StartRead(true);
                            break;
                        }
                    // A successful read goes to OnScan through HandleContinuousData; OnScan
                    // restarts the reader when its lookup ends. Result codes not listed here do
                    // not restart the reader.
                    case Symbol.Results.SUCCESS:
                        {
                            // Process the read data
                            this.HandleContinuousData(readerData);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Passes the decoded text and symbology to OnScan, which needs the symbology to choose the
        /// check-digit rule.
        /// </summary>
        private void HandleContinuousData(Symbol.Barcode.ReaderData TheReaderData)
        {
            this.OnScan(TheReaderData.Text, TheReaderData.Type);            
        }

        /// <summary>
        /// Lays out the screen for windowType from the primary screen size, shows only the controls
        /// that screen needs and arms timerAccueil to return to the welcome screen. On a 640x480
        /// screen the two halves are 320 and 240, the left area is (int)(320 / 1.5) = 213 and the
        /// right area is 640 - 213 = 427.
        /// </summary>
        public void formatWindow(WindowType windowType)
        {
            System.Drawing.Rectangle ecran = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            int moitieEcranWidth = ecran.Width / 2;
            int moitieEcranHeight = ecran.Height / 2;
            int moitieGaucheAffichage = (int)(moitieEcranWidth / 1.5);
            int moitieDroiteLeftAffichage = ecran.Width - moitieGaucheAffichage;
            this.SuspendLayout();

            try
            {
                // The picture is cleared on every change except Article to Info and Info to
                // Article, so an article photo survives a visit to the info text; scanning a new
                // article, Article to Article, does clear it.
                if ((this.typeWindow != WindowType.Article || windowType != WindowType.Info) && (this.typeWindow != WindowType.Info || windowType != WindowType.Article))
                {
                    if (this.picture.Image != null)
                    {
                        this.picture.Image.Dispose();
                    }
                    this.picture.Image = null;
                }
            }
            catch
            {                
            }

            // Every label and button is hidden first, and each case below shows only its own
            // controls.
            picture.BackColor = Color.White;
            refLabel.Visible = false;
            desiLabel.Visible = false;
            prixLabel.Visible = false;
            prixOriLabel.Visible = false;
            prixKgLabel.Visible = false;
            promoLabel.Visible = false;
            // The info button stays visible when leaving the Info screen, so the return to Article
            // keeps it.
            if (typeWindow != WindowType.Info)
            {
                this.infoButton.Visible = false;
            }
            closeInfoButton.Visible = false;
            infoLabel.Visible = false;
            accueilLabel.Visible = false;
            messageLabel.Visible = false;

            // While no licence id is set, any request other than Message is turned into the
            // licence message, whatever the caller asked for.
            if (windowType != WindowType.Message && constantes.id_serial == "")
            {
                windowType = WindowType.Message;
                this.messageLabel.Text = Translate.CheckLicence;
            }

            switch (windowType)
            {
                // Message band spans the full width; on a 480-pixel-high screen its height is 240
                // / 4 = 60 and its top is 240 - 30 = 210, so it sits around the middle.
                case WindowType.Message:
                    this.messageLabel.Bounds = ecran;
                    this.messageLabel.Top = moitieEcranHeight - (moitieEcranHeight / 4) / 2;
                    this.messageLabel.Height = moitieEcranHeight / 4;
                    this.messageLabel.Visible = true;

                    picture.Bounds = ecran;
                    picture.Width = moitieGaucheAffichage;
                    picture.Height = moitieEcranHeight;
                    break;

                // Text label spans the width from a quarter of the height down to the bottom; on
                // 480 pixels that is top 120, height 360.
                case WindowType.Information:
                    this.accueilLabel.Bounds = ecran;
                    this.accueilLabel.Top = moitieEcranHeight / 2;
                    this.accueilLabel.Height = moitieEcranHeight + moitieEcranHeight / 2;
                    this.accueilLabel.Visible = true;

                    picture.Bounds = ecran;
                    picture.Width = moitieGaucheAffichage;
                    picture.Height = moitieEcranHeight;
                    break;

                // timerAccueil is stopped because the welcome screen is its target.
                case WindowType.Accueil:
                    this.timerAccueil.Enabled = false;
                    picture.Bounds = ecran;
                    if (imagesAccueil.Count > 0)
                    {
                        this.picture.BackColor = Color.Black;

                        // With slides, the picture fills the screen in black, and a non-empty
                        // welcome text takes a bottom band: on 480 pixels, top 360 and height 120,
                        // with the picture cut to 360.
                        if (Translate.Main != "")
                        {
                            accueilLabel.Left = 0;
                            accueilLabel.Width = ecran.Width;
                            accueilLabel.Top = ecran.Height - (moitieEcranHeight/2);
                            accueilLabel.Height = moitieEcranHeight / 2;
                            accueilLabel.Text = Translate.Main;
                            accueilLabel.Visible = true;
                            this.picture.Height = accueilLabel.Top;
                        }
                        // Restarts the slideshow at the first image. The direct tick passes a null
                        // sender because typeWindow still holds the previous screen until the end
                        // of this method, and the tick would otherwise skip the load.
                        this.lastImageShowed = -1;
                        this.timerImages.Interval = Server.DelaiImages;
                        timerImages.Enabled = true;
                        timerImages_Tick(null, null);
                    }
                    else
                    {
                        // Text-only welcome layout, used when no images were synced.
                        this.accueilLabel.Bounds = ecran;
                        this.accueilLabel.Top = moitieEcranHeight / 2;
                        this.accueilLabel.Height = moitieEcranHeight + moitieEcranHeight / 2;
                        accueilLabel.Text = Translate.Main;
                        this.accueilLabel.Visible = true;
                        picture.Width = moitieGaucheAffichage;
                        picture.Height = moitieEcranHeight;
                    }
                    break;

                // Picture in the top-left box, with the text column on the right; the label
                // geometry below is shared by every article.
                case WindowType.Article:
                    picture.Bounds = ecran;
                    picture.Width = moitieGaucheAffichage;
                    picture.Height = moitieEcranHeight;

                    // With no photo expected, the text column starts at x = 0 and takes the full
                    // width, e.g. 640 instead of 427.
                    if (!this.chargePhotoAsync)
                    {
                        moitieGaucheAffichage = 0;
                        moitieDroiteLeftAffichage = ecran.Width;
                    }

                    // Saved for the asynchronous photo, which is scaled to the picture box size,
                    // 213x240 on 640x480.
                    this.imageWidth = picture.Width;
                    this.imageHeight = picture.Height;

                    refLabel.Left = moitieGaucheAffichage;
                    refLabel.Top = 0;
                    refLabel.Width = moitieDroiteLeftAffichage;
                    // Rows in the text column on 480 pixels: reference 0-60, designation 60-180,
                    // price 180-270, original price 270-330, unit price below that.
                    refLabel.Height = moitieEcranHeight / 4;

                    desiLabel.Left = moitieGaucheAffichage;
                    desiLabel.Top = moitieEcranHeight / 4;
                    desiLabel.Width = moitieDroiteLeftAffichage;
                    desiLabel.Height = moitieEcranHeight / 2;

                    prixLabel.Left = moitieGaucheAffichage;
                    prixLabel.Top = moitieEcranHeight - moitieEcranHeight / 4;
                    prixLabel.Width = moitieDroiteLeftAffichage;
                    prixLabel.Height = (moitieEcranHeight / 2) - (moitieEcranHeight / 8);

                    prixOriLabel.Left = moitieGaucheAffichage;
                    prixOriLabel.Top = prixLabel.Top + prixLabel.Height;
                    prixOriLabel.Width = moitieDroiteLeftAffichage;
                    // An empty original price collapses its row to 0, so the unit-price row moves
                    // up to start right under the price.
                    if (prixOriLabel.Text != "")
                        prixOriLabel.Height = moitieEcranHeight / 4;
                    else
                        prixOriLabel.Height = 0;

                    prixKgLabel.Left = moitieGaucheAffichage;
                    prixKgLabel.Top = prixOriLabel.Top + prixOriLabel.Height;
                    prixKgLabel.Width = moitieDroiteLeftAffichage;
                    prixKgLabel.Height = moitieEcranHeight / 4;

                    promoLabel.Left = 0;
                    // Promo banner spans the full width in the bottom eighth, 420-480 on a
                    // 480-pixel screen.
                    promoLabel.Top = ecran.Height - (moitieEcranHeight / 4);
                    promoLabel.Width = ecran.Width;
                    promoLabel.Height = ecran.Height - promoLabel.Top;                    

                    // The info button takes the lower-left quarter of the left half; OnScan shows
                    // it only when extra article text was found.
                    infoButton.Left = 0;
                    infoButton.Top = moitieEcranHeight;
                    infoButton.Width = moitieEcranWidth / 2;
                    infoButton.Height = moitieEcranHeight / 2;

                    refLabel.Visible = true;
                    desiLabel.Visible = true;
                    prixLabel.Visible = true;                    
                    prixOriLabel.Visible = true;
                    prixKgLabel.Visible = true;
                    // The promo banner is shown only when OnScan put text in it.
                    promoLabel.Visible = (promoLabel.Text != "");

                    // Disabling and re-enabling restarts the countdown, so the article stays on
                    // screen for 10 s after the last layout.
                    this.timerAccueil.Enabled = false;
                    this.timerAccueil.Interval = 10000; // 10 secondes
                    this.timerAccueil.Enabled = true;

                    break;

                // Info text fills the screen, and the close button takes the bottom-right quarter:
                // x 480, y 360, 160x120 on 640x480.
                case WindowType.Info:
                    infoLabel.Left = 0;
                    infoLabel.Top = 0;
                    infoLabel.Width = ecran.Width;
                    infoLabel.Height = ecran.Height;

                    closeInfoButton.Left = moitieEcranWidth + moitieEcranWidth / 2;
                    closeInfoButton.Top = moitieEcranHeight + moitieEcranHeight / 2;
                    closeInfoButton.Width = moitieEcranWidth / 2;
                    closeInfoButton.Height = moitieEcranHeight / 2;

                    // The close image is loaded only the first time and scaled to the button size
                    // of that moment; a missing or unreadable file leaves the button without an
                    // image.
                    if (closeInfoButton.Image == null)
                        if (File.Exists(Tools.getPathOfApp() + "\\Ressources\\info_close.jpg"))
                            try
                            {
                                StreamReader reader = new StreamReader(Tools.getPathOfApp() + "\\Ressources\\info_close.jpg");
                                Bitmap bm = ScaleImage(new Bitmap(reader.BaseStream), closeInfoButton.Width, closeInfoButton.Height);
                                closeInfoButton.Image = bm;
                                reader.Close();
                            }
                            catch
                            {
                            }

                    infoLabel.Visible = true;
                    closeInfoButton.Visible = true;
                    // The full-screen info label is added to Controls before the button in the
                    // designer code; BringToFront keeps the button on top of it.
                    closeInfoButton.BringToFront();

                    this.timerAccueil.Enabled = false;
                    this.timerAccueil.Interval = 20000; // 20 secondes
                    this.timerAccueil.Enabled = true;
                    break;

                // Both not-found screens share one layout and differ only in their text; they stay
                // for 3 s.
                case WindowType.ArticleNonTrouve:
                case WindowType.ClientNonTrouve:
                    accueilLabel.Bounds = ecran;
                    accueilLabel.Top = moitieEcranHeight / 2;
                    accueilLabel.Height = moitieEcranHeight + moitieEcranHeight / 2;
                    if (windowType == WindowType.ArticleNonTrouve)
                        accueilLabel.Text = Translate.ArticleNotFound;
                    else
                        accueilLabel.Text = Translate.CardNotFound;
                    this.accueilLabel.Visible = true;
                    picture.Bounds = ecran;
                    picture.Width = moitieGaucheAffichage;
                    picture.Height = moitieEcranHeight;

                    this.timerAccueil.Enabled = false;
                    this.timerAccueil.Interval = 3000; // 3 secondes
                    this.timerAccueil.Enabled = true;
                    break;

                // Card screen: the loyalty image from the app's Ressources folder on the left, the
                // greeting in desiLabel and the balance in prixLabel on the right, shown for 5 s.
                case WindowType.Client:
                    picture.Bounds = ecran;
                    picture.Width = moitieGaucheAffichage;
                    picture.Height = moitieEcranHeight;

                    // This image is reloaded and rescaled on every card screen; the original
                    // bitmap is disposed once scaled.
                    if (System.IO.File.Exists(Tools.getPathOfApp() + "\\Ressources\\fidelite.jpg"))
                    {
                        StreamReader reader = new StreamReader(Tools.getPathOfApp() + "\\Ressources\\fidelite.jpg");
                        Bitmap original = new Bitmap(reader.BaseStream);
                        Bitmap bm = ScaleImage(original, picture.Width, picture.Height);
                        original.Dispose();
                        picture.Image = bm;
                        reader.Close();
                    }

                    desiLabel.Left = moitieGaucheAffichage;
                    desiLabel.Top = moitieEcranHeight / 4;
                    desiLabel.Width = moitieDroiteLeftAffichage;
                    desiLabel.Height = moitieEcranHeight - desiLabel.Top;

                    prixLabel.Left = moitieGaucheAffichage;
                    prixLabel.Top = moitieEcranHeight + (moitieEcranHeight / 8);
                    prixLabel.Width = moitieDroiteLeftAffichage;
                    prixLabel.Height = (moitieEcranHeight / 2) - (moitieEcranHeight / 8);

                    desiLabel.Visible = true;
                    prixLabel.Visible = true;

                    this.timerAccueil.Enabled = false;
                    this.timerAccueil.Interval = 5000; // 5 secondes
                    this.timerAccueil.Enabled = true;
                    break;
            }
            // typeWindow is written only now, so everything above still sees the previous screen
            // in it.
            this.typeWindow = windowType;
            this.ResumeLayout();
        }


        /// <summary>
        /// Refreshes the local PARAM.TXT from the server, then appends the server's PARAM0.TXT to
        /// it. LoadParams keeps the last value found for each key, so a key present in PARAM0.TXT
        /// overrides the one from PARAM.TXT.
        /// </summary>
        public void ChargerParams()
        {
            try
            {
                // Récupère fichier si dispo
                byte[] fileContents = Server.getFile("PARAM.TXT");
                if (fileContents.Length > 0)
                {
                    System.IO.FileStream writeStream = new FileStream(Tools.getPathOfApp() + "\\PARAM.TXT", FileMode.Create);
                    writeStream.Write(fileContents, 0, fileContents.Length);
                    writeStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors whose message contains "[1] FICHIER" are not logged; any other download
                // or write error is logged with code 1, and the local file is left as it was.
                if (!ex.Message.Contains("[1] FICHIER"))
                    Tools.LogError(1, "Erreur chargement fichier param. Message:" + ex.Message);
            }

            // *** Plan B si pb avec le fichier PARAM.TXT pour que les postes lisent le fichier PARAM0.TXT ***
            try
            {
                // FileMode.Append creates the file when it does not exist, so this content is also
                // used when PARAM.TXT itself could not be fetched; errors here are ignored.
                byte[] fileContents = Server.getFile("PARAM0.TXT");
                if (fileContents.Length > 0)
                {
                    // Ajouter au fichier
                    System.IO.FileStream writeStream = new FileStream(Tools.getPathOfApp() + "\\PARAM.TXT", FileMode.Append);
                    writeStream.Write(fileContents, 0, fileContents.Length);
                    writeStream.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parses the local PARAM.TXT, if it exists, line by line. Lines of the form KEY=value
        /// followed by a separator set the four parameter fields. A key that appears more than once
        /// keeps its last value, and keys not listed are ignored.
        /// </summary>
        public void LoadParams()
        {
            if (System.IO.File.Exists(Tools.getPathOfApp() + "\\PARAM.TXT"))
            {
                StreamReader reader = null;
                int cpt = 0;
                try
                {
                    reader = Tools.openFile("PARAM.TXT", Encoding.ASCII);

                    String line = "";
                    while (line != null)
                    {
                        cpt++;
                        line = reader.ReadLine();
                        if (line != null)
                        {
                            // The separator is a tab when the line contains one, otherwise ';'.
                            // For "ARRO_TYP=1;..." the value starts after the 9 characters of the
                            // key and stops at the ';', giving "1".
                            Char separateur = ';';
                            if (line.Contains('\t'))
                                separateur = '\t';
                            if (line.StartsWith("PREF_CLI="))
                            {
                                // A matching line with no separator makes IndexOf return -1 and
                                // the length negative. Substring then throws, the catch logs line
                                // cpt with code 2, and the remaining lines are not read.
                                int debut = ("PREF_CLI=").Length;
                                PREF_CLI = line.Substring(debut, line.IndexOf(separateur) - debut);
                            }
                            else if (line.StartsWith("ARRO_TYP="))
                            {
                                int debut = ("ARRO_TYP=").Length;
                                ARRO_TYP = Extends.ToInt(line.Substring(debut, line.IndexOf(separateur) - debut));
                            }
                            else if (line.StartsWith("PRIU_BAS="))
                            {
                                int debut = ("PRIU_BAS=").Length;
                                PRIU_BAS = Extends.ToInt(line.Substring(debut, line.IndexOf(separateur) - debut));
                            }
                            else if (line.StartsWith("MT_POINT="))
                            {
                                int debut = ("MT_POINT=").Length;
                                MT_POINT = Extends.ToDecimal(line.Substring(debut, line.IndexOf(separateur) - debut));
                            }
                        }
                    }                    

                    reader.Close();
                }
                catch (Exception ex)
                {
                    Tools.LogError(2, "Chargement paramètres ligne " + cpt + ". Message:" + ex.Message);
                    // On error the reader is closed here, since the Close after the loop is
                    // skipped; the values read before the bad line stay in effect.
                    if (reader != null)
                        reader.Close();
                }
            }
        }



        #region "OnScan"

        /// <summary>
        /// Looks up one scanned code and shows the result. The reader is paused, the check digit
        /// recomputed for EAN codes, and the code sent to the client query when it starts with
        /// PREF_CLI and to the article query otherwise. The matching row is sliced into labels, the
        /// screen laid out and the scan logged. The reader is restarted at the end, and for
        /// articles a photo download may be started.
        /// </summary>
        void OnScan(string cb, Symbol.Barcode.DecoderTypes type)
        {
            Tools.HideTaskBar();
            // Reset so a photo flag left by the previous article does not reserve the picture
            // column for this one.
            chargePhotoAsync = false;
            
            // An empty code is ignored entirely: no lookup and no change to the reader.
            if (cb != "")
            {
                // A scan closes the password keypad if it is open.
                if (this.keyPad != null)
                {
                    this.Controls.Remove(keyPad);
                    keyPad.Dispose();
                    this.keyPad = null;
                }

                // The reader is stopped and its status notification detached during the blocking
                // lookup; with isReading false, no handler restarts it.
                if (isReaderInitiated)
                {
                    isReading = false;
                    scanner.StopRead();
                    scanner.DetachStatusNotify();
                    scanner.isBackground = true;
                }

                // Recomputed check digit; it stays empty for any symbology other than EAN13 and
                // EAN8, so cb + clef is then the code as scanned.
                string clef = "";

                if (type == Symbol.Barcode.DecoderTypes.EAN13)
                {
                    // The scanned 13th digit is dropped, so cb now holds 12 digits for both the
                    // lookup and the check-digit sum.
                    if (cb.Length == 13)
                        cb = cb.Substring(0, 12);

                    int pair = 0;
                    int impair = 0;

                    // Calcul de la clef
                    for (int i = cb.Length - 1; i >= 0; i--)
                    {
                        if (i % 2 == 0)
                            impair += cb.Substring(i, 1).ToInt();
                        else
                            pair += cb.Substring(i, 1).ToInt();
                    }



                    // Digits at odd indexes weigh 3. For 590123412345 the odd-index digits sum to
                    // 22 and the even-index ones to 17; 3 * 22 + 17 = 83 and (10 - 3) % 10 = 7.
                    // The outer % 10 turns a result of 10 into 0.
                    clef = (((10 - ((3 * pair + impair) % 10)) % 10)).ToString();
                }
                else if (type == Symbol.Barcode.DecoderTypes.EAN8)
                {
                    // For EAN8 the 8th digit is dropped. For 9638507, the even-index digits 9, 3,
                    // 5, 7 sum to 24 and the others to 14; 3 * 24 + 14 = 86 and (10 - 6) % 10 = 4.
                    if (cb.Length == 8)
                        cb = cb.Substring(0, 7);
                    int pair = 0;
                    int impair = 0;

                    // Calcul de la clef
                    for (int i = cb.Length - 1; i >= 0; i--)
                    {
                        if (i % 2 == 0)
                            pair += cb.Substring(i, 1).ToInt();
                        else
                            impair += cb.Substring(i, 1).ToInt();
                    }

                    // The 1st, 3rd, 5th and 7th digits (even indexes) weigh 3.
                    clef = (((10 - ((3 * pair + impair) % 10)) % 10)).ToString();
                }

                // Card branch: only when a prefix is configured and the code, after the check
                // digit was dropped, starts with it.
                if (PREF_CLI != "" && cb.StartsWith(PREF_CLI))
                {
                    this.accueilLabel.Text = Translate.WeAreLookingForCardInformation;
                    formatWindow(WindowType.Information);
                    this.Refresh();

                    try
                    {
                        // The prefix and any leading zeros are removed, e.g. prefix "2" and code
                        // 200000012345 give 12345. A code made only of zeros after the prefix
                        // leaves an empty string, and Substring then throws, so the scan goes to
                        // the general error path.
                        string cbClient = cb.Substring(this.PREF_CLI.Trim().Length);
                        // The leading-zero loop reads one character at a time and stops at the
                        // first non-zero digit.
                        while (cbClient.Substring(0, 1) == "0")
                            cbClient = cbClient.Substring(1);

                        // The three tags set the column layout of each result row: reference 20
                        // characters, name 35 and balance 11, read in that order below.
                        string fields = "[REFCLIENT.........][NOM CLIENT.......................][PRIME DUE]";
                        // On récupère toutes les infos liées au client                        
                        eBorne.WebService.Interfaces.methodHandle ar = Server.PrepareMethod(999999);
                        string resultSql = eBorne.WebService.Server.getClientsNow(ref ar, "", fields, 0, 1, "1=" + cbClient + "*");

                        // The result is split on '\r' and the loop starts at 1, so the first
                        // segment is never parsed as a client.
                        string[] lignes = resultSql.Split('\r');

                        bool trouve = false;
                        for (int i=1;i<lignes.Length;i++)
                        {
                            // Trim removes the '\n' left at the start of each segment by the '\r'
                            // split. Padding to the tag width keeps the fixed-width Substring
                            // calls inside short rows.
                            string ligne = lignes[i].Trim().PadRight(fields.Length, ' ');
                            int cptChamps = 0;

                            string refClient = ligne.Substring(cptChamps, 20).Trim(); cptChamps += 20;
                            string nomClient = ligne.Substring(cptChamps, 35).Trim(); cptChamps += 35;
                            // A stored reference matches with or without the check digit: for card
                            // number 12345 and digit 7, both "123457" and "12345" are accepted.
                            // The first match wins.
                            if (refClient == cbClient + clef || refClient == cbClient)
                            {
                                this.desiLabel.Text = Translate.Hello + "\r\n" + nomClient + "\r\n\r\n" + Translate.YourCardContain;
                                // The balance is shown as sent, followed by the points word when
                                // MT_POINT is non-zero or by " €" otherwise.
                                this.prixLabel.Text = ligne.Substring(cptChamps, 11).Trim(); 
                                if(MT_POINT != 0)
                                    this.prixLabel.Text += ' ' + Translate.Points;
                                else
                                    this.prixLabel.Text += " €";
                                cptChamps += 11;

                                formatWindow(WindowType.Client);

                                LogScan(cb + clef, false, refClient, nomClient);

                                trouve = true;
                                break;
                            }
                        }

                        // When no row matches, the card-not-found screen is shown and the scan is
                        // logged with an empty reference and name.
                        if (!trouve)
                        {
                            formatWindow(WindowType.ClientNonTrouve);
                            LogScan(cb + clef, false, "", "");
                        }                      
                    }
                    catch (Exception ex)
                    {
                        // A service error containing "[2] AUCUN ELEMENT SELECTIONNE" is handled as
                        // card not found. Any other error is logged with code 3 and the welcome
                        // screen returns.
                        if (ex.Message.Contains("[2] AUCUN ELEMENT SELECTIONNE"))
                        {
                            formatWindow(WindowType.ClientNonTrouve);
                            LogScan(cb + clef, false, "", "");
                        }
                        else
                        {
                            Tools.LogError(3, "Recherche client code à barre : '" + this.PREF_CLI + cb + "'. Message:" + ex.Message);
                            formatWindow(WindowType.Accueil);
                        }
                    }
                }
                else
                {
                    // Article branch: the wait screen is drawn at once, since the lookup below
                    // blocks the UI thread.
                    this.accueilLabel.Text = Translate.WeAreLookingForArticleInformation;
                    formatWindow(WindowType.Information);
                    this.Refresh();

                    // Cleared so extra text from the previous article cannot reach the info
                    // screen.
                    this.infoLabel.Text = "";
                    string photo = "";

                    try
                    {
                        // The price tags follow PRIU_BAS and PrixTTC. For level 1 TTC they are
                        // "[PV1UTTC]" for the current price and "[PV1UTTCO]" for the price
                        // compared against it; for HT they are "[PV1U HT]" and "[PV1U HTO]".
                        string prixU = "[PV" + PRIU_BAS + "UTTC]";
                        string prixUO = "[PV" + PRIU_BAS + "UTTCO]";
                        string prixUKg = "[PUNVTTC]";
                        string suffixePrix = " € TTC";
                        if (!PrixTTC)
                        {
                            suffixePrix = " € HT";
                            prixU = "[PV" + PRIU_BAS + "U HT]";
                            prixUO = "[PV" + PRIU_BAS + "U HTO]";
                            prixUKg = "[PUNV.HT]";
                        }

                        // Each optional column is chosen by a 1-based index into EditsArticle. An
                        // index of 0 leaves the tag empty, which adds no column width and yields
                        // empty text for that label.
                        string champRef = "";
                        if (eBorne.WebService.Server.ChampsRefAffichee > 0)
                            champRef = EditsArticle[eBorne.WebService.Server.ChampsRefAffichee - 1];
                        string promo = "";
                        if (eBorne.WebService.Server.ChampsPromo > 0)
                            promo = EditsArticle[eBorne.WebService.Server.ChampsPromo - 1];
                        string info = "";
                        if (eBorne.WebService.Server.ChampsInfo > 0)
                            info = EditsArticle[eBorne.WebService.Server.ChampsInfo - 1];
                        string photoBdd = "";
                        if (eBorne.WebService.Server.ChampsPhoto > 0)
                            photoBdd = EditsArticle[eBorne.WebService.Server.ChampsPhoto - 1];
                        string champCb = "";
                        if (eBorne.WebService.Server.ChampsCb > 0)
                        {
                            // The code tag is rebuilt 15 characters wider and ending in ".asci]".
                            // For "[REF ARTICLE......]" (19 characters) the steps give 34
                            // characters, and that is the width read for the code column.
                            champCb = EditsArticle[eBorne.WebService.Server.ChampsCb - 1];
                            champCb = champCb.Substring(0, champCb.Length-1) + "...............]";
                            champCb = champCb.Substring(0, champCb.Length - 1 - 5);
                            champCb = champCb + ".asci]";
                        }
                        string champVisible = "";
                        if (eBorne.WebService.Server.ChampsVisible > 0)
                        {
                            champVisible = EditsArticle[eBorne.WebService.Server.ChampsVisible - 1];
                            champVisible = champVisible.Substring(0, champVisible.Length - 1) + "...............]";
                            champVisible = champVisible.Substring(0, champVisible.Length - 1 - 5);
                            champVisible = champVisible + ".asci]";
                        }

                        // The order of the tags here is the column order read below: code,
                        // reference, visibility, designation (50), price (9), compared price (10),
                        // volume (8), unit (9), unit price (9), stock (9), then promo, info and
                        // photo at their tag widths.
                        string fields = champCb + champRef + champVisible + "[DESIGNATION ARTICLE.............................]" 
                            + prixU + prixUO + "[VOLUME][UNITE V]" + prixUKg + "[QTE STO]" + promo + info + photoBdd;


                        string clientCb = "WSMUL_GEN=" + eBorne.WebService.Server.ChampsCb + ";";
                        eBorne.WebService.Interfaces.methodHandle ar = Server.PrepareMethod(10000);
                        // The filter joins the code field's index, "=", the scanned code and "*".
                        string resultSql = eBorne.WebService.Server.getArticlesNow(ref ar, clientCb, fields, 0, 1, eBorne.WebService.Server.ChampsCb + "=" + cb + "*");
                        // As in the card branch, the first segment is skipped and each later one
                        // is one candidate row.
                        string[] lignes = resultSql.Split('\r');

                        bool trouve = false;
                        string refCheck = "";
                        for (int i = 1; i < lignes.Length; i++)
                        {
                            // Trimmed and padded for the same reasons as the client rows.
                            string ligne = lignes[i].Trim().PadRight(fields.Length, ' ');
                            int cptChamps = 0;
                            refCheck = ligne.Substring(cptChamps, champCb.Length).Trim(); cptChamps += champCb.Length;

                            bool Found = false;
                        
                            // Si DEC_TYP est accédé et qu'il y a + d'infos sur le code barre en cours de traitement on gère si code barre évaluable sur 12 ou 7 caractère et que le reste est la clef 
                            if (type == Symbol.Barcode.DecoderTypes.EAN13) {
                                // && binds tighter than ||, so a 13-character stored code must
                                // equal code plus check digit and a 12-character one must equal
                                // the code; other symbologies need an exact match.
                                if (refCheck.Length == 13 && refCheck == cb + clef || refCheck.Length == 12 && refCheck == cb)
                                    Found = true;
                            } else if (type == Symbol.Barcode.DecoderTypes.EAN8) {
                                if (refCheck.Length == 8 && refCheck == cb + clef || refCheck.Length == 7 && refCheck == cb)
                                    Found = true;
                            
                            } else {
                                if (refCheck == cb)
                                    Found = true;
                            }
                            if (Found) {
                                this.refLabel.Text = ligne.Substring(cptChamps, champRef.Length).Trim(); cptChamps += champRef.Length;

                                // Visible en vente comptoir
                                if (ligne.Substring(cptChamps, champVisible.Length).Trim().ToUpper() == "NON")
                                    break;
                                cptChamps += champVisible.Length;

                                string designation = ligne.Substring(cptChamps, 50).Trim(); 
                                // A designation containing " (" followed later by ")" makes the
                                // part before " (" a new code. It is rescanned with no symbology,
                                // so an exact match is needed, and the nested call does its own
                                // display, logging and reader restart before this call returns.
                                int pos = designation.IndexOf(" (");
                                int posClef = designation.IndexOf(")");
                                if (pos >= 0 && posClef > pos)
                                {
                                    // Si le code barre n'est pas géré on recherche avec le code cb court
                                    OnScan(designation.Substring(0,pos), Symbol.Barcode.DecoderTypes.NONE);
                                    return;
                                }
                                this.desiLabel.Text = designation; cptChamps += 50;
                                // The 9-character price is shown as sent, followed by the TTC or
                                // HT suffix.
                                string prix = ligne.Substring(cptChamps, 9).Trim(); 
                                this.prixLabel.Text = prix + suffixePrix; cptChamps += 9;
                                // When the compared price differs from the price, the "before"
                                // label shows it; an equal price clears the label, which also
                                // collapses its row in the Article layout.
                                decimal prixOri = Extends.ToDecimal(ligne.Substring(cptChamps, 10).Trim());
                                cptChamps += 10;
                                if (prixOri != Extends.ToDecimal(prix))
                                    this.prixOriLabel.Text = Translate.PriceBefore + " " + prixOri + suffixePrix;
                                else
                                    this.prixOriLabel.Text = "";

                                string prixVol = ligne.Substring(cptChamps, 8).Trim(); cptChamps += 8;
                                string prixVolU = ligne.Substring(cptChamps, 9).Trim(); cptChamps += 9;
                                string prixVolUKg = ligne.Substring(cptChamps, 9).Trim();
                                // The unit-price line is shown only when a unit is given and the
                                // server's unit price is non-zero.
                                if (prixVolU != "" && Extends.ToDecimal(prixVolUKg) != 0)
                                {
                                    if (Extends.ToDecimal(prix) != prixOri)
                                    {
                                        // Recalculer le prixVolUKg car le prix a une réduction
                                        int decim = 0;
                                        // The rounding precision is the number of digits after '.'
                                        // in the server's unit price: "12.00" has length 5 and '.'
                                        // at index 2, giving 2 decimals.
                                        if (prixVolUKg.IndexOf('.') >= 0)
                                            decim = prixVolUKg.Length - prixVolUKg.IndexOf('.') - 1;
                                        // For a discounted price the unit price is recomputed as
                                        // price / volume, e.g. "5.00" / "0.5" = 10.00, so it
                                        // matches the reduced price.
                                        decimal prixUKgCalcule = Math.Round(Extends.ToDecimal(prix) / Extends.ToDecimal(prixVol), decim);
                                        prixVolUKg = Extends.ToStr(prixUKgCalcule);
                                    }

                                    this.prixKgLabel.Text = prixVolUKg + suffixePrix + "/" + prixVolU;
                                }
                                else
                                    this.prixKgLabel.Text = "";
                                // The offset moves past the unit-price column here, because that
                                // column was read without advancing it.
                                cptChamps += 9;

                                string stock = ligne.Substring(cptChamps, 9).Trim(); cptChamps += 9;

                                // With the stock option on and a stock value present, the stock is
                                // shown alone or added after the unit price.
                                if (Server.Stock && stock != "")
                                {
                                    if (prixKgLabel.Text == "")
                                        this.prixKgLabel.Text = stock + " " + Translate.InStock;
                                    else
                                        this.prixKgLabel.Text += " - " + stock + " " + Translate.InStock;
                                    
                                }

                                // The promo column is used only for a discounted article. When
                                // that gives nothing, the info column fills the banner.
                                this.promoLabel.Text = "";
                                if (Extends.ToDecimal(prix) != prixOri)
                                    this.promoLabel.Text = ligne.Substring(cptChamps, promo.Length).Trim();
                                cptChamps += promo.Length;
                                // The second statement on this line is outside the if, so the
                                // offset always moves past the info column before the photo column
                                // is read.
                                if (this.promoLabel.Text == "")
                                    this.promoLabel.Text = ligne.Substring(cptChamps, info.Length).Trim(); cptChamps += info.Length;
                                photo = ligne.Substring(cptChamps, photoBdd.Length).Trim(); cptChamps += photoBdd.Length;

                                // A non-empty photo name reserves the picture column and starts
                                // the download after the reader restarts.
                                if (photo != "")
                                    chargePhotoAsync = true;

                                // Called after every label is filled, because the layout depends
                                // on the compared-price and promo texts.
                                formatWindow(WindowType.Article);

                                LogScan(cb + clef, true, refLabel.Text, desiLabel.Text);

                                trouve = true;
                                break;
                            }
                        }

                        // Charger Texte supplémentaire si besoin - F2
                        if (eBorne.WebService.Server.F2)
                        {
                            // Extra text is fetched only for a found article, by re-querying
                            // EXP_TEXTE with the matched stored code followed by a space.
                            if (trouve)
                            {
                                try
                                {
                                    ar = Server.PrepareMethod(10000);
                                    string clientCb1 = "";
                                    string fields1 = "EXP_TEXTE";
                                    // Errors from this second query, including a missing info
                                    // image, are swallowed, so the article screen stays as built
                                    // above.
                                    resultSql = eBorne.WebService.Server.getArticlesNow(ref ar, clientCb1, fields1, 0, 1, eBorne.WebService.Server.ChampsCb + "=" + refCheck + " ");
                                    lignes = resultSql.Split('\r');
                                    if (lignes.Length > 1)
                                    {
                                        int  cptChamps = 0;
                                        string ligneInfo = lignes[1];

                                        // The text column starts after the first two ';' of the
                                        // first row. For "A;B;text" the offsets are 2 and then 2
                                        // more, so column 4 holds "text". That offset is applied
                                        // to every row, and a row shorter than it adds a blank
                                        // line.
                                        int posSeparateur = ligneInfo.IndexOf(';');
                                        if (posSeparateur >= 0)
                                        {
                                            cptChamps += posSeparateur + 1;
                                            ligneInfo = ligneInfo.Substring(posSeparateur + 1);
                                        }
                                        posSeparateur = ligneInfo.IndexOf(';');
                                        if (posSeparateur >= 0)
                                            cptChamps += posSeparateur + 1;

                                        // Pas besoin de récup d'autres champs
                                        if (cptChamps > 0)
                                        {
                                            // With no ';' in the first row the offset stays 0 and
                                            // no extra text is collected.
                                            for (int i = 1; i < lignes.Length; i++)
                                            {
                                                if (cptChamps < lignes[i].Length)
                                                {
                                                    this.infoLabel.Text = this.infoLabel.Text + lignes[i].Substring(cptChamps).Trim() + "\r\n";
                                                }
                                                else
                                                    this.infoLabel.Text = this.infoLabel.Text + "\r\n";
                                            }

                                            // The info button appears only when some text was
                                            // gathered. Its image is loaded once and scaled to the
                                            // size the Article layout gave the button.
                                            if (this.infoLabel.Text != "")
                                            {
                                                if (infoButton.Image == null)
                                                    if (File.Exists(Tools.getPathOfApp() + "\\Ressources\\info.jpg"))
                                                    {
                                                        StreamReader reader = new StreamReader(Tools.getPathOfApp() + "\\Ressources\\info.jpg");
                                                        Bitmap bm = ScaleImage(new Bitmap(reader.BaseStream), infoButton.Width, infoButton.Height);
                                                        infoButton.Image = bm;
                                                        reader.Close();
                                                    }
                                                infoButton.Visible = true;
                                            }
                                        }
                                    }

                                }
                                catch
                                {
                                }
                            }
                        }



                        // No matching or visible row: not-found screen, logged with an empty
                        // reference.
                        if (!trouve)
                        {
                            formatWindow(WindowType.ArticleNonTrouve);
                            LogScan(cb + clef, true, "", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Same error split as the card branch; other errors are logged with code
                        // 4.
                        if (ex.Message.Contains("[2] AUCUN ELEMENT SELECTIONNE"))
                        {
                            formatWindow(WindowType.ArticleNonTrouve);
                            LogScan(cb + clef, true, "", "");
                        }
                        else
                        {
                            Tools.LogError(4, "Recherche article code à barre : '" + cb + "'. Message:" + ex.Message);
                            formatWindow(WindowType.Accueil);
                        }
                    }

                    // The result is drawn and the reader restarted before the photo request, so
                    // scanning resumes while the photo loads.
                    this.Refresh();

                    // The status notification detached at the start of OnScan is attached again
                    // along with the restart.
                    if (isReaderInitiated)
                    {
                        isReading = true;
       
                        scanner.isBackground = false;
                        scanner.StartRead(true);
                        scanner.AttachStatusNotify(myStatusNotifyHandler);
                    }

                    // Photo asynchrone
                    if (photo != "")
                    {
                        try
                        {
                            // The callback runs when the download completes and finds the call
                            // handle through the fileGet field set just below.
                            AsyncCallback GetPhoto_delegate = new AsyncCallback(GetPhoto_Callback);
                            state = new State();

                            // Each new photo request replaces the handle, so a callback for an
                            // earlier request ends its call through the newest handle.
                            fileGet = Server.PrepareMethod(10000);// Charger en 10 Secondes max
                            Server.getFileAsync(ref fileGet, "Photo" + "\\" + photo, GetPhoto_delegate, state);

                            byte[] fileContents = Server.getFile("Photo" + "\\" + photo);
                        }
                        catch (Exception ex)
                        {
                            // Pas de photo trouvée
                            if (!ex.Message.Contains("[1] FICHIER"))
                                Tools.LogError(5, "Erreur chargement photo article '" + this.desiLabel.Text + "'. Message:" + ex.Message);
                        }

                        
                        
                    }
                }

                // This restart serves the card branch and empty-result paths. After the article
                // branch isReading is already true, so only the flag on scanner is reset here.
                if (isReaderInitiated)
                {
                    scanner.isBackground = false;
                    if (!isReading)
                    {
                        isReading = true;

                        scanner.StartRead(true);
                        scanner.AttachStatusNotify(myStatusNotifyHandler);
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for the photo download. It decodes the bytes, scales them to the
        /// size saved by the Article layout and hands the bitmap to GetPhoto_Method through Invoke.
        /// </summary>
        private void GetPhoto_Callback(IAsyncResult ar)
        {
            // A photo arriving after the screen has moved on is dropped without being decoded.
            if (typeWindow == WindowType.Article || typeWindow == WindowType.Info)
            {
                try
                {
                    System.IO.Stream ms = new System.IO.MemoryStream(fileGet.EndGetFile(ar));
                    Bitmap original = new Bitmap(ms);
                    // The original bitmap and the stream are released once the scaled copy exists.
                    // Any decode error is logged with code 13 and the picture stays empty.
                    Bitmap bmpScale = ScaleImage(original, imageWidth, imageHeight);
                    original.Dispose();
                    ms.Close();
                    // Il faut utitliser Invoke pour inter-agir avec le process principal
                    this.Invoke(this.GetPhoto_Delegate, new object[] { bmpScale });
                }
                catch (Exception ex)
                {
                    Tools.LogError(13, "Affichage photo. Message:" + ex.Message);
                }                
            }
        }

        /// <summary>
        /// The screen is checked again on the UI thread, since it may have changed between the
        /// callback and this invoked call.
        /// </summary>
        private void GetPhoto_Method(Bitmap photo)
        {
            if (typeWindow == WindowType.Article || typeWindow == WindowType.Info)
            {
                picture.Image = photo;
            }
        }

        /// <summary>
        /// Sends one line per scan to the statistics file configured in Server.FichStat. Nothing is
        /// sent when that name is empty, and send errors are ignored.
        /// </summary>
        private void LogScan(string cb, bool article, string codeRef, string designationNom)
        {
            if (eBorne.WebService.Server.FichStat != "")
            {
                try
                {

                    // Récupére informations
                    string texte = "";
                    // The line is date;hour:minute;code;ARTICLE or CLIENT;reference;name, with
                    // hour and minute formatted by Extends.ToStr with width argument 2; not-found
                    // scans leave the last two fields empty.
                    if (article)
                        texte = Extends.ToShortDateStr(System.DateTime.Now) + ';' + Extends.ToStr(System.DateTime.Now.Hour, 2) + ':' + Extends.ToStr(System.DateTime.Now.Minute, 2) + ';' + cb + ";ARTICLE;" + codeRef + ';' + designationNom;
                    else
                        texte = Extends.ToShortDateStr(System.DateTime.Now) + ';' + Extends.ToStr(System.DateTime.Now.Hour, 2) + ':' + Extends.ToStr(System.DateTime.Now.Minute, 2) + ';' + cb + ";CLIENT;" + codeRef + ';' + designationNom;

                    eBorne.WebService.Server.fileSendNow(eBorne.WebService.Server.FichStat, texte, 2);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns a copy of image scaled to fit inside maxWidth by maxHeight with its aspect ratio
        /// kept; smaller images are enlarged. The input image is left to the caller.
        /// </summary>
        public Bitmap ScaleImage(System.Drawing.Image image, int maxWidth, int maxHeight)
        {
            double ratioX = (double)maxWidth / image.Width;
            double ratioY = (double)maxHeight / image.Height;
            // The smaller ratio sets both sides: 400x300 into 200x240 gives ratios 0.5 and 0.8, so
            // 0.5 and a 200x150 result.
            double ratio = Math.Min(ratioX, ratioY);

            int newWidth = (int)(image.Width * ratio);
            int newHeight = (int)(image.Height * ratio);

            // The scaled image starts at the top-left of its own bitmap; the picture box's
            // CenterImage mode centres it on screen.
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            using (Graphics g = Graphics.FromImage(newImage))
                g.DrawImage(image, new System.Drawing.Rectangle(0, 0, newWidth, newHeight),
                    new System.Drawing.Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);

            Bitmap destination = new Bitmap(newImage);

            newImage.Dispose();

            return destination;
        }

        #endregion

        # region "Affichage Mot de passe"
        /// <summary>
        /// Opens the full-screen password keypad, pauses the reader and starts the 10 s inactivity
        /// timer; disabling then enabling the timer restarts its countdown.
        /// </summary>
        private void ShowPassword()
        {
            this.timerPassword.Enabled = false;
            this.timerPassword.Enabled = true;

            if (this.isReaderInitiated)
            {
                isReading = false;
                scanner.StopRead();
            }

            // A new keypad is built every time, and each path that closes it disposes it and
            // clears the field.
            this.keyPad = new eBorne.Controls.KeyPad();
            this.keyPad.Bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            this.keyPad.FormatControl();
            this.keyPad.onCancel += new KeyPad.onCancelHandler(keyPad_onCancel);
            this.keyPad.onValid += new KeyPad.onValidHandler(keyPad_onValid);
            this.keyPad.onTouch += new KeyPad.onTouchHandler(keyPad_onTouch);
            this.Controls.Add(this.keyPad);
            this.keyPad.BringToFront();
        }

        /// <summary>
        /// Every key touch restarts the 10 s countdown, so the keypad closes only after 10 s
        /// without input.
        /// </summary>
        void keyPad_onTouch()
        {
            this.timerPassword.Enabled = false;
            this.timerPassword.Enabled = true;
        }

        /// <summary>
        /// Closes the keypad without checking it and restarts the reader.
        /// </summary>
        void keyPad_onCancel()
        {
            this.timerPassword.Enabled = false;
            this.Controls.Remove(keyPad);
            keyPad.Dispose();
            this.keyPad = null;
            // Under Mono the focus stays with the disposed keypad's key: take it back to get the keys.
            this.Focus();

            // Reading resumes only when a reader was initialised, with isReading set first so the
            // handlers restart it after timeouts.
            if (this.isReaderInitiated)
            {
                isReading = true;
                this.scanner.StartRead(true);
            }
        }

        /// <summary>
        /// Checks the typed value against the configured security password. On success it opens
        /// Settings and releases the scanner; on failure it clears the entry and restarts the
        /// countdown.
        /// </summary>
        void keyPad_onValid()
        {
            // Plain string comparison of the whole entry with Server.SecurityPassword.
            if (keyPad.value == eBorne.WebService.Server.SecurityPassword)
            {
                this.timerPassword.Enabled = false;
                this.timerReloadImages.Enabled = false;
                this.loading.ShowSimple();

                // Afficher la fenêtre des settings
                if (constantes.settingsFrm == null)
                    constantes.settingsFrm = new Settings();

                // Settings is created once and kept in constantes.settingsFrm. Its labels and
                // fields are refreshed each time it is shown, and Main_GotFocus and
                // timerImages_Tick check that field.
                constantes.settingsFrm.LoadLabels();
                constantes.settingsFrm.remplit_form();
                constantes.settingsFrm.Show();


                loading.HideLoading();

                // Both notifications are detached and the reader terminated, not just paused,
                // while Settings is open.
                if (this.isReaderInitiated)
                {
                    if (isReading)
                    {
                        isReading = false;
                        scanner.StopRead();
                    }
                    scanner.DetachStatusNotify();
                    scanner.DetachReadNotify();
                    scanner.TermReader();
                }

                this.Controls.Remove(keyPad);
                keyPad.Dispose();
                this.keyPad = null;
                constantes.settingsFrm.Focus();

            }
            else
            {
                // A wrong password keeps the keypad open with an empty entry and a fresh 10 s
                // countdown.
                this.timerPassword.Enabled = false;
                this.timerPassword.Enabled = true;
                this.keyPad.valueLabel.Text = "";
                this.keyPad.value = "";
            }
        }
        #endregion

        /// <summary>
        /// Fires after the per-screen delay set by formatWindow and shows the welcome screen;
        /// formatWindow(Accueil) stops this timer, so it fires only once per screen.
        /// </summary>
        private void timerAccueil_Tick(object sender, System.EventArgs e)
        {
            if (needToReloadImages)
                this.timerReloadImages_Tick(null, null);

            formatWindow(WindowType.Accueil);
        }

        private void Main_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Close Activity correctly
            if (isReaderInitiated)
            {
                try
                {
                    // Ferme les éléments du scanner
                    if (isReading)
                        scanner.StopRead();
                    // Both notifications are detached before TermReader; errors while releasing
                    // the reader are ignored so closing continues.
                    scanner.DetachStatusNotify();
                    scanner.DetachReadNotify();
                    scanner.TermReader();
                }
                catch
                {
                }
            }
            // The task bar hidden at start-up is shown again before the application exits.
            Tools.ShowTaskBar();
            // Outside Windows CE, Application.Exit raises Closing again: unhook first.
            this.Closing -= new System.ComponentModel.CancelEventHandler(this.Main_Closing);
            Application.Exit();

        }

        /// <summary>
        /// While Settings exists it gets the focus back, so it stays in front; otherwise the task
        /// bar is hidden again.
        /// </summary>
        void Main_GotFocus(object sender, System.EventArgs e)
        {
            if (constantes.settingsFrm != null)
                constantes.settingsFrm.Focus();
            else
                Tools.HideTaskBar();
        }

        #region Info
        /// <summary>
        /// Shows the extra article text. Switching from Article to Info keeps the photo.
        /// </summary>
        private void infoButton_Click(object sender, System.EventArgs e)
        {
            formatWindow(WindowType.Info);
        }

        /// <summary>
        /// Rebuilds the Article layout with the labels and photo flag left from the last scan,
        /// which also restarts its 10 s timer, and shows the info button again.
        /// </summary>
        private void closeInfoButton_Click(object sender, System.EventArgs e)
        {
            formatWindow(WindowType.Article);
            this.infoButton.Visible = true;
        }
        #endregion

        #region "Password"

        /// <summary>
        /// After 10 s without keypad input the keypad is removed, the reader restarted and this
        /// timer stopped, so it fires once.
        /// </summary>
        private void timerPassword_Tick(object sender, System.EventArgs e)
        {
            if (this.keyPad != null)
            {
                this.Controls.Remove(keyPad);
                keyPad.Dispose();
                this.keyPad = null;
                // Under Mono the focus stays with the disposed keypad's key: take it back to get the keys.
                this.Focus();
            }
            // Reading restarts only when a reader was initialised, with isReading set before
            // StartRead.
            if (isReaderInitiated)
            {
                isReading = true;
                scanner.StartRead(true);
            }
            this.timerPassword.Enabled = false;
        }

        /// <summary>
        /// Tracks the three hardware keys used for the password gesture: Down as left, Enter as
        /// middle and Up as right.
        /// </summary>
        private void Main_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Down on an article screen opens the info text when the F2 option is on.
                case Keys.Down:
                    this.LeftButtonPressed = true;
                    if (typeWindow == WindowType.Article && eBorne.WebService.Server.F2)
                        infoButton_Click(sender, null);
                    break;

                case Keys.Enter:
                    this.MiddleButtonPressed = true;
                    break;
                case Keys.Up:
                    this.RightButtonPressed = true;
                    if (typeWindow == WindowType.Info)
                        closeInfoButton_Click(sender, null);
                    break;

            }

        }

        /// <summary>
        /// Clears the key states. Up also closes the info screen when Info is still shown at key
        /// release.
        /// </summary>
        private void Main_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    this.LeftButtonPressed = false;
                    break;

                case Keys.Enter:
                    this.MiddleButtonPressed = false;
                    break;

                case Keys.Up:
                    this.RightButtonPressed = false;
                    if (typeWindow == WindowType.Info)
                        closeInfoButton_Click(sender, null);
                    break;
            }
        }

        /// <summary>
        /// A tap on the picture opens the keypad only while Enter and Up are held and Down is not.
        /// </summary>
        private void picture_Click(object sender, System.EventArgs e)
        {
            if (!LeftButtonPressed && MiddleButtonPressed && RightButtonPressed)
                ShowPassword();
        }

        #endregion

        #region "Images"

        /// <summary>
        /// Syncs the local images folder with the server folder for *.JPG. Local files missing on
        /// the server are deleted, files of a different size are fetched again and new server files
        /// are downloaded. The sorted local list is then rebuilt and the welcome screen shown.
        /// </summary>
        private void timerReloadImages_Tick(object sender, System.EventArgs e)
        {
            // A call during a running sync returns at once.
            if (this.reloadingImages)
                return;

            // On an article, client, info or message screen the sync is only flagged, so the shown
            // screen is not replaced.
            if (typeWindow != WindowType.Accueil && typeWindow != WindowType.Information)
            {
                needToReloadImages = true;
                return;
            }

            this.needToReloadImages = false;
            reloadingImages = true;

            // Vérification d'existence du folder picture
            if (!Directory.Exists(Tools.getPathOfApp() + "\\images"))
            {
                try
                {
                    // A failure to create the folder is ignored here; the listing below then
                    // fails, and the catch ends the sync.
                    Directory.CreateDirectory(Tools.getPathOfApp() + "\\images");
                }
                catch
                {
                }
            }

            try
            {
                // The server listing is read before the local one, so each local file can be
                // compared with it by exact name.
                Server.FileInfo[] imagesNew = eBorne.WebService.Server.existFile(eBorne.WebService.Server.DossierImages + "\\*.JPG");

                // Récupère la liste des images
                DirectoryInfo dinfo = new DirectoryInfo(Tools.getPathOfApp() + "\\images");
                FileInfo[] imagesTabTmp = dinfo.GetFiles();

                //Effacer les photos non renvoyées
                foreach (FileInfo OldFile in imagesTabTmp)
                {
                    Server.FileInfo existe = null;
                    for (int i = 0; i < imagesNew.Length; i++)
                    {
                        if (imagesNew[i].Name == OldFile.Name)
                        {
                            existe = imagesNew[i];
                            break;
                        }
                    }

                    // Only a size difference triggers a new download of a file already present
                    // locally.
                    if (existe != null)
                    {
                        if(existe.Size != OldFile.Length)
                        {
                            // Récupère fichier si dispo
                            byte[] fileContents = Server.getFile(eBorne.WebService.Server.DossierImages + "\\" + existe.Name);
                            if (fileContents.Length > 0)
                            {
                                // Créer fichier
                                System.IO.FileStream writeStream = new FileStream(Tools.getPathOfApp() + "\\images\\" + existe.Name, FileMode.Create);
                                writeStream.Write(fileContents, 0, fileContents.Length);
                                writeStream.Close();
                            } 
                        }
                    }
                    else
                        File.Delete(Tools.getPathOfApp() + "\\images\\" + OldFile.Name);
                }

                // re-lit la liste des photos
                for (int i = 0; i < imagesNew.Length; i++)
                {
                    // Server files not yet on disk are downloaded; an empty download creates no
                    // file.
                    if (!File.Exists(Tools.getPathOfApp() + "\\images\\" + imagesNew[i].Name))
                    {
                        // Récupère fichier si dispo
                        byte[] fileContents = Server.getFile(eBorne.WebService.Server.DossierImages + "\\" + imagesNew[i].Name);
                        if (fileContents.Length > 0)
                        {
                            // Créer fichier
                            System.IO.FileStream writeStream = new FileStream(Tools.getPathOfApp() + "\\images\\" + imagesNew[i].Name, FileMode.Create);
                            writeStream.Write(fileContents, 0, fileContents.Length);
                            writeStream.Close();
                        }
                    }
                }

                // Recharge nouvelle liste à afficher
                this.imagesAccueil.Clear();
                // The list is rebuilt from the folder's actual contents, not from the server
                // listing, so only files really written are shown.
                imagesTabTmp = dinfo.GetFiles();
                foreach (FileInfo file in imagesTabTmp)
                {
                    if(file.Name != null)
                        this.imagesAccueil.Add(file.Name);
                }
                // Slides are sorted by name so the show order is stable between syncs.
                this.imagesAccueil.Sort();
            }
            catch
            {
            }

           
            // An exception anywhere above ends the sync silently, and the flag is cleared and the
            // welcome screen shown in every case.
            reloadingImages = false;

            // The welcome layout restarts the slideshow at the first image of the new list.
            formatWindow(WindowType.Accueil);
            this.Refresh();
        }

        /// <summary>
        /// Shows the next welcome slide. A null sender marks a direct call from formatWindow, which
        /// must load a slide even though typeWindow still holds the previous screen.
        /// </summary>
        private void timerImages_Tick(object sender, System.EventArgs e)
        {
            if (constantes.settingsFrm == null)
                Tools.HideTaskBar();

            // Timer ticks do nothing outside the welcome screen, while Settings is open, during a
            // sync or with no images.
            if (typeWindow ==  WindowType.Accueil || sender == null)
            {
                if (constantes.settingsFrm == null && !reloadingImages && this.imagesAccueil.Count > 0)
                {
                    // The timer is stopped while a slide loads and started again afterwards, so a
                    // slow decode cannot overlap the next tick.
                    this.timerImages.Enabled = false;
                    int imageToShowed = lastImageShowed + 1;
                    // The index wraps: with 3 images, after index 2 comes 0.
                    if (imageToShowed >= this.imagesAccueil.Count)
                        imageToShowed = 0;

                    // With a single image the index does not change, so the file is read again
                    // only when the picture is empty.
                    if (imageToShowed != this.lastImageShowed || this.picture.Image == null)
                    {
                        try
                        {
                            StreamReader reader = new StreamReader(Tools.getPathOfApp() + "\\images\\" + this.imagesAccueil[imageToShowed]);
                            Bitmap bm = new Bitmap(reader.BaseStream);
                            // The previous slide is disposed only after the new bitmap has loaded;
                            // a load error keeps the old slide and is ignored.
                            if (this.picture.Image != null)
                                this.picture.Image.Dispose();
                            this.picture.Image = bm;
                            reader.Close();
                            this.picture.Refresh();
                        }
                        catch
                        {
                        }
                    }
                    // The index advances even when loading failed, so an unreadable file is
                    // skipped on the next tick.
                    this.lastImageShowed = imageToShowed;
                    this.timerImages.Enabled = true;
                }
            }
        }

        #endregion
    }
}
