/*
 * Registers the driver, then either opens its setup dialog when the first argument is "setup" or
 * drives the camera through ICameraV2 as a client would. The camera path connects, turns the
 * cooler on with a -10 C target and prints six readings, optionally posts a filter-wheel move,
 * sets an unbinned-origin full frame at the chosen bin, exposes, polls until ImageReady, and
 * prints the image's size, min, max, mean and corner pixels.
 */
using ASCOM.DeviceInterface;
using ASCOM.ZENRILIA;
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// Does the ASCOM client's part: registers the driver as an installer would, then either shows
    /// the setup dialog ("setup") or takes one full frame: [seconds] [bin] [filter position].
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Camera.RegisterASCOM(typeof(Camera));
            if (args.Length > 0 && args[0] == "setup")
            {
                using (Camera setup = new Camera())
                    setup.SetupDialog();
                return;
            }

            // Parsed with the invariant culture, so "2.5" means two and a half seconds under any
            // locale; with no arguments the defaults are 1 s at bin 1.
            double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 1;
            short bin = args.Length > 1 ? short.Parse(args[1]) : (short)1;

            using (ICameraV2 camera = new Camera())
            {
                camera.Connected = true;
                Console.WriteLine("Connected to {0}: {1} x {2}", camera.Description, camera.CameraXSize, camera.CameraYSize);

                camera.CoolerOn = true;
                camera.SetCCDTemperature = -10;
                // Six readings 200 ms apart span about 1.2 s; the loop does not wait for the
                // target temperature to be reached.
                for (int k = 0; k < 6; k++)
                {
                    Console.WriteLine("CCD temperature {0:F1} C, cooler power {1:F2} %", camera.CCDTemperature, camera.CoolerPower);
                    Thread.Sleep(200);
                }

                if (args.Length > 2)
                {
                    Console.WriteLine("Filter wheel: move to {0}", args[2]);
                    // Returns as soon as the move is posted to shared memory; the exposure below
                    // does not wait for the wheel.
                    new FilterWheel().Position = short.Parse(args[2]);
                }

                camera.BinX = bin;
                camera.BinY = bin;
                camera.StartX = 0;
                camera.StartY = 0;
                // Sizes are in binned pixels and the division truncates: a 4001-pixel-wide sensor
                // at bin 2 gives NumX 2000.
                camera.NumX = camera.CameraXSize / bin;
                camera.NumY = camera.CameraYSize / bin;
                Console.WriteLine("Exposing {0} s at bin {1}", seconds, bin);
                camera.StartExposure(seconds, true);
                // DoEvents keeps window messages on this thread flowing during the 20 ms polls, so
                // forms created on it can still update.
                while (!camera.ImageReady)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                // Dimension 0 is X (width) and dimension 1 is Y (height), as the indexing below
                // uses them.
                int[,] image = (int[,])camera.ImageArray;
                int width = image.GetLength(0), height = image.GetLength(1);
                // A long sum avoids overflow: 16 million pixels at 65535 each would exceed int.
                long sum = 0;
                int min = int.MaxValue, max = int.MinValue;
                foreach (int v in image)
                {
                    sum += v;
                    min = Math.Min(min, v);
                    max = Math.Max(max, v);
                }
                Console.WriteLine("Image {0} x {1}: min {2}, max {3}, mean {4:F1}", width, height, min, max, (double)sum / image.Length);
                // Reading [1,0] and [0,1] needs at least 2 pixels in each direction; a
                // 1-pixel-wide image would throw here.
                Console.WriteLine("Pixels [0,0] {0}, [1,0] {1}, [0,1] {2}, [{3},{4}] {5}",
                    image[0, 0], image[1, 0], image[0, 1], width - 1, height - 1, image[width - 1, height - 1]);

                camera.Connected = false;
            }
        }
    }
}
