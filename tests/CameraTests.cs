/*
 * Runs the Camera driver end to end through its public members. Each test writes settings into the
 * driver's Profile entry and connects. It then drives exposures with the Support helpers and
 * checks frame sizes, pixel values, timing and errors. A test that changes a setting partway
 * through disconnects, rewrites the Profile and reconnects. Exposures are awaited by polling
 * ImageReady while window messages are pumped.
 */
using ASCOM.DeviceInterface;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static ASCOM.ZENRILIA.Tests.Support;

namespace ASCOM.ZENRILIA.Tests
{
    public class CameraTests
    {
        /// <summary>
        /// EffectiveAreaOnly true must give 3389 by 2588 pixels and false must give 3468 by 2728,
        /// and a Profile rewritten while disconnected is picked up on the next connect.
        /// </summary>
        [Fact]
        public void ConnectAppliesTheProfileAndDisconnectEndsTheConnection()
        {
            using (Camera camera = Connect("EffectiveAreaOnly", "true"))
            {
                Assert.Equal(3389, camera.CameraXSize);
                Assert.Equal(2588, camera.CameraYSize);
                camera.Connected = false;
                Assert.False(camera.Connected);

                WriteProfile("EffectiveAreaOnly", "false");
                camera.Connected = true;
                Assert.True(camera.Connected);
                Assert.Equal(3468, camera.CameraXSize);
                Assert.Equal(2728, camera.CameraYSize);
                camera.Connected = false;
            }
        }

        // The stand-in's sample in readout line l, column c is 16 * Offset + Gain + SKIP_TOP + l + c;
        // bin 4 pairs two samples of a line into one pixel.
        [Theory]
        [InlineData(1, false, false)]
        [InlineData(2, false, false)]
        [InlineData(4, false, false)]
        [InlineData(1, true, false)]
        [InlineData(2, true, false)]
        [InlineData(4, true, false)]
        [InlineData(1, false, true)]
        [InlineData(2, false, true)]
        [InlineData(4, false, true)]
        [InlineData(1, true, true)]
        [InlineData(2, true, true)]
        [InlineData(4, true, true)]
        public void ImageArrayHoldsTheSensorPixelsAtEachBinning(short bin, bool subFrame, bool effectiveArea)
        {
            // Gain 3 and Offset 2 make the constant part of each sample 16 * 2 + 3 = 35, which is
            // the 32 + 3 in the expected values below.
            using (Camera camera = Connect("EffectiveAreaOnly", effectiveArea ? "true" : "false", "Gain", "3", "Offset", "2", "ShowProgressBar", "false"))
            {
                camera.BinX = bin;
                camera.BinY = bin;
                camera.StartX = subFrame ? 120 / bin : 0;
                camera.StartY = subFrame ? 80 / bin : 0;
                camera.NumX = subFrame ? 800 / bin : camera.CameraXSize / bin;
                camera.NumY = subFrame ? 600 / bin : camera.CameraYSize / bin;
                int[,] image = Expose(camera, 0.02);

                Assert.Equal(camera.NumX, image.GetLength(0));
                Assert.Equal(camera.NumY, image.GetLength(1));
                // With EffectiveAreaOnly set, the image starts this many lines and columns into
                // the readout, so these per-bin amounts are added to map a pixel back to its
                // readout position.
                int offsetX = !effectiveArea ? 0 : bin == 1 ? 50 : bin == 2 ? 30 : 14;
                int offsetY = !effectiveArea ? 0 : bin == 1 ? 24 : bin == 2 ? 14 : 8;
                // Only the first mismatch is kept and both loops stop on it, so a failure reports
                // one pixel instead of millions of asserts.
                string wrong = null;
                for (int y = 0; y < camera.NumY && wrong == null; y++)
                    for (int x = 0; x < camera.NumX && wrong == null; x++)
                    {
                        int line = camera.StartY + offsetY + y, column = camera.StartX + offsetX + x;
                        int expected = bin == 4 ? 2 * (32 + 3 + line) + 4 * column + 1 : 32 + 3 + line + column;
                        // In a sub-frame the top two and bottom two rows and the first and last
                        // columns must read zero.
                        if (subFrame && (y < 2 || y >= camera.NumY - 2 || x == 0 || x == camera.NumX - 1))
                            expected = 0;
                        if (image[x, y] != expected)
                            wrong = string.Format("[{0},{1}] is {2}, not {3}", x, y, image[x, y], expected);
                    }
                Assert.Null(wrong);
                camera.Connected = false;
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        public void ImageArrayVariantGivesTheSameImageAsImageArray(short bin)
        {
            using (Camera camera = Connect("EffectiveAreaOnly", "false", "ShowProgressBar", "false"))
            {
                camera.BinX = bin;
                camera.BinY = bin;
                camera.NumX = camera.CameraXSize / bin;
                camera.NumY = camera.CameraYSize / bin;
                int[,] image = Expose(camera, 0.02);
                // The variant must match the typed array in both dimensions and, flattened in the
                // same order, in every value.
                int[,] variant = (int[,])camera.ImageArrayVariant;

                Assert.Equal(image.GetLength(0), variant.GetLength(0));
                Assert.Equal(image.GetLength(1), variant.GetLength(1));
                Assert.True(image.Cast<int>().SequenceEqual(variant.Cast<int>()));
                camera.Connected = false;
            }
        }

        [Fact]
        public void StopExposureEndsEarlyWithAnImageAndAbortExposureLeavesNone()
        {
            using (Camera camera = Connect("EffectiveAreaOnly", "false", "ShowProgressBar", "false", "Gain", "0", "Offset", "1"))
            {
                camera.NumX = camera.CameraXSize;
                camera.NumY = camera.CameraYSize;
                Stopwatch watch = Stopwatch.StartNew();
                // With Gain 0 and Offset 1, pixel [5,7] is 16 + 5 + 7 = 28; StopExposure must end
                // the 30 s exposure with a readable image in under 6 s.
                camera.StartExposure(30, true);
                Thread.Sleep(300);
                camera.StopExposure();
                Assert.True(WaitFor(() => camera.ImageReady, 5));
                Assert.True(watch.Elapsed.TotalSeconds < 6);
                Assert.Equal(16 + 5 + 7, ((int[,])camera.ImageArray)[5, 7]);

                camera.StartExposure(30, true);
                Thread.Sleep(300);
                // AbortExposure must leave the camera idle with no image, and the exposure after
                // it must still give the expected pixel.
                camera.AbortExposure();
                Thread.Sleep(500);
                Assert.Equal(CameraStates.cameraIdle, camera.CameraState);
                Assert.False(camera.ImageReady);

                Assert.Equal(16 + 5 + 7, Expose(camera, 0.02)[5, 7]);
                camera.Connected = false;
            }
        }

        [Fact]
        public void ErrorsBeforeConnectingAndBeforeTheFirstImageAndBin3IsRefused()
        {
            using (Camera camera = new Camera())
            {
                // xUnit's Assert.Throws matches the exact type, so before connecting these two
                // must throw plain Exception while CommandString throws NotConnectedException.
                Assert.Throws<Exception>(() => camera.StartX);
                Assert.Throws<Exception>(() => camera.ImageArray);
                Assert.Throws<NotConnectedException>(() => camera.CommandString("x", false));

                WriteProfile("ShowProgressBar", "true", "EffectiveAreaOnly", "false");
                camera.Connected = true;
                Assert.Throws<ASCOM.InvalidOperationException>(() => camera.LastExposureDuration);
                Assert.Throws<ASCOM.InvalidOperationException>(() => camera.LastExposureStartTime);

                DateTime start = DateTime.UtcNow;
                Expose(camera, 1);
                Assert.Equal(1, camera.LastExposureDuration);
                // The start time has whole seconds and no zone, so the accepted window reaches one
                // second before the test's own UTC reading.
                DateTime started = DateTime.ParseExact(camera.LastExposureStartTime, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                Assert.InRange(started, start.AddSeconds(-1), start.AddSeconds(2));

                camera.BinX = 3;
                camera.BinY = 3;
                int boxes = 0;
                // Bin 3 must raise exactly one modal box, which the handler closes, and ImageReady
                // must stay true from the previous exposure.
                using (OnDialog(f => { boxes++; f.Close(); }))
                    camera.StartExposure(1, true);
                Assert.Equal(1, boxes);
                Assert.True(camera.ImageReady);
                camera.Connected = false;
            }
        }
    }
}
