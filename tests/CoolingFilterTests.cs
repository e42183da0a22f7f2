/*
 * Covers cooling, filter moves passed through shared memory, ASCOM registration and trace logging.
 * The filter test uses libc calls to send the process's standard error into a temporary file,
 * where it counts the vendor requests the camera side reports. A finally block restores the
 * original descriptor. The other tests set the Profile, connect and check the results.
 */
using ASCOM.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;
using static ASCOM.ZENRILIA.Tests.Support;

namespace ASCOM.ZENRILIA.Tests
{
    public class CoolingFilterTests
    {
        /// <summary>
        /// Six readings after the cooler is switched on must hold, drop by one degree, hold and
        /// drop again; CoolerPower must read 100 without TECProtect and 78 with it.
        /// </summary>
        [Theory]
        [InlineData(false, 100)]
        [InlineData(true, 78)]
        public void CCDTemperatureDrivesTheCoolerOnEverySecondPoll(bool tecProtect, int power)
        {
            WriteProfile("TECProtect", tecProtect ? "true" : "false");
            using (Camera camera = new Camera())
            {
                // Reading the temperature before connecting must throw
                // PropertyNotImplementedException.
                Assert.Throws<PropertyNotImplementedException>(() => camera.CCDTemperature);
                camera.Connected = true;
                camera.CoolerOn = true;
                camera.SetCCDTemperature = -40;
                double[] t = Enumerable.Range(0, 6).Select(k => camera.CCDTemperature).ToArray();
                Assert.Equal(t[1], t[2]);
                Assert.Equal(t[1] - 1, t[3]);
                Assert.Equal(t[3], t[4]);
                Assert.Equal(t[3] - 1, t[5]);
                Assert.Equal(power, camera.CoolerPower);
                camera.Connected = false;
            }
        }

        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        static extern int close(int fd);

        [Fact]
        public void AFilterMoveInSharedMemoryIsAcknowledgedAndSentToTheCamera()
        {
            // The stand-in camera reports each vendor request on stderr, which goes to a file here.
            string requests = Path.GetTempFileName();
            // fd 2 is duplicated first so it can be restored, then pointed at the temp file; the
            // file's own descriptor is closed because fd 2 now keeps the file open.
            int stderr = dup(2), file = open(requests, 0x241, 420);
            dup2(file, 2);
            close(file);
            FilterShareMem shared = new FilterShareMem();
            try
            {
                using (Camera camera = Connect())
                {
                    shared.init_filter();
                    int[] color = new int[4];
                    // A separate FilterWheel instance sets position 3; the first shared-memory
                    // color value must turn 0 within 1 s, and exactly two 0xC1 requests for
                    // position 3 must be logged.
                    new FilterWheel().Position = 3;
                    Assert.True(WaitFor(() => { shared.get_filter_color(ref color); return color[0] == 0; }, 1));
                    Thread.Sleep(1500);
                    Assert.Equal(2, File.ReadAllLines(requests).Count(l => l.Contains("vendTXD 0xC1 3:")));

                    camera.Connected = false;
                    // Once the camera is disconnected, a move to 5 must leave that value at 1 and
                    // send no 0xC1 request for 5.
                    new FilterWheel().Position = 5;
                    Thread.Sleep(1200);
                    shared.get_filter_color(ref color);
                    Assert.Equal(1, color[0]);
                    Assert.DoesNotContain(File.ReadAllLines(requests), l => l.Contains("0xC1 5"));
                    shared.set_filter_flag();
                }
            }
            finally
            {
                // Runs even when an assert fails, so the shared memory is closed and later output
                // goes to the real standard error again.
                shared.close_filter();
                dup2(stderr, 2);
                close(stderr);
            }
        }

        [Fact]
        public void RegisterPutsTheDriverIntoTheProfileAndUnregisterTakesItOut()
        {
            using (Profile p = Profile())
            {
                Camera.RegisterASCOM(typeof(Camera));
                // Registration must write the driver's description as the default value of its
                // Profile key, and unregistering must leave that value empty.
                Assert.Equal("ZENRILIA-ValtaNor", p.GetValue(DriverID, "", ""));
                Camera.UnregisterASCOM(typeof(Camera));
                Assert.Equal("", p.GetValue(DriverID, "", ""));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheTraceLogHoldsTheDriversMessagesWhenTraceLevelIsTrue(bool trace)
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ASCOM", "Logs", "ASCOM.ZENRILIA.txt");
            // The log is deleted first so a file from an earlier run cannot pass the check, and
            // Trace Level is reset afterwards so later tests do not log.
            File.Delete(log);
            using (Camera camera = Connect("Trace Level", trace ? "true" : "false"))
                camera.Connected = false;
            WriteProfile("Trace Level", "false");
            Assert.Equal(trace, File.Exists(log) && File.ReadAllText(log).Contains("Connected Set"));
        }
    }
}
