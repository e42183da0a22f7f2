using System;
using System.Windows.Forms;

namespace ASCOM.ZENRILIA
{
    /// <summary>
    /// The driver's setup dialog. Camera.SetupDialog fills the controls from the Profile before
    /// it is shown and saves them when OK closes it.
    /// </summary>
    public partial class SetupDialogForm : Form
    {
        public SetupDialogForm()
        {
            InitializeComponent();
        }

        private void trackBarGain_ValueChanged(object sender, EventArgs e)
        {
            labelGainNum.Text = trackBarGain.Value.ToString();
        }

        private void trackBarOffset_ValueChanged(object sender, EventArgs e)
        {
            labelOffsetNum.Text = trackBarOffset.Value.ToString();
        }
    }
}
