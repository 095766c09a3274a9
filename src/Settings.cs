/*
 * The technician's settings screen, opened by Main behind the security code. One control per
 * setting of params.txt, each named after the key it holds (the Server member, or ADRESSE_MG):
 * remplit_form fills them from Server, the save button writes them back to params.txt, Tester
 * saves, reads the file again and runs the connection test, and closing hands back to the main
 * window, which connects again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using eBorne.Outils;
using eBorne.WebService;

namespace eBorne
{
    public class Settings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Field numbers offered while the server's field names are unknown: as many as the
        /// article fields that Main knows.
        /// </summary>
        private const int NB_CHAMPS = 65;

        private System.ComponentModel.IContainer components = null;
        private Panel panel;
        /// <summary>
        /// Each setting control's Name is the Server field it holds, except ADRESSE_MG, which maps
        /// to constantes.ADRESSE_MG. If a control and its field stop matching, remplit_form skips
        /// that control and isConfigured ignores its line.
        /// </summary>
        private TextBox ADRESSE_MG;
        private TextBox user;
        private TextBox password;
        private TextBox SecurityPassword;
        private ComboBox ChampsCb;
        private ComboBox ChampsRefAffichee;
        private ComboBox ChampsVisible;
        private ComboBox ChampsPromo;
        private ComboBox ChampsInfo;
        private ComboBox ChampsPhoto;
        private CheckBox F2;
        private CheckBox Stock;
        private CheckBox Bip;
        private ComboBox ForcePrix;
        private TextBox DossierImages;
        private TextBox DelaiImages;
        private TextBox ActualisationImages;
        private TextBox FichStat;
        public Button btServer_test;
        private Button btSave;
        private Button btClose;

        public Settings()
        {
            InitializeComponent();
            Tools.formToWMVersion(this);
            this.WindowState = FormWindowState.Normal;
            this.Bounds = Screen.PrimaryScreen.Bounds;

            // One row a setting: its caption on the left, its control on the right; the buttons
            // below the panel.
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            // Worked for a 240 by 320 screen: captions span x 4 to 84, controls start at x 88 and
            // are 132 wide, and the panel is 286 high. The buttons sit at y 290, and the 18 rows
            // need 472 pixels, so the panel scrolls.
            int rowHeight = 26;
            int buttonWidth = bounds.Width / 3;
            panel.SetBounds(0, 0, bounds.Width, bounds.Height - rowHeight - 8);
            // This order sets both the row order and the order of panel.Controls, which is the
            // order in which Save writes params.txt.
            Control[] settings = { ADRESSE_MG, user, password, SecurityPassword, ChampsCb, ChampsRefAffichee, ChampsVisible,
                                   ChampsPromo, ChampsInfo, ChampsPhoto, F2, Stock, Bip, ForcePrix, DossierImages,
                                   DelaiImages, ActualisationImages, FichStat };
            for (int i = 0; i < settings.Length; i++)
            {
                Label caption = new Label();
                caption.Text = settings[i].Name;
                caption.SetBounds(4, 4 + i * rowHeight, bounds.Width / 3, rowHeight - 4);
                settings[i].SetBounds(bounds.Width / 3 + 8, 4 + i * rowHeight, bounds.Width * 2 / 3 - 28, rowHeight - 4);
                // The captions share panel.Controls with the settings. Their Name is never set, so
                // remplit_form finds no Server field for them, and Save, which writes only check
                // boxes, combo boxes and text boxes, passes them by.
                panel.Controls.Add(caption);
                panel.Controls.Add(settings[i]);
            }
            btServer_test.SetBounds(0, bounds.Height - rowHeight - 4, buttonWidth, rowHeight);
            btSave.SetBounds(buttonWidth, bounds.Height - rowHeight - 4, buttonWidth, rowHeight);
            btClose.SetBounds(buttonWidth * 2, bounds.Height - rowHeight - 4, buttonWidth, rowHeight);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions are set in the constructor, not here. The ForcePrix items must stay in value
        /// order, since the selected index is the value saved.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.ADRESSE_MG = new System.Windows.Forms.TextBox();
            this.user = new System.Windows.Forms.TextBox();
            this.password = new System.Windows.Forms.TextBox();
            this.SecurityPassword = new System.Windows.Forms.TextBox();
            this.ChampsCb = new System.Windows.Forms.ComboBox();
            this.ChampsRefAffichee = new System.Windows.Forms.ComboBox();
            this.ChampsVisible = new System.Windows.Forms.ComboBox();
            this.ChampsPromo = new System.Windows.Forms.ComboBox();
            this.ChampsInfo = new System.Windows.Forms.ComboBox();
            this.ChampsPhoto = new System.Windows.Forms.ComboBox();
            this.F2 = new System.Windows.Forms.CheckBox();
            this.Stock = new System.Windows.Forms.CheckBox();
            this.Bip = new System.Windows.Forms.CheckBox();
            this.ForcePrix = new System.Windows.Forms.ComboBox();
            this.DossierImages = new System.Windows.Forms.TextBox();
            this.DelaiImages = new System.Windows.Forms.TextBox();
            this.ActualisationImages = new System.Windows.Forms.TextBox();
            this.FichStat = new System.Windows.Forms.TextBox();
            this.btServer_test = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.Name = "panel";
            // 
            // text settings
            // 
            this.ADRESSE_MG.Name = "ADRESSE_MG";
            this.user.Name = "user";
            this.password.Name = "password";
            this.password.PasswordChar = '*';
            this.SecurityPassword.Name = "SecurityPassword";
            this.SecurityPassword.PasswordChar = '*';
            this.DossierImages.Name = "DossierImages";
            this.DelaiImages.Name = "DelaiImages";
            this.ActualisationImages.Name = "ActualisationImages";
            this.FichStat.Name = "FichStat";
            // 
            // field lists
            // 
            this.ChampsCb.Name = "ChampsCb";
            this.ChampsCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChampsRefAffichee.Name = "ChampsRefAffichee";
            this.ChampsRefAffichee.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChampsVisible.Name = "ChampsVisible";
            this.ChampsVisible.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChampsPromo.Name = "ChampsPromo";
            this.ChampsPromo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChampsInfo.Name = "ChampsInfo";
            this.ChampsInfo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChampsPhoto.Name = "ChampsPhoto";
            this.ChampsPhoto.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // check boxes
            // 
            this.F2.Name = "F2";
            this.F2.Text = "Texte supplémentaire";
            this.Stock.Name = "Stock";
            this.Stock.Text = "Afficher le stock";
            this.Bip.Name = "Bip";
            this.Bip.Text = "Bip au scan";
            // 
            // ForcePrix
            // 
            this.ForcePrix.Name = "ForcePrix";
            this.ForcePrix.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ForcePrix.Items.AddRange(new object[] { "0 - Selon le serveur", "1 - TTC", "2 - HT" });
            // 
            // btServer_test
            // 
            this.btServer_test.Name = "btServer_test";
            this.btServer_test.Text = "Tester";
            this.btServer_test.Click += new System.EventHandler(this.btServer_test_Click);
            // 
            // btSave
            // 
            this.btSave.Name = "btSave";
            this.btSave.Text = "Enregistrer";
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btClose
            // 
            this.btClose.Name = "btClose";
            this.btClose.Text = "Fermer";
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // Settings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.btServer_test);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btClose);
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.Text = "Paramètres";
            this.Closed += new System.EventHandler(this.Settings_Closed);
            this.ResumeLayout(false);
        }

        private ComboBox[] FieldLists
        {
            get { return new ComboBox[] { ChampsCb, ChampsRefAffichee, ChampsVisible, ChampsPromo, ChampsInfo, ChampsPhoto }; }
        }

        /// <summary>
        /// Fills the field lists: none, then each article field by number, with the name that
        /// Server.getLabels kept (the numbers alone while none are known).
        /// </summary>
        public void LoadLabels()
        {
            // The item index is the field number. With three names known, the items are "0 -
            // Aucun" and then "1 - " to "3 - " followed by each name. With none known, the list
            // runs from 0 to 65 as bare numbers.
            int count = Server.Labels.Length > 0 ? Server.Labels.Length : NB_CHAMPS;
            foreach (ComboBox list in FieldLists)
            {
                // Clearing also drops the selection, so LoadLabels must run before remplit_form.
                // On empty lists remplit_form sets index -1, which Save writes as 0.
                list.Items.Clear();
                list.Items.Add("0 - Aucun");
                for (int i = 1; i <= count; i++)
                    list.Items.Add(Server.Labels.Length > 0 ? i + " - " + Server.Labels[i - 1] : i.ToString());
            }
        }

        /// <summary>
        /// Fills every control from Server's current settings.
        /// </summary>
        public void remplit_form()
        {
            foreach (Control c in panel.Controls)
            {
                FieldInfo field = typeof(Server).GetField(c.Name);
                // ADRESSE_MG is tested before the null check because Server has no field of that
                // name. The control kind picks the cast: a check box needs a bool field and a
                // combo box an int field. Values beyond the list are clamped, e.g. ForcePrix 5
                // selects index 2.
                if (c.Name == "ADRESSE_MG")
                    c.Text = constantes.ADRESSE_MG;
                else if (field == null)
                    continue;
                else if (c is CheckBox)
                    ((CheckBox)c).Checked = (bool)field.GetValue(null);
                else if (c is ComboBox)
                    ((ComboBox)c).SelectedIndex = Math.Min((int)field.GetValue(null), ((ComboBox)c).Items.Count - 1);
                else
                    c.Text = Convert.ToString(field.GetValue(null));
            }
        }

        /// <summary>
        /// Writes every control to params.txt, one NAME=value a line.
        /// </summary>
        private void Save()
        {
            // This overwrites params.txt whole. Server's own fields change only when isConfigured
            // reads the file again.
            StreamWriter sw = new StreamWriter(Tools.getPathOfApp() + @"\params.txt", false, Encoding.Default);
            foreach (Control c in panel.Controls)
            {
                if (c is CheckBox)
                    sw.WriteLine(c.Name + "=" + (((CheckBox)c).Checked ? "1" : "0"));
                else if (c is ComboBox)
                    sw.WriteLine(c.Name + "=" + Math.Max(((ComboBox)c).SelectedIndex, 0));
                else if (c is TextBox)
                    sw.WriteLine(c.Name + "=" + c.Text.Trim());
            }
            sw.Close();
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void btServer_test_Click(object sender, EventArgs e)
        {
            // Saving first lets isConfigured reload Server from what is on screen. Its result goes
            // unused here.
            Save();
            Server.isConfigured();
            new Message(Translate.ServerConnecting, true, true);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Settings_Closed(object sender, EventArgs e)
        {
            // Main_Load is called directly with null sender and arguments.
            constantes.settingsFrm = null;
            constantes.mainFrm.Main_Load(null, null);
        }
    }
}
