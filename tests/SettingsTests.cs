/*
 * Checks the driver's two settings windows. The modal setup dialog is driven from a timer on the
 * test thread through OnDialog. The FastSetting panel is held in the camera's private FS field and
 * reached through reflection. Results are checked in the controls, the Profile, the Common values
 * and the pixels of a later exposure.
 */
using ASCOM.Utilities;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using static ASCOM.ZENRILIA.Tests.Support;

namespace ASCOM.ZENRILIA.Tests
{
    public class SettingsTests
    {
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void SetupDialogSavesAndAppliesItsValuesOnlyOnOk(bool ok, bool connected)
        {
            // With the driver's Profile entry removed, the dialog must show defaults: gain 0,
            // offset 125, normal speed and every box unchecked.
            using (Profile p = Profile())
                p.Unregister(DriverID);
            using (Camera camera = new Camera())
            {
                // The two cases pair OK with a disconnected camera and Cancel with a connected
                // one.
                camera.Connected = connected;
                int boxes = 0;
                string shown = null, followed = null;
                bool locked = false;
                using (OnDialog(f =>
                {
                    SetupDialogForm d = f as SetupDialogForm;
                    // Any other modal window is counted and closed; exactly one must appear, and
                    // only when the camera is connected.
                    if (d == null)
                    {
                        boxes++;
                        f.Close();
                        return;
                    }
                    shown = string.Join(" ", d.trackBarGain.Value, d.labelGainNum.Text, d.trackBarOffset.Value, d.labelOffsetNum.Text,
                        d.radioButtonNormalSpeed.Checked, d.checkBoxTEC.Checked, d.checkBoxClamp.Checked, d.checkFocus.Checked,
                        d.checkBoxOnly.Checked, d.checkShowBar.Checked, d.label1.Text);
                    // Both checkboxes must be disabled exactly when the camera is connected.
                    locked = !d.checkBoxOnly.Enabled && !d.checkShowBar.Enabled;
                    d.trackBarGain.Value = 40;
                    d.trackBarOffset.Value = 60;
                    // The number labels must follow the track bars before OK or Cancel is pressed.
                    followed = d.labelGainNum.Text + " " + d.labelOffsetNum.Text;
                    d.radioButtonHighSpeed.Checked = true;
                    d.checkBoxTEC.Checked = true;
                    (ok ? d.buttonOK : d.buttonCancel).PerformClick();
                }))
                    camera.SetupDialog();

                Assert.Equal(connected ? 1 : 0, boxes);
                Assert.Equal(connected, locked);
                // The firmware part of the label reads 2-3-5 when the camera is connected and
                // unknown otherwise.
                Assert.Equal("0 0 125 125 True False False False False False Ver2.2 FW:" + (connected ? "2-3-5" : "unknown"), shown);
                Assert.Equal("40 60", followed);
                Button speed = Field<FastSetting>(camera, "FS").button1;
                if (ok)
                {
                    Assert.Equal("40 60 1 true", string.Join(" ", ReadProfile("Gain"), ReadProfile("Offset"), ReadProfile("ReadoutSpeed"), ReadProfile("TECProtect")));
                    Assert.Equal("40 60 1", string.Join(" ", Common.C_Gain, Common.C_Offset, Common.C_ReadoutSpeed));
                    // With TECProtect saved by OK, the private C_MaxPWM becomes 200; after Cancel
                    // it stays at 255.
                    Assert.Equal(200, Field<byte>(camera, "C_MaxPWM"));
                    Assert.Equal("High Speed", speed.Text);
                    Assert.Equal(Color.FromArgb(0xff, 0x80, 0x80), speed.BackColor);
                }
                else
                {
                    Assert.Equal("0 125 0 false", string.Join(" ", ReadProfile("Gain"), ReadProfile("Offset"), ReadProfile("ReadoutSpeed"), ReadProfile("TECProtect")));
                    Assert.Equal(0, Common.C_Gain);
                    Assert.Equal(255, Field<byte>(camera, "C_MaxPWM"));
                    Assert.Equal("Normal Speed", speed.Text);
                }
                camera.Connected = false;
            }
        }

        [Fact]
        public void FastSettingChangesReachTheNextExposureAndTheProfile()
        {
            using (Camera camera = Connect("ShowProgressBar", "true", "EffectiveAreaOnly", "false", "Gain", "0", "Offset", "125", "ReadoutSpeed", "0"))
            {
                FastSetting fs = Field<FastSetting>(camera, "FS");
                // With the progress bar shown the panel is 88 pixels high, and with it hidden it
                // is 62.
                Assert.True(fs.Visible);
                Assert.Equal(88, fs.Height);

                camera.BinX = 2;
                camera.BinY = 2;
                camera.NumX = camera.CameraXSize / 2;
                camera.NumY = camera.CameraYSize / 2;
                camera.StartExposure(0.5, true);
                // Both bars must start moving during the 0.5 s exposure and be full once the image
                // is ready.
                Assert.True(WaitFor(() => fs.progressBarExpTime.Value > 0, 1));
                Assert.True(WaitFor(() => fs.progressBarDownload.Value > 0, 2));
                WaitFor(() => camera.ImageReady, 5);
                Assert.Equal(fs.progressBarExpTime.Maximum, fs.progressBarExpTime.Value);
                Assert.Equal(fs.progressBarDownload.Maximum, fs.progressBarDownload.Value);

                // Values changed in the panel must reach the next exposure at once, giving 16 * 20
                // + 9 + 5 + 7 = 341 at [5,7].
                fs.numericUpDownGain.Value = 9;
                fs.numericUpDownOffset.Value = 20;
                fs.button1.PerformClick();
                Assert.Equal("High Speed", fs.button1.Text);
                Assert.Equal(16 * 20 + 9 + 5 + 7, Expose(camera, 0.02)[5, 7]);
                // Right after that exposure the Profile still holds the old offset, but after the
                // CCDTemperature read the test expects the new values to be saved.
                Assert.Equal("125", ReadProfile("Offset"));
                double temperature = camera.CCDTemperature;
                Assert.Equal("9 20 1", string.Join(" ", ReadProfile("Gain"), ReadProfile("Offset"), ReadProfile("ReadoutSpeed")));

                camera.Connected = false;
                Assert.False(fs.Visible);
                // ReadoutSpeed is reset to 0 because the button press above saved 1.
                WriteProfile("ShowProgressBar", "false", "ReadoutSpeed", "0");
                camera.Connected = true;
                Assert.Equal(62, fs.Height);
                camera.Connected = false;
            }
        }
    }
}
