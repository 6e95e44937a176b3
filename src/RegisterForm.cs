/*
 * Shows this device's id and stores a key the user types in the conf file. Register_Click turns
 * away an empty key and reads the second line of any existing file. It then rewrites the file with
 * the key as the first line and that saved line as the second, and closes with OK. If reading or
 * writing throws, a message is shown and the dialog stays open. Later closes with Cancel and
 * writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace ObreZa
{
    /// <summary>
    /// Shows the device id and takes a registration key. Register stores the key in the conf file
    /// that Main reads; whether the key is valid is left to Lic.isLicValid.
    /// </summary>
    public class RegisterForm : System.Windows.Forms.Form
    {
        // The same path Main reads the key and run count from.
        private static readonly string m_confPath = System.Environment.SpecialFolder.ApplicationData + "\\SelvaTro\\VPrint.conf";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private MenuItem Register;
        private MenuItem Later;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox deviceIdTextBox;
        private TextBox keyTextBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Register = new System.Windows.Forms.MenuItem();
            this.Later = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.deviceIdTextBox = new System.Windows.Forms.TextBox();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.Register);
            this.mainMenu1.MenuItems.Add(this.Later);
            // 
            // Register
            // 
            this.Register.Text = "Register";
            this.Register.Click += new System.EventHandler(this.Register_Click);
            // 
            // Later
            // 
            this.Later.Text = "Later";
            this.Later.Click += new System.EventHandler(this.Later_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(232, 34);
            this.label1.Text = "VPrint is not registered. Enter the key issued for this device ID.";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 22);
            this.label2.Text = "Device ID:";
            // 
            // deviceIdTextBox
            // 
            this.deviceIdTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.deviceIdTextBox.Location = new System.Drawing.Point(70, 42);
            this.deviceIdTextBox.Name = "deviceIdTextBox";
            this.deviceIdTextBox.ReadOnly = true;
            this.deviceIdTextBox.Size = new System.Drawing.Size(166, 22);
            this.deviceIdTextBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 22);
            this.label3.Text = "Key:";
            // 
            // keyTextBox
            // 
            this.keyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.keyTextBox.Location = new System.Drawing.Point(70, 70);
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(166, 22);
            this.keyTextBox.TabIndex = 0;
            // 
            // RegisterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 100);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.deviceIdTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "RegisterForm";
            this.Text = "Register VPrint";
            this.ResumeLayout(false);

        }

        #endregion


        public RegisterForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Hides the control box so the dialog closes only through Register or Later.
            ControlBox = false;

            // Filled once, when the form is built; the box is read-only, so the id can't be
            // edited.
            deviceIdTextBox.Text = new Lic().getDeviceID("VPrint");
        }

        private void Register_Click(object sender, EventArgs e)
        {
            // Trimming makes a key of only white space count as empty, and surrounding spaces are
            // never stored.
            string key = keyTextBox.Text.Trim();

            // The key is not checked here; Main asks Lic about it after this dialog closes.
            if (key == "")
            {
                MessageBox.Show(
                    "Enter the registration key.",
                    "Register",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);

                // No DialogResult is set on this path, so the dialog stays open for another try.
                keyTextBox.Focus();
                return;
            }

            try
            {
                // The run count on the second line is written back exactly as it was read, so
                // registering never changes the trial count.
                string numTimesRun = null;

                if (File.Exists(m_confPath))
                {
                    TextReader tr = new StreamReader(new FileStream(m_confPath, FileMode.Open, FileAccess.Read));
                    // The first line, the old key, is read only to skip it; the new key replaces
                    // it.
                    tr.ReadLine();
                    // ReadLine gives null when the file has no second line, and then only the key
                    // is written below.
                    numTimesRun = tr.ReadLine();
                    tr.Close();
                }

                // FileMode.Create empties an existing file or makes a new one. A missing folder or
                // other IO failure throws here and is handled by the catch below.
                TextWriter tw = new StreamWriter(new FileStream(m_confPath, FileMode.Create));
                tw.WriteLine(key);
                if (numTimesRun != null)
                {
                    tw.WriteLine(numTimesRun);
                }
                // Closing flushes the writer, so the file is complete before the dialog reports
                // OK.
                tw.Close();
            }
            catch (Exception)
            {
                // The result is left unset, so the dialog stays open.
                MessageBox.Show(
                    "Unable to save the registration key.",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
                return;
            }

            DialogResult = DialogResult.OK;

            Close();
        }

        private void Later_Click(object sender, EventArgs e)
        {
            // Cancel tells the caller that no key was saved.
            this.DialogResult = DialogResult.Cancel;

            Close();
        }
    }
}
