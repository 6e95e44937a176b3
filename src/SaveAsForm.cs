/*
 * Collects a save path for a PDF through a small modal form with a name box, a folder list and a
 * location list of main memory or a storage card. Changing the location refills the folder list
 * with the subfolders of that root, led by "None". The Save menu item checks the name, builds the
 * full path, asks before replacing an existing file and ends with OK. The Cancel item ends with
 * Cancel. The caller reads the path through getFileName once the dialog is over.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace ObreZa
{
	public class SaveAsForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
        private Label label1;
        private Label label2;
        private Label label3;
        private ComboBox locationComboBox;
        private TextBox nameTextBox;
        private ComboBox folderComboBox;
        private MenuItem Save;
        private MenuItem Cancel;
        /// <summary>
        /// Built fresh on each Save attempt and otherwise left as is. After Cancel or a declined
        /// overwrite it can hold a path that was not accepted, so it matches the user's choice only
        /// when the dialog ended with OK.
        /// </summary>
        private string m_filename;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveAsForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Save = new System.Windows.Forms.MenuItem();
            this.Cancel = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.locationComboBox = new System.Windows.Forms.ComboBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.folderComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.Save);
            this.mainMenu1.MenuItems.Add(this.Cancel);
            // 
            // Save
            // 
            this.Save.Text = "Save";
            this.Save.Click += new System.EventHandler(Save_Click);
            // 
            // Cancel
            // 
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(Cancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 22);
            this.label1.Text = "Name:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 22);
            this.label2.Text = "Folder:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 22);
            this.label3.Text = "Location:";
            // 
            // locationComboBox
            // 
            this.locationComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locationComboBox.Items.Add("Main memory");
            this.locationComboBox.Items.Add("Storage Card");
            this.locationComboBox.Location = new System.Drawing.Point(56, 56);
            this.locationComboBox.Name = "locationComboBox";
            this.locationComboBox.Size = new System.Drawing.Size(117, 22);
            this.locationComboBox.TabIndex = 2;
            this.locationComboBox.SelectedIndexChanged += new System.EventHandler(this.locationComboBox_SelectedIndexChanged);
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new System.Drawing.Point(56, 4);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(117, 22);
            this.nameTextBox.TabIndex = 0;
            // 
            // folderComboBox
            // 
            this.folderComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.folderComboBox.Location = new System.Drawing.Point(56, 28);
            this.folderComboBox.Name = "folderComboBox";
            this.folderComboBox.Size = new System.Drawing.Size(117, 22);
            this.folderComboBox.TabIndex = 1;
            // 
            // SaveAsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.folderComboBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.locationComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "SaveAsForm";
            this.Text = "Save As";
            this.ResumeLayout(false);

        }

        #endregion


		public SaveAsForm()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            ControlBox = false;

            locationComboBox.SelectedIndex = 0;
            // Fills the folder list for main memory, so the index 0 selected below exists.
            locationComboBox_SelectedIndexChanged(this, null);

            folderComboBox.SelectedIndex = 0;
		}
        
        private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (locationComboBox.SelectedIndex == 0)
            {
                folderComboBox.Items.Clear();

                folderComboBox.Items.Add("None");

                // Only direct subfolders are listed, by their last path part, so Save_Click can
                // rebuild the path as root plus name.
                string[] dirs = Directory.GetDirectories("/My Documents");

                foreach (string dir in dirs)
                {
                    DirectoryInfo info = new DirectoryInfo(dir);
                    folderComboBox.Items.Add(info.Name);
                }
            }
            else
            {
                folderComboBox.Items.Clear();

                string[] dirs = new string[0];

                // "/SD Card" is checked before "/Storage Card", in the same order Save_Click uses,
                // so the listed folders and the saved path come from the same root.
                if (Directory.Exists("/SD Card"))
                {
                   dirs = Directory.GetDirectories("/SD Card");
                }
                else if (Directory.Exists("/Storage Card"))
                {
                    dirs = Directory.GetDirectories("/Storage Card");
                }
                else
                {
                    // With no card the folder list is left empty here. Setting the location back
                    // to main memory raises this handler again, which refills the list, and the
                    // return skips the selection at the end.
                    locationComboBox.SelectedIndex = 0;
                    return;
                }

                folderComboBox.Items.Add("None");

                foreach (string dir in dirs)
                {
                    DirectoryInfo info = new DirectoryInfo(dir);
                    folderComboBox.Items.Add(info.Name);
                }
            }

            // "None" is the first item of every filled list.
            folderComboBox.SelectedIndex = 0;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

            Close();
        }

        private void Save_Click(object sender, EventArgs e)
        {
            char [] invalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

            // The name is tested trimmed, so a name of only spaces is refused. LastIndexOfAny
            // gives -1 when none of the listed characters occurs.
            if (nameTextBox.Text.Trim() != "" 
                && nameTextBox.Text.Trim().LastIndexOfAny(invalidChars) == -1)
            {
                if (locationComboBox.SelectedIndex == 0)
                {
                    // Assigning rather than appending drops any path left by an earlier attempt
                    // that kept the dialog open.
                    m_filename = "/My Documents/";
                }
                else if (Directory.Exists("/SD Card"))
                {
                    m_filename = "/SD Card/";
                }
                else if (Directory.Exists("/Storage Card"))
                {
                    m_filename = "/Storage Card/";
                }
                else
                {
                    // The card was removed, so as in the folder list it switches back to main
                    // memory and the dialog stays open.
                    locationComboBox.SelectedIndex = 0;
                    return;
                }

                if (folderComboBox.SelectedItem.ToString() != "None")
                {
                    m_filename += folderComboBox.SelectedItem.ToString() + "/";
                }

                // Example: with only "/Storage Card" present, folder "Scans" and name "invoice"
                // give "/Storage Card/Scans/invoice.pdf". With "None" the result is "/Storage
                // Card/invoice.pdf".
                m_filename += nameTextBox.Text;

                // The extension check ignores case, so "Report.PDF" gets no second ".pdf".
                if (!m_filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    m_filename += ".pdf";
                }

                if ( File.Exists(m_filename) )
                {
                    // Button2 makes No the default. Answering No changes nothing and leaves the
                    // dialog open, so another name can be typed.
                    if ( MessageBox.Show(
                            "This file already exists.  Would you like to overwrite it?",
                            "File Exists",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2)
                         == DialogResult.Yes)
                    {
                        // A read-only or locked file makes the delete throw. It is then still
                        // there, and the check below reports it.
                        try
                        {
                            File.Delete(m_filename);
                        }
                        catch (IOException)
                        {
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }

                        if ( File.Exists(m_filename) )
                        {
                             MessageBox.Show(
                                "Unable to access file.",
                                "Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation,
                                MessageBoxDefaultButton.Button1);

                             // The delete failed, so the dialog closes with Cancel and its name
                             // is not used.
                             DialogResult = DialogResult.Cancel;
                        }
                        else
                        {
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                    }
 
                }
                else
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else
            {
				MessageBox.Show("The file name cannot be used. It contains one or more of the following invalid characters: \\/:*?\"<>|.");
                // Selecting the rejected text lets the next typing replace it.
                nameTextBox.SelectAll();
            }
        }

        public string getFileName()
        {
            // Returns what the last Save attempt built, or null if no attempt got as far as
            // building a path.
            return m_filename;
        }
	}
}
