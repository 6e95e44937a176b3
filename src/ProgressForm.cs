using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObreZa
{
    /// <summary>
    /// Shows how far the conversion has got. The worker thread drives it through Invoke with the
    /// nested delegates below, and NotifyComplete or NotifyError ends the dialog.
    /// </summary>
    public class ProgressForm : System.Windows.Forms.Form
    {
        public delegate void UpdateProgressDelegate(ConvProgressEventArgs e);
        public delegate void NotifyCompleteDelegate();
        public delegate void NotifyErrorDelegate();

        private System.ComponentModel.IContainer components;
        private Label label1;
        private ProgressBar progressBar1;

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
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(184, 20);
            this.label1.Text = "Creating PDF...";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 32);
            this.progressBar1.Maximum = 100;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(184, 20);
            this.progressBar1.Value = 0;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(200, 60);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "VPrint";
            this.ResumeLayout(false);

        }

        #endregion


        public ProgressForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The worker thread starts before ShowDialog and calls Invoke at once, and Invoke
            // needs a window handle, so the handle is made now.
            CreateHandle();
        }

        /// <summary>
        /// Moves the bar to e's progress. Values outside 0..100, which CellContent can report, are
        /// clamped.
        /// </summary>
        public void UpdateProgress(ConvProgressEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            int progress = e.Progress;

            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }

            progressBar1.Value = progress;
        }

        public void NotifyComplete()
        {
            progressBar1.Value = 100;

            DialogResult = DialogResult.OK;

            Close();
        }

        public void NotifyError()
        {
            DialogResult = DialogResult.Abort;

            Close();
        }
    }
}
