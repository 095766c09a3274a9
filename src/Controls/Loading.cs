/*
 * A gold panel with one centred bold label showing Translate.PleaseWait. ShowSimple raises it
 * above its siblings, shows it and repaints it. HideLoading only hides it, so it can be shown
 * again later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eBorne.Controls
{
    /// <summary>
    /// Shows Translate.PleaseWait while the main window is busy.
    /// </summary>
    public class Loading : UserControl
    {
        private Label waitLabel;

        public Loading()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.waitLabel = new Label();
            this.SuspendLayout();
            // 
            // waitLabel
            // 
            this.waitLabel.Dock = DockStyle.Fill;
            this.waitLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            this.waitLabel.Name = "waitLabel";
            this.waitLabel.Text = Translate.PleaseWait;
            this.waitLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Loading
            // 
            this.BackColor = Color.Gold;
            this.Controls.Add(this.waitLabel);
            this.Name = "Loading";
            this.Size = new Size(122, 52);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Brings the control to the front and paints it at once.
        /// </summary>
        public void ShowSimple()
        {
            // The text is read again on each show, so the label takes the value
            // Translate.PleaseWait has now, not the value it had at construction.
            this.waitLabel.Text = Translate.PleaseWait;
            this.BringToFront();
            this.Visible = true;
            this.Refresh();
        }

        public void HideLoading()
        {
            this.Visible = false;
        }
    }
}
