namespace ASCOM.ZENRILIA
{
    partial class SetupDialogForm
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
            this.labelGain = new System.Windows.Forms.Label();
            this.trackBarGain = new System.Windows.Forms.TrackBar();
            this.labelGainNum = new System.Windows.Forms.Label();
            this.labelOffset = new System.Windows.Forms.Label();
            this.trackBarOffset = new System.Windows.Forms.TrackBar();
            this.labelOffsetNum = new System.Windows.Forms.Label();
            this.groupBoxSpeed = new System.Windows.Forms.GroupBox();
            this.radioButtonNormalSpeed = new System.Windows.Forms.RadioButton();
            this.radioButtonHighSpeed = new System.Windows.Forms.RadioButton();
            this.radioButtonSlowSpeed = new System.Windows.Forms.RadioButton();
            this.checkBoxTEC = new System.Windows.Forms.CheckBox();
            this.checkBoxClamp = new System.Windows.Forms.CheckBox();
            this.checkFocus = new System.Windows.Forms.CheckBox();
            this.checkBoxOnly = new System.Windows.Forms.CheckBox();
            this.checkShowBar = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarOffset)).BeginInit();
            this.groupBoxSpeed.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelGain
            // 
            this.labelGain.Location = new System.Drawing.Point(12, 18);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(50, 20);
            this.labelGain.Text = "Gain";
            // 
            // trackBarGain
            // 
            this.trackBarGain.Location = new System.Drawing.Point(68, 12);
            this.trackBarGain.Maximum = 255;
            this.trackBarGain.Name = "trackBarGain";
            this.trackBarGain.Size = new System.Drawing.Size(260, 45);
            this.trackBarGain.TickFrequency = 16;
            this.trackBarGain.ValueChanged += new System.EventHandler(this.trackBarGain_ValueChanged);
            // 
            // labelGainNum
            // 
            this.labelGainNum.Location = new System.Drawing.Point(334, 18);
            this.labelGainNum.Name = "labelGainNum";
            this.labelGainNum.Size = new System.Drawing.Size(40, 20);
            this.labelGainNum.Text = "0";
            // 
            // labelOffset
            // 
            this.labelOffset.Location = new System.Drawing.Point(12, 68);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Size = new System.Drawing.Size(50, 20);
            this.labelOffset.Text = "Offset";
            // 
            // trackBarOffset
            // 
            this.trackBarOffset.Location = new System.Drawing.Point(68, 62);
            this.trackBarOffset.Maximum = 255;
            this.trackBarOffset.Name = "trackBarOffset";
            this.trackBarOffset.Size = new System.Drawing.Size(260, 45);
            this.trackBarOffset.TickFrequency = 16;
            this.trackBarOffset.ValueChanged += new System.EventHandler(this.trackBarOffset_ValueChanged);
            // 
            // labelOffsetNum
            // 
            this.labelOffsetNum.Location = new System.Drawing.Point(334, 68);
            this.labelOffsetNum.Name = "labelOffsetNum";
            this.labelOffsetNum.Size = new System.Drawing.Size(40, 20);
            this.labelOffsetNum.Text = "0";
            // 
            // groupBoxSpeed
            // 
            this.groupBoxSpeed.Controls.Add(this.radioButtonNormalSpeed);
            this.groupBoxSpeed.Controls.Add(this.radioButtonHighSpeed);
            this.groupBoxSpeed.Controls.Add(this.radioButtonSlowSpeed);
            this.groupBoxSpeed.Location = new System.Drawing.Point(12, 112);
            this.groupBoxSpeed.Name = "groupBoxSpeed";
            this.groupBoxSpeed.Size = new System.Drawing.Size(362, 50);
            this.groupBoxSpeed.Text = "Readout speed";
            // 
            // radioButtonNormalSpeed
            // 
            this.radioButtonNormalSpeed.Location = new System.Drawing.Point(10, 20);
            this.radioButtonNormalSpeed.Name = "radioButtonNormalSpeed";
            this.radioButtonNormalSpeed.Size = new System.Drawing.Size(110, 20);
            this.radioButtonNormalSpeed.Text = "Normal Speed";
            // 
            // radioButtonHighSpeed
            // 
            this.radioButtonHighSpeed.Location = new System.Drawing.Point(125, 20);
            this.radioButtonHighSpeed.Name = "radioButtonHighSpeed";
            this.radioButtonHighSpeed.Size = new System.Drawing.Size(110, 20);
            this.radioButtonHighSpeed.Text = "High Speed";
            // 
            // radioButtonSlowSpeed
            // 
            this.radioButtonSlowSpeed.Location = new System.Drawing.Point(240, 20);
            this.radioButtonSlowSpeed.Name = "radioButtonSlowSpeed";
            this.radioButtonSlowSpeed.Size = new System.Drawing.Size(110, 20);
            this.radioButtonSlowSpeed.Text = "Slow Speed";
            // 
            // checkBoxTEC
            // 
            this.checkBoxTEC.Location = new System.Drawing.Point(12, 172);
            this.checkBoxTEC.Name = "checkBoxTEC";
            this.checkBoxTEC.Size = new System.Drawing.Size(180, 20);
            this.checkBoxTEC.Text = "TEC protection";
            // 
            // checkBoxClamp
            // 
            this.checkBoxClamp.Location = new System.Drawing.Point(200, 172);
            this.checkBoxClamp.Name = "checkBoxClamp";
            this.checkBoxClamp.Size = new System.Drawing.Size(174, 20);
            this.checkBoxClamp.Text = "Clamp";
            // 
            // checkFocus
            // 
            this.checkFocus.Location = new System.Drawing.Point(12, 198);
            this.checkFocus.Name = "checkFocus";
            this.checkFocus.Size = new System.Drawing.Size(180, 20);
            this.checkFocus.Text = "Focus mode";
            // 
            // checkBoxOnly
            // 
            this.checkBoxOnly.Location = new System.Drawing.Point(200, 198);
            this.checkBoxOnly.Name = "checkBoxOnly";
            this.checkBoxOnly.Size = new System.Drawing.Size(174, 20);
            this.checkBoxOnly.Text = "Effective area only";
            // 
            // checkShowBar
            // 
            this.checkShowBar.Location = new System.Drawing.Point(12, 224);
            this.checkShowBar.Name = "checkShowBar";
            this.checkShowBar.Size = new System.Drawing.Size(180, 20);
            this.checkShowBar.Text = "Show progress bar";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 262);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 20);
            this.label1.Text = "Version";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(218, 256);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 26);
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(299, 256);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 26);
            this.buttonCancel.Text = "Cancel";
            // 
            // SetupDialogForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(386, 294);
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.trackBarGain);
            this.Controls.Add(this.labelGainNum);
            this.Controls.Add(this.labelOffset);
            this.Controls.Add(this.trackBarOffset);
            this.Controls.Add(this.labelOffsetNum);
            this.Controls.Add(this.groupBoxSpeed);
            this.Controls.Add(this.checkBoxTEC);
            this.Controls.Add(this.checkBoxClamp);
            this.Controls.Add(this.checkFocus);
            this.Controls.Add(this.checkBoxOnly);
            this.Controls.Add(this.checkShowBar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupDialogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZENRILIA-ValtaNor Setup";
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarOffset)).EndInit();
            this.groupBoxSpeed.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelGain;
        internal System.Windows.Forms.TrackBar trackBarGain;
        internal System.Windows.Forms.Label labelGainNum;
        private System.Windows.Forms.Label labelOffset;
        internal System.Windows.Forms.TrackBar trackBarOffset;
        internal System.Windows.Forms.Label labelOffsetNum;
        private System.Windows.Forms.GroupBox groupBoxSpeed;
        internal System.Windows.Forms.RadioButton radioButtonNormalSpeed;
        internal System.Windows.Forms.RadioButton radioButtonHighSpeed;
        internal System.Windows.Forms.RadioButton radioButtonSlowSpeed;
        internal System.Windows.Forms.CheckBox checkBoxTEC;
        internal System.Windows.Forms.CheckBox checkBoxClamp;
        internal System.Windows.Forms.CheckBox checkFocus;
        internal System.Windows.Forms.CheckBox checkBoxOnly;
        internal System.Windows.Forms.CheckBox checkShowBar;
        internal System.Windows.Forms.Label label1;
        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;
    }
}
