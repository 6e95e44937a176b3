using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ObreZa
{
    /// <summary>
    /// Asks for the page size, margins, password and delivery of the PDF, then for its file name
    /// through SaveAsForm. Sizes are whole numbers in points (1/72 inch) or millimetres.
    /// </summary>
    public class PageSettingsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private MenuItem OK;
        private MenuItem Cancel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private ComboBox unitsComboBox;
        private TextBox widthTextBox;
        private TextBox heightTextBox;
        private TextBox topTextBox;
        private TextBox bottomTextBox;
        private TextBox leftTextBox;
        private TextBox rightTextBox;
        private TextBox passwordTextBox;
        private CheckBox emailCheckBox;

        // The number boxes in the order width, height, top, bottom, left, right.
        private TextBox[] m_boxes;
        // The unrounded value behind each box and the text it was shown as, so switching the units
        // back and forth does not add up rounding errors.
        private double[] m_exact;
        private string[] m_shown;
        private bool m_englishUnits;

        private short m_pageWidth;
        private short m_pageHeight;
        private short m_topMargin;
        private short m_bottomMargin;
        private short m_leftMargin;
        private short m_rightMargin;
        private string m_pwd;
        private bool m_saveToEmail;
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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.OK = new System.Windows.Forms.MenuItem();
            this.Cancel = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.unitsComboBox = new System.Windows.Forms.ComboBox();
            this.widthTextBox = new System.Windows.Forms.TextBox();
            this.heightTextBox = new System.Windows.Forms.TextBox();
            this.topTextBox = new System.Windows.Forms.TextBox();
            this.bottomTextBox = new System.Windows.Forms.TextBox();
            this.leftTextBox = new System.Windows.Forms.TextBox();
            this.rightTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.emailCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.OK);
            this.mainMenu1.MenuItems.Add(this.Cancel);
            // 
            // OK
            // 
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // Cancel
            // 
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 22);
            this.label1.Text = "Units:";
            // 
            // unitsComboBox
            // 
            this.unitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.unitsComboBox.Items.Add("Points (1/72 in)");
            this.unitsComboBox.Items.Add("Millimetres");
            this.unitsComboBox.Location = new System.Drawing.Point(70, 4);
            this.unitsComboBox.Name = "unitsComboBox";
            this.unitsComboBox.Size = new System.Drawing.Size(120, 22);
            this.unitsComboBox.TabIndex = 0;
            this.unitsComboBox.SelectedIndexChanged += new System.EventHandler(this.unitsComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 22);
            this.label2.Text = "Width:";
            // 
            // widthTextBox
            // 
            this.widthTextBox.Location = new System.Drawing.Point(50, 30);
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.Size = new System.Drawing.Size(64, 22);
            this.widthTextBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(120, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 22);
            this.label3.Text = "Height:";
            // 
            // heightTextBox
            // 
            this.heightTextBox.Location = new System.Drawing.Point(170, 30);
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.Size = new System.Drawing.Size(64, 22);
            this.heightTextBox.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 58);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 18);
            this.label4.Text = "Margins:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(46, 22);
            this.label5.Text = "Top:";
            // 
            // topTextBox
            // 
            this.topTextBox.Location = new System.Drawing.Point(50, 78);
            this.topTextBox.Name = "topTextBox";
            this.topTextBox.Size = new System.Drawing.Size(64, 22);
            this.topTextBox.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(120, 80);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(50, 22);
            this.label6.Text = "Bottom:";
            // 
            // bottomTextBox
            // 
            this.bottomTextBox.Location = new System.Drawing.Point(170, 78);
            this.bottomTextBox.Name = "bottomTextBox";
            this.bottomTextBox.Size = new System.Drawing.Size(64, 22);
            this.bottomTextBox.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 106);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(46, 22);
            this.label7.Text = "Left:";
            // 
            // leftTextBox
            // 
            this.leftTextBox.Location = new System.Drawing.Point(50, 104);
            this.leftTextBox.Name = "leftTextBox";
            this.leftTextBox.Size = new System.Drawing.Size(64, 22);
            this.leftTextBox.TabIndex = 5;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(120, 106);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(50, 22);
            this.label8.Text = "Right:";
            // 
            // rightTextBox
            // 
            this.rightTextBox.Location = new System.Drawing.Point(170, 104);
            this.rightTextBox.Name = "rightTextBox";
            this.rightTextBox.Size = new System.Drawing.Size(64, 22);
            this.rightTextBox.TabIndex = 6;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(4, 134);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(62, 22);
            this.label9.Text = "Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordTextBox.Location = new System.Drawing.Point(70, 132);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(164, 22);
            this.passwordTextBox.TabIndex = 7;
            // 
            // emailCheckBox
            // 
            this.emailCheckBox.Location = new System.Drawing.Point(4, 160);
            this.emailCheckBox.Name = "emailCheckBox";
            this.emailCheckBox.Size = new System.Drawing.Size(200, 22);
            this.emailCheckBox.TabIndex = 8;
            this.emailCheckBox.Text = "Send by e-mail";
            // 
            // PageSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 188);
            this.Controls.Add(this.emailCheckBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.rightTextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.leftTextBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.bottomTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.topTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.heightTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.widthTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.unitsComboBox);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "PageSettingsForm";
            this.Text = "Page Settings";
            this.ResumeLayout(false);

        }

        #endregion


        public PageSettingsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Hides the control box so the dialog closes only through OK or Cancel.
            ControlBox = false;

            // Defaults are US Letter in points with half-inch margins.
            m_englishUnits = true;
            m_pageWidth = 612;
            m_pageHeight = 792;
            m_topMargin = 36;
            m_bottomMargin = 36;
            m_leftMargin = 36;
            m_rightMargin = 36;
            m_pwd = "";
            m_saveToEmail = false;
            m_filename = "";

            m_boxes = new TextBox[] { widthTextBox, heightTextBox, topTextBox, bottomTextBox, leftTextBox, rightTextBox };
            short[] defaults = { m_pageWidth, m_pageHeight, m_topMargin, m_bottomMargin, m_leftMargin, m_rightMargin };
            m_exact = new double[m_boxes.Length];
            m_shown = new string[m_boxes.Length];

            for (int i = 0; i < m_boxes.Length; i++)
            {
                m_exact[i] = defaults[i];
                m_shown[i] = defaults[i].ToString(CultureInfo.InvariantCulture);
                m_boxes[i].Text = m_shown[i];
            }

            // Points are already the current units, so the handler converts nothing here.
            unitsComboBox.SelectedIndex = 0;
        }

        private void unitsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool english = unitsComboBox.SelectedIndex == 0;

            if (english == m_englishUnits)
            {
                return;
            }

            // One point is 25.4/72 millimetres.
            double factor = english ? 72.0 / 25.4 : 25.4 / 72.0;

            for (int i = 0; i < m_boxes.Length; i++)
            {
                string text = m_boxes[i].Text.Trim();
                double value;
                int typed;

                // An untouched box converts from its unrounded value. An edited one converts from
                // what was typed, and one that is not a whole number is left for OK to refuse.
                if (m_shown[i] != null && text == m_shown[i])
                {
                    value = m_exact[i];
                }
                else if (Int32.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out typed))
                {
                    value = typed;
                }
                else
                {
                    m_shown[i] = null;
                    continue;
                }

                m_exact[i] = value * factor;
                m_shown[i] = ((long)Math.Round(m_exact[i], MidpointRounding.AwayFromZero)).ToString(CultureInfo.InvariantCulture);
                m_boxes[i].Text = m_shown[i];
            }

            m_englishUnits = english;
        }

        /// <summary>
        /// Reads a whole number from box into value. Anything else, or a number outside
        /// min..32767, is refused with a message naming the field, and the box gets the focus.
        /// </summary>
        private bool readValue(TextBox box, string field, short min, out short value)
        {
            int number;

            if (Int32.TryParse(box.Text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number)
                && number >= min && number <= Int16.MaxValue)
            {
                value = (short)number;
                return true;
            }

            value = 0;
            refuse(field + " must be a whole number from " + min + " to " + Int16.MaxValue + ".", box);
            return false;
        }

        /// <summary>
        /// Shows why a value is refused and gives its box the focus.
        /// </summary>
        private void refuse(string message, TextBox box)
        {
            MessageBox.Show(
                message,
                "Page Settings",
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);

            box.Focus();
            box.SelectAll();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            short width, height, top, bottom, left, right;

            // Each refusal leaves the result unset, so the dialog stays open.
            if (!readValue(widthTextBox, "Page width", 1, out width)
                || !readValue(heightTextBox, "Page height", 1, out height)
                || !readValue(topTextBox, "Top margin", 0, out top)
                || !readValue(bottomTextBox, "Bottom margin", 0, out bottom)
                || !readValue(leftTextBox, "Left margin", 0, out left)
                || !readValue(rightTextBox, "Right margin", 0, out right))
            {
                return;
            }

            if (top + bottom >= height)
            {
                refuse("The top and bottom margins leave no printable area. Together they must be less than the page height.", topTextBox);
                return;
            }

            if (left + right >= width)
            {
                refuse("The left and right margins leave no printable area. Together they must be less than the page width.", leftTextBox);
                return;
            }

            // The settings are kept only once a file name is chosen. If Save As is cancelled, this
            // dialog stays open.
            using (SaveAsForm saveAs = new SaveAsForm())
            {
                if (saveAs.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                m_filename = saveAs.getFileName();
            }

            m_pageWidth = width;
            m_pageHeight = height;
            m_topMargin = top;
            m_bottomMargin = bottom;
            m_leftMargin = left;
            m_rightMargin = right;
            m_englishUnits = unitsComboBox.SelectedIndex == 0;
            m_pwd = passwordTextBox.Text;
            m_saveToEmail = emailCheckBox.Checked;

            DialogResult = DialogResult.OK;

            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

            Close();
        }

        public short getPageWidth()
        {
            return m_pageWidth;
        }

        public short getPageHeight()
        {
            return m_pageHeight;
        }

        public short getTopMargin()
        {
            return m_topMargin;
        }

        public short getBottomMargin()
        {
            return m_bottomMargin;
        }

        public short getLeftMargin()
        {
            return m_leftMargin;
        }

        public short getRightMargin()
        {
            return m_rightMargin;
        }

        /// <summary>
        /// True when the sizes are in points (1/72 inch), false when they are in millimetres.
        /// </summary>
        public bool isEnglishUnits()
        {
            return m_englishUnits;
        }

        /// <summary>
        /// The password for the PDF, or an empty string for no encryption.
        /// </summary>
        public string getEncryptionPwd()
        {
            return m_pwd;
        }

        public bool getSaveToEmail()
        {
            return m_saveToEmail;
        }

        public string getFileName()
        {
            return m_filename;
        }
    }
}
