using ASCOM.Utilities;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share Common, the Profile store and the stand-in camera, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASCOM.ZENRILIA.Tests
{
    static class Support
    {
        public const string DriverID = "ASCOM.ZENRILIA.Camera";

        public static Profile Profile()
        {
            return new Profile { DeviceType = "Camera" };
        }

        public static void WriteProfile(params string[] namesAndValues)
        {
            using (Profile p = Profile())
                for (int k = 0; k < namesAndValues.Length; k += 2)
                    p.WriteValue(DriverID, namesAndValues[k], namesAndValues[k + 1]);
        }

        public static string ReadProfile(string name)
        {
            using (Profile p = Profile())
                return p.GetValue(DriverID, name, string.Empty);
        }

        public static Camera Connect(params string[] namesAndValues)
        {
            WriteProfile(namesAndValues);
            Camera camera = new Camera();
            camera.Connected = true;
            return camera;
        }

        // Starts an exposure and waits for ImageReady as a client does, pumping window messages.
        public static int[,] Expose(Camera camera, double seconds)
        {
            camera.StartExposure(seconds, true);
            WaitFor(() => camera.ImageReady, 20);
            return (int[,])camera.ImageArray;
        }

        public static bool WaitFor(Func<bool> done, double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        // Hands every modal window the code opens (dialogs, message boxes) to act, on this
        // thread, while the code waits on it.
        public static IDisposable OnDialog(Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    act(f);
            };
            timer.Start();
            return timer;
        }

        public static T Field<T>(Camera camera, string name)
        {
            return (T)typeof(Camera).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(camera);
        }
    }
}
