/*
 * A touch keypad control that shows a display strip above a 3x3 grid of digits 1 to 9 and a bottom
 * row with cancel, 0 and validate, and it collects the digits typed. InitializeComponent builds
 * the fixed buttons and the label. FormatControl must then be called once the control has its
 * final size: it lays everything out, gives the fixed buttons int Tags and creates the digit
 * buttons. keyButton_Click acts only on int Tags. Each digit appends to value and adds an asterisk
 * to valueLabel, while cancel and validate only raise onCancel and onValid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eBorne.Controls
{
    public class KeyPad : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Button zeroButton;
        private Button validButton;
        private Button cancelButton;
        public Label valueLabel;

        public KeyPad()
        {
            InitializeComponent();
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
        /// The Tag set here is the string "0", which keyButton_Click ignores until FormatControl
        /// replaces it with the int 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.zeroButton = new Button();
            this.validButton = new Button();
            this.cancelButton = new Button();
            this.valueLabel = new Label();
            this.SuspendLayout();
            // 
            // zeroButton
            // 
            this.zeroButton.BackColor = Color.Gainsboro;
            this.zeroButton.Font = new Font("Tahoma", 20F, FontStyle.Bold);
            this.zeroButton.Location = new Point(123, 75);
            this.zeroButton.Name = "zeroButton";
            this.zeroButton.Size = new Size(75, 72);
            this.zeroButton.TabIndex = 0;
            this.zeroButton.Tag = "0";
            this.zeroButton.Text = "0";
            this.zeroButton.Click += new EventHandler(this.keyButton_Click);
            // 
            // validButton
            // 
            this.validButton.BackColor = Color.LawnGreen;
            this.validButton.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            this.validButton.ForeColor = Color.Black;
            this.validButton.Location = new Point(204, 75);
            this.validButton.Name = "validButton";
            this.validButton.Size = new Size(117, 72);
            this.validButton.TabIndex = 1;
            this.validButton.Text = "Valider";
            this.validButton.Click += new EventHandler(this.keyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = Color.Red;
            this.cancelButton.Font = new Font("Tahoma", 14F, FontStyle.Bold);
            this.cancelButton.ForeColor = Color.White;
            this.cancelButton.Location = new Point(0, 75);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(117, 72);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.Click += new EventHandler(this.keyButton_Click);
            // 
            // valueLabel
            // 
            this.valueLabel.BackColor = Color.Gainsboro;
            this.valueLabel.Font = new Font("Tahoma", 18F, FontStyle.Regular);
            this.valueLabel.Location = new Point(0, 0);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new Size(321, 72);
            this.valueLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // KeyPad
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.valueLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.validButton);
            this.Controls.Add(this.zeroButton);
            this.Name = "KeyPad";
            this.Size = new Size(465, 319);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The control is split into a grid 3 cells wide and 5 high using integer division. At the
        /// designer size of 465x319, w = 155 and h = 63. The label fills row 0, the digits fill
        /// rows 1 to 3 and the command row starts at y = 252.
        /// </summary>
        public void FormatControl()
        {
            int w = this.Width / 3, h = this.Height / 5;
            // Barre de statut
            this.valueLabel.Left = 0;
            this.valueLabel.Top = 0;
            this.valueLabel.Width = this.Width;
            this.valueLabel.Height = h;

            this.cancelButton.Left = 0;
            this.cancelButton.Top = h * 4;
            this.cancelButton.Width = w;
            this.cancelButton.Height = h;
            // Tags 10 and 11 lie outside the digit range 0 to 9, so keyButton_Click can treat
            // these two buttons as commands rather than digits.
            this.cancelButton.Tag = 10; // Valeur pour la touche cancel

            this.validButton.Left = w * 2;
            this.validButton.Top = h * 4;
            this.validButton.Width = w;
            this.validButton.Height = h;
            this.validButton.Tag = 11; // Valeur pour la touche Valid

            this.zeroButton.Left = w;
            this.zeroButton.Top = h * 4;
            this.zeroButton.Height = h;
            this.zeroButton.Width = w;
            this.zeroButton.Tag = 0; // Valeur pour la touche 0

            // Digit i+1 goes to column i % 3 and row i / 3 + 1. For i = 4 (key 5) that is column
            // 1, row 2, which puts 1, 2 and 3 on the top row.
            for (int i = 0; i < 9; i++)
            {
                Button b = new Button();
                b.Text = (i + 1).ToString();
                b.Tag = (i + 1);
                b.BackColor = this.zeroButton.BackColor;
                b.Font = this.zeroButton.Font;
                b.ForeColor = this.zeroButton.ForeColor;
                b.Left = (i % 3) * w;
                b.Top = (i / 3 + 1) * h;
                b.Height = h;
                b.Width = w;
                b.Click += new EventHandler(this.keyButton_Click);
                this.Controls.Add(b);
            }
        }

        public string value = "";
        public delegate void onValidHandler();
        public event onValidHandler onValid;
        public delegate void onCancelHandler();
        public event onCancelHandler onCancel;
        public delegate void onTouchHandler();

        public event onTouchHandler onTouch;

        private void keyButton_Click(object sender, EventArgs e)
        {
            // Clicks on buttons whose Tag is not a boxed int, such as the designer's string "0",
            // have no effect.
            if (((Button)sender).Tag.GetType() == typeof(int))
            {
                int command = (int)((Button)sender).Tag;

                switch (command)
                {
                    case 10: // Annuler
                        if (onCancel != null)
                            onCancel();
                        return;
                    case 11: // Valider
                        if (onValid != null)
                            onValid();
                        return;
                    default:
                        // The digit is added to value, but the label only gains an asterisk, so
                        // the entered code is never displayed. onTouch fires after each digit.
                        this.value += command.ToString();
                        this.valueLabel.Text = this.valueLabel.Text + "*";
                        if (onTouch != null)
                            onTouch();
                        return;
                }
            }
        }
    }
}
