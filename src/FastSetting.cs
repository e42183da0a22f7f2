using System;
using System.Windows.Forms;

namespace ASCOM.ZENRILIA
{
    /// <summary>
    /// The small window shown while connected. Gain, offset and readout speed changed here go to
    /// Common and set FastSettingChanged, so the next exposure uses them and the next
    /// CCDTemperature poll saves them. The second row holds the exposure and download progress
    /// bars, shown when the form is made 88 high instead of 62.
    /// </summary>
    public partial class FastSetting : Form
    {
        public FastSetting()
        {
            InitializeComponent();
        }

        // The controls follow Common, which the driver sets at connect and from the setup dialog.
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            numericUpDownGain.Value = Common.C_Gain;
            numericUpDownOffset.Value = Common.C_Offset;
        }

        private void numericUpDownGain_ValueChanged(object sender, EventArgs e)
        {
            if (Common.C_Gain != (byte)numericUpDownGain.Value)
            {
                Common.C_Gain = (byte)numericUpDownGain.Value;
                Common.FastSettingChanged = true;
            }
        }

        private void numericUpDownOffset_ValueChanged(object sender, EventArgs e)
        {
            if (Common.C_Offset != (byte)numericUpDownOffset.Value)
            {
                Common.C_Offset = (byte)numericUpDownOffset.Value;
                Common.FastSettingChanged = true;
            }
        }

        // Toggles the readout speed between normal (0) and high (1).
        private void button1_Click(object sender, EventArgs e)
        {
            if (Common.C_ReadoutSpeed == 0)
            {
                Common.C_ReadoutSpeed = 1;
                button1.BackColor = System.Drawing.Color.FromArgb(0xff, 0x80, 0x80);
                button1.Text = "High Speed";
            }
            else
            {
                Common.C_ReadoutSpeed = 0;
                button1.BackColor = System.Drawing.Color.FromArgb(0x80, 0xff, 0x80);
                button1.Text = "Normal Speed";
            }
            Common.FastSettingChanged = true;
        }
    }

    /// <summary>
    /// A progress bar the exposure thread sets. Value and Maximum are kept here at once and handed
    /// to the window's own thread to be shown, as a Windows progress bar takes them through its
    /// messages: under Mono, a paint from another thread spoils the window's drawing.
    /// </summary>
    internal class ExposureProgressBar : ProgressBar
    {
        int value = 0;
        int maximum = 100;
        bool posted = false;

        public new int Value
        {
            get { return value; }
            set { this.value = value; ShowValues(); }
        }

        public new int Maximum
        {
            get { return maximum; }
            set { maximum = value; ShowValues(); }
        }

        private void ShowValues()
        {
            if (InvokeRequired)
            {
                if (!posted)
                {
                    posted = true;
                    BeginInvoke(new MethodInvoker(ShowValues));
                }
                return;
            }
            posted = false;
            base.Maximum = maximum;
            base.Value = Math.Min(value, maximum);
        }
    }
}
