namespace ASCOM.ZENRILIA
{
    partial class FastSetting
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelGain = new System.Windows.Forms.Label();
            this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
            this.labelOffset = new System.Windows.Forms.Label();
            this.numericUpDownOffset = new System.Windows.Forms.NumericUpDown();
            this.button1 = new System.Windows.Forms.Button();
            this.progressBarExpTime = new ASCOM.ZENRILIA.ExposureProgressBar();
            this.progressBarDownload = new ASCOM.ZENRILIA.ExposureProgressBar();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // labelGain
            // 
            this.labelGain.Location = new System.Drawing.Point(6, 8);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(36, 18);
            this.labelGain.Text = "Gain";
            // 
            // numericUpDownGain
            // 
            this.numericUpDownGain.Location = new System.Drawing.Point(44, 5);
            this.numericUpDownGain.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDownGain.Name = "numericUpDownGain";
            this.numericUpDownGain.Size = new System.Drawing.Size(60, 22);
            this.numericUpDownGain.ValueChanged += new System.EventHandler(this.numericUpDownGain_ValueChanged);
            // 
            // labelOffset
            // 
            this.labelOffset.Location = new System.Drawing.Point(112, 8);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Size = new System.Drawing.Size(44, 18);
            this.labelOffset.Text = "Offset";
            // 
            // numericUpDownOffset
            // 
            this.numericUpDownOffset.Location = new System.Drawing.Point(158, 5);
            this.numericUpDownOffset.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDownOffset.Name = "numericUpDownOffset";
            this.numericUpDownOffset.Size = new System.Drawing.Size(60, 22);
            this.numericUpDownOffset.ValueChanged += new System.EventHandler(this.numericUpDownOffset_ValueChanged);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.FromArgb(0x80, 0xff, 0x80);
            this.button1.Location = new System.Drawing.Point(228, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(110, 26);
            this.button1.Text = "Normal Speed";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // progressBarExpTime
            // 
            this.progressBarExpTime.Location = new System.Drawing.Point(6, 40);
            this.progressBarExpTime.Name = "progressBarExpTime";
            this.progressBarExpTime.Size = new System.Drawing.Size(162, 18);
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Location = new System.Drawing.Point(176, 40);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(162, 18);
            // 
            // timerRefresh
            // 
            this.timerRefresh.Enabled = true;
            this.timerRefresh.Interval = 500;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // FastSetting
            // 
            this.ClientSize = new System.Drawing.Size(344, 64);
            this.ControlBox = false;
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.numericUpDownGain);
            this.Controls.Add(this.labelOffset);
            this.Controls.Add(this.numericUpDownOffset);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.progressBarExpTime);
            this.Controls.Add(this.progressBarDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FastSetting";
            this.ShowInTaskbar = false;
            this.Text = "ZENRILIA Fast Setting";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelGain;
        internal System.Windows.Forms.NumericUpDown numericUpDownGain;
        private System.Windows.Forms.Label labelOffset;
        internal System.Windows.Forms.NumericUpDown numericUpDownOffset;
        internal System.Windows.Forms.Button button1;
        internal ASCOM.ZENRILIA.ExposureProgressBar progressBarExpTime;
        internal ASCOM.ZENRILIA.ExposureProgressBar progressBarDownload;
        private System.Windows.Forms.Timer timerRefresh;
    }
}
