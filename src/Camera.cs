using ASCOM;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Threading;

namespace ASCOM.ZENRILIA
{
    //
    // The COM Guid attribute sets the CLSID for this driver.
    //
    [Guid("421c76f1-4567-46db-8c78-096c810c812a")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Camera : ICameraV2
    {
        // Driver ID and descriptive string that shows in the Chooser
        private static string s_csDriverID = "ASCOM.ZENRILIA.Camera";
        private static string s_csDriverDescription = "ZENRILIA-ValtaNor";

        // Constants used for Profile persistence
        internal static string comPortProfileName = "COM Port";
        internal static string comPortDefault = "COM1";
        internal static string traceStateProfileName = "Trace Level";
        internal static string traceStateDefault = "false";

        // Private variable to hold the connected state
        private bool C_Connected;
        
        // Private variable to hold an ASCOM Utilities object
        private ASCOM.Utilities.Util utilities;

        // Private variable to hold the trace logger object (creates a diagnostic log file with information that you specify)
        private ASCOM.Utilities.TraceLogger tl;

        // Internal variable to hold the COM port name (would normally be stored in the Profile)
        internal static string comPort;

        // Internal variable to hold the trace state - can change this to false when released!
        internal static bool traceState;

        // camera interface
        public struct CCDREG
        {
            public string devname;
            public byte Gain;
            public byte Offset;
            public UInt32 Exptime;
            public byte HBIN;
            public byte VBIN;
            public UInt16 LineSize;
            public UInt16 VerticalSize;
            public UInt16 SKIP_TOP;
            public UInt16 SKIP_BOTTOM;
            public UInt16 LiveVideo_BeginLine;
            public UInt16 AnitInterlace;
            public byte MultiFieldBIN;
            public byte AMPVOLTAGE;
            public byte DownloadSpeed;
            public byte TgateMode;
            public byte ShortExposure;
            public byte VSUB;
            public byte CLAMP;
            public byte TransferBIT;
            public byte TopSkipNull;
            public UInt16 TopSkipPix;
            public byte MechanicalShutterMode;
            public byte DownloadCloseTEC;
            public byte SDRAM_MAXSIZE;
            public UInt16 ClockADJ;
            public byte Trig;
            public byte MotorHeating;
            public byte WindowHeater;
            public byte ADCSEL;
        }

        public class Dll
        {
            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static byte checkCamera(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static byte closeCamera(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static byte openCamera(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static byte readUSB2B(string devname, UInt32 P_size, UInt32 Total_P, byte* ImgData, UInt32* Posi);
            unsafe public static void C_readUSB2B(string devname, UInt32 P_size, UInt32 Total_P, byte[] ImgData, UInt32[] Posi)
            {
                fixed (byte* pImgData = ImgData)
                fixed (UInt32* pPosi = Posi)
                    readUSB2B(devname, P_size, Total_P, pImgData, pPosi);
            }

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static byte readUSB2(string devname, UInt32 P_size, UInt32 Total_P, UInt16* ImgData);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static void getCameraCode(string devname, byte* buffer);
            unsafe public static void C_getCameraCode(string devname, byte[] buffer)
            {
                fixed (byte* pBuffer = buffer)
                    getCameraCode(devname, pBuffer);
            }

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static void sendRegisterQHYCCDOld(CCDREG reg, UInt32 P_Size, UInt32* Total_P, UInt32* PatchNumber);
            unsafe public static void C_sendRegisterQHYCCDOld(CCDREG reg, UInt32 P_Size, UInt32[] Total_P, UInt32[] PatchNumber)
            {
                fixed (uint* pTotal_P = Total_P)
                fixed (uint* pPatchNumber = PatchNumber)
                    sendRegisterQHYCCDOld(reg, P_Size, pTotal_P, pPatchNumber);
            }

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static void beginVideo(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static byte vendTXD(string devname, byte req, byte length, byte* data);
            unsafe public static void C_vendTXD(string devname, byte req, byte length, byte[] data)
            {
                fixed (byte* pData = data)
                    vendTXD(devname, req, length, pData);
            }

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static void sendForceStop(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static void sendAbortCapture(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static byte getCameraStatu(string devname);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public extern static void setColorWheel(string devname, byte Pos);

            [DllImport("QHYCAM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            unsafe public extern static void TempControl(string devname, double targetTemp, byte maxPWM,double* currentTemp, byte* currentPWM);
            unsafe public static void C_TempControl(string devname, double targetTemp, byte maxPWM , double[] currentTemp , byte[] currentPWM )
            {
                fixed (double* pCurrentTemp = currentTemp)
                fixed (byte* pCurrentPWM = currentPWM)
                    TempControl(devname, targetTemp, maxPWM, pCurrentTemp, pCurrentPWM);
            }
        }

        const bool C_CanAsymmetricBin = false;
        const bool C_CanPulseGuide = false;
        const bool C_CanSetCCDTemperature = true;
        const bool C_CanGetCoolerPower = true;
        const bool C_CanStopExposure = true;
        const bool C_CanAbortExposure = true;
        bool C_CoolerOn = false;
        int C_CameraXSize = 3468;
        int C_CameraYSize = 2728;
        const double C_ElectronsPerADU = 0.7;
        const double C_FullWellCapacity = 15000;

        double C_TargetTemp = -10;
        double C_HeatSinkTemperature = 40;
        double C_CCDTEMP = 25;
        double C_CoolerPower = 0;
        const bool C_HasShutter = false;
        bool C_ImageReady = false;
        double C_LastExposureDuration = 0;
        string C_LastExposureStartTime = "";
        const int C_MaxADU = 65535;
        const Int16 C_MaxBinX = 4;
        const Int16 C_MaxBinY = 4;
        int C_NumX = 3468;
        int C_NumY = 2728;
        const double C_PixelSizeX = 4.54;
        const double C_PixelSizeY = 4.54;
        string C_Description = "Camvendor ZENRILIA";
        ASCOM.DeviceInterface.CameraStates C_CameraState = ASCOM.DeviceInterface.CameraStates.cameraIdle;
        Int16 C_BinX = 1;
        Int16 C_BinY = 1;
        int C_StartX = 0;
        int C_StartY = 0;
        int C_StandardStartX = 0;
        int C_StandardStartY = 0;
        Byte C_MaxPWM = 255;
        bool C_ShowEffArea = false;

        CCDREG reg;
        UInt32[] Total_P = new UInt32[1];
        UInt32[] PatchNumber = new UInt32[1];
        /// <summary>
        /// This is a shared buffer for the raw image and for the in-place bin 4 pairing. It is
        /// reused by every exposure.
        /// </summary>
        Byte[] ImgData = new Byte[20000000];
        int temperaturePolls;
        UInt32[] Posi = new UInt32[1];
        UInt32 P_Size = 0;
        bool isSubFrame = false;
        bool isPaired = false;
        Double[] currentTemp = new Double[1];
        Byte[] currentPWM = new Byte[1];

        DateTime exposureStart = DateTime.MinValue;

        //CMM Setting
        const string DevName = "ZENRILIA-0";

        Thread thread;
        Thread threadDownload;
        bool onForceStop = false;

        string FirmwareVersion = "unknown";
        string ASCOMDriverVersion = "Ver2.2";

        System.Timers.Timer aTimer;
        Byte[] pos = new Byte[1];
        bool C_Clamp = false;

        FastSetting FS = new FastSetting();
               
        int[] flag = new int[1];
        int[] filterPosition = new int[1];
        int[] colorFilter = new int[4];
        FilterShareMem Filter = new FilterShareMem();

        // Private boolean flags for options
        bool isShowProgressBar = false;

        public Camera()
        {
            ReadProfile(); // Read device configuration from the ASCOM Profile store
            
            tl = new ASCOM.Utilities.TraceLogger("", "ZENRILIA");
            tl.Enabled = traceState;
            tl.LogMessage("Camera", "Starting initialisation");

            C_Connected = false; // Initialise connected to false
            utilities = new ASCOM.Utilities.Util(); //Initialise util object

            tl.LogMessage("Camera", "Completed initialisation");
        }

        //
        // PUBLIC COM INTERFACE ICameraV2 IMPLEMENTATION
        //

        #region Common properties and methods.
        /// <summary>
        /// Displays the Setup Dialog form.
        /// If the user clicks the OK button to dismiss the form, then
        /// the new settings are saved, otherwise the old values are reloaded.
        /// THIS IS THE ONLY PLACE WHERE SHOWING USER INTERFACE IS ALLOWED!
        /// </summary>
        public void SetupDialog()
        {
            // consider only showing the setup dialog if not connected
            // or call a different dialog if connected
            if (IsConnected)
                System.Windows.Forms.MessageBox.Show("Already connected, just press OK");

            using (SetupDialogForm F = new SetupDialogForm())
            using (ASCOM.Utilities.Profile P = new ASCOM.Utilities.Profile())
            {
                P.DeviceType = "Camera";
                // Missing Profile keys are seeded with defaults first, so the reads below never
                // get an empty string.
                if (P.GetValue(s_csDriverID, "Gain", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "Gain", "0");
                if (P.GetValue(s_csDriverID, "Offset", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "Offset", "125");    
                if (P.GetValue(s_csDriverID, "TECProtect", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "TECProtect", "false");
                if (P.GetValue(s_csDriverID, "CLAMP", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "CLAMP", "false");
                if (P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "ReadoutSpeed", "0");
                if (P.GetValue(s_csDriverID, "FocusMode", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "FocusMode", "false");
                if (P.GetValue(s_csDriverID, "EffectiveAreaOnly", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "EffectiveAreaOnly", "false");
                if (P.GetValue(s_csDriverID, "ShowProgressBar", string.Empty) == "")
                    P.WriteValue(s_csDriverID, "ShowProgressBar", "false");

                // Convert.ToByte throws on Profile values outside 0 to 255 or values that are not
                // numbers.
                F.trackBarGain.Value = Convert.ToByte(P.GetValue(s_csDriverID, "Gain", string.Empty));
                F.trackBarOffset.Value = Convert.ToByte(P.GetValue(s_csDriverID, "Offset", string.Empty));
                if (P.GetValue(s_csDriverID, "TECProtect", string.Empty) == "false")
                    F.checkBoxTEC.Checked = false;
                else
                    F.checkBoxTEC.Checked = true; 
                if (P.GetValue(s_csDriverID, "CLAMP", string.Empty) == "false")
                    F.checkBoxClamp.Checked = false;
                else
                    F.checkBoxClamp.Checked = true;
                if (P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty) == "1")
                    F.radioButtonHighSpeed.Checked = true;
                if (P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty) == "0")
                    F.radioButtonNormalSpeed.Checked = true;
                if (P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty) == "2")
                    F.radioButtonSlowSpeed.Checked = true;
                if (P.GetValue(s_csDriverID, "FocusMode", string.Empty) == "false")
                    F.checkFocus.Checked = false;
                else
                    F.checkFocus.Checked = true;
                if (P.GetValue(s_csDriverID, "EffectiveAreaOnly", string.Empty) == "false")
                    F.checkBoxOnly.Checked = false;
                else
                    F.checkBoxOnly.Checked = true;
                if (P.GetValue(s_csDriverID, "ShowProgressBar", string.Empty) == "false")
                    F.checkShowBar.Checked = false;
                else
                    F.checkShowBar.Checked = true;
                
                F.labelGainNum.Text = P.GetValue(s_csDriverID, "Gain", string.Empty);
                F.labelOffsetNum.Text= P.GetValue(s_csDriverID, "Offset", string.Empty);

                // Lock check Mode 1
                if (C_Connected == false)
                    F.checkBoxOnly.Enabled = true;
                else
                    F.checkBoxOnly.Enabled = false;

                // Lock check Mode 2
                if (C_Connected == false)
                    F.checkShowBar.Enabled = true;
                else
                    F.checkShowBar.Enabled = false;
                
                F.label1.Text = ASCOMDriverVersion + " FW:" + FirmwareVersion;
                if (F.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                P.WriteValue(s_csDriverID, "Gain", F.trackBarGain.Value.ToString());
                P.WriteValue(s_csDriverID, "Offset", F.trackBarOffset.Value.ToString());
                if (F.checkBoxTEC.Checked.ToString() == "False")
                    P.WriteValue(s_csDriverID, "TECProtect", "false");
                else
                    P.WriteValue(s_csDriverID, "TECProtect", "true");
                if (F.checkBoxClamp.Checked.ToString() == "False")
                    P.WriteValue(s_csDriverID, "CLAMP", "false");
                else
                    P.WriteValue(s_csDriverID, "CLAMP", "true");
                if (F.checkFocus.Checked.ToString() == "False")
                    P.WriteValue(s_csDriverID, "FocusMode", "false");
                else
                    P.WriteValue(s_csDriverID, "FocusMode", "true");
                if (F.checkBoxOnly.Checked.ToString() == "False")
                    P.WriteValue(s_csDriverID, "EffectiveAreaOnly", "false");
                else
                    P.WriteValue(s_csDriverID, "EffectiveAreaOnly", "true");
                if (F.checkShowBar.Checked.ToString() == "False")
                    P.WriteValue(s_csDriverID, "ShowProgressBar", "false");
                else
                    P.WriteValue(s_csDriverID, "ShowProgressBar", "true");
                if (F.radioButtonHighSpeed.Checked == true)
                    P.WriteValue(s_csDriverID, "ReadoutSpeed", "1");
                if (F.radioButtonNormalSpeed.Checked == true)
                    P.WriteValue(s_csDriverID, "ReadoutSpeed", "0");
                if (F.radioButtonSlowSpeed.Checked == true)
                    P.WriteValue(s_csDriverID, "ReadoutSpeed", "2");

                Common.C_Gain = Convert.ToByte(P.GetValue(s_csDriverID, "Gain", string.Empty));
                Common.C_Offset = Convert.ToByte(P.GetValue(s_csDriverID, "Offset", string.Empty));
                Common.C_ReadoutSpeed = Convert.ToByte(P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty));
                // TEC protection caps cooler PWM at 200 instead of 255.
                if (P.GetValue(s_csDriverID, "TECProtect", string.Empty) == "false")
                    C_MaxPWM = 255;
                else
                    C_MaxPWM = 200;
                if (P.GetValue(s_csDriverID, "CLAMP", string.Empty) == "false")
                    C_Clamp = false;
                else
                    C_Clamp = true;

                // Any nonzero speed, including slow (2), is labelled High Speed on the
                // fast-setting button.
                if (Common.C_ReadoutSpeed == 0)
                {
                    FS.button1.BackColor = System.Drawing.Color.FromArgb(0x80, 0xff, 0x80);
                    FS.button1.Text = "Normal Speed";
                }
                else
                {
                    FS.button1.BackColor = System.Drawing.Color.FromArgb(0xff, 0x80, 0x80);
                    FS.button1.Text = "High Speed";
                }
            }
        }

        public void Download()
        {
            isPaired = false;
            Dll.C_readUSB2B(reg.devname, P_Size, Total_P[0], ImgData, Posi);
        }

        /// <summary>
        /// Moves the subframe origin into the effective area by a fixed margin for each binning.
        /// For example, bin 1 with StartX 0 reads from column 50 and row 24. When the effective
        /// area is off, the origin is passed through unchanged. Any other binning keeps the
        /// previous offsets.
        /// </summary>
        public void ChangeStartValue(Int32 Binning)
        {
            if (C_ShowEffArea == true)
            {
                if (Binning == 1)
                {
                    C_StandardStartX = C_StartX + 50;
                    C_StandardStartY = C_StartY + 24;
                }
                else if (Binning == 2)
                {
                    C_StandardStartX = C_StartX + 30;
                    C_StandardStartY = C_StartY + 14;
                }
                else if (Binning == 4)
                {
                    C_StandardStartX = C_StartX + 14;
                    C_StandardStartY = C_StartY + 8;
                }
            }
            else
            {
                C_StandardStartX = C_StartX;
                C_StandardStartY = C_StartY;
            }
        }

        /// <summary>
        /// Runs on the worker thread started by StartExposure, and returns the camera to idle with
        /// the image marked ready only after the download thread stops running. Duration is in
        /// milliseconds here, not seconds.
        /// </summary>
        public void Exposure(Int32 Duration)
        {
            Int32 timer;
            ChangeStartValue(this.C_BinX);
            reg.devname = DevName;
            reg.Gain = Common.C_Gain;
            reg.Offset = Common.C_Offset;
            reg.Exptime = (UInt32)Duration;

            // LineSize is always the full binned width, so X subframing is not done by the camera.
            // The X crop happens later, when ImageArray copies the pixels out. Only the Y window
            // is reduced through SKIP_TOP and SKIP_BOTTOM.
            if (this.C_BinX == 1 && this.C_BinY == 1)
            {
                // A frame counts as full only when it starts at 0,0 and matches CameraXSize by
                // CameraYSize. Those sizes shrink when EffectiveAreaOnly is on, so a full
                // effective-area frame also counts as full: the whole sensor is read out, and
                // ImageArray skips the margin.
                isSubFrame = (C_StartX != 0 || C_StartY != 0 || C_NumX != C_CameraXSize || C_NumY != C_CameraYSize);

                if (!isSubFrame)
                {
                    reg.LineSize = 3468;
                    reg.VerticalSize = 2728;
                    reg.SKIP_TOP = 0;
                    reg.SKIP_BOTTOM = 0;
                }
                else
                {
                    reg.LineSize = 3468;
                    reg.VerticalSize = (UInt16)this.C_NumY;
                    reg.SKIP_TOP = (UInt16)this.C_StandardStartY;
                    // The skip values must sum with VerticalSize to the full binned height, here
                    // 2728 rows. For example, NumY 1000 with start 100 gives SKIP_BOTTOM = 2728 -
                    // 1000 - 100 = 1628. If start plus NumY is larger than 2728, the UInt16 cast
                    // wraps around.
                    reg.SKIP_BOTTOM = (UInt16)(2728 - reg.VerticalSize - reg.SKIP_TOP);
                }

                reg.HBIN = 1;
                reg.VBIN = 1;
                P_Size = 102400;
                reg.TopSkipPix = 0;
            }
            else if (C_BinX == 2 && C_BinY == 2)
            {
                isSubFrame = (C_StartX != 0 || C_StartY != 0 || C_NumX != C_CameraXSize/2 || C_NumY != C_CameraYSize/2);
                
                if (!isSubFrame)
                {
                    reg.LineSize = 1736;
                    reg.VerticalSize = 1364;
                    reg.SKIP_TOP = 0;
                    reg.SKIP_BOTTOM = 0;
                }
                else
                {
                    reg.LineSize = 1736;
                    reg.VerticalSize = (UInt16)this.C_NumY;
                    reg.SKIP_TOP = (UInt16)this.C_StandardStartY;
                    reg.SKIP_BOTTOM = (UInt16)(1364 - reg.VerticalSize - reg.SKIP_TOP);
                }

                reg.HBIN = 2;
                reg.VBIN = 2;
                P_Size = 51200; 
                reg.TopSkipPix = 0;
            }
            else if (C_BinX == 4)
            {
                isSubFrame = (C_StartX != 0 || C_StartY != 0 || C_NumX != C_CameraXSize / 4 || C_NumY != C_CameraYSize / 4);
                
                if (!isSubFrame)
                {
                    reg.LineSize = 1736;
                    reg.VerticalSize = 682;
                    reg.SKIP_TOP = 0;
                    reg.SKIP_BOTTOM = 0;
                    // Bin 4 uses a different transfer packet size for full frames and for
                    // subframes, unlike bins 1 and 2.
                    P_Size = 0xC800;
                }
                else
                {
                    reg.LineSize = 1736;
                    reg.VerticalSize = (UInt16)this.C_NumY;
                    reg.SKIP_TOP = (UInt16)this.C_StandardStartY;
                    reg.SKIP_BOTTOM = (UInt16)(682 - reg.SKIP_TOP - reg.VerticalSize);
                    P_Size = 0x1000;
                }
                reg.VBIN = 4;
                reg.HBIN = 2;
                
                reg.TopSkipPix = 0;
            }

            reg.AMPVOLTAGE = 1;
            reg.DownloadSpeed = Common.C_ReadoutSpeed;
            reg.LiveVideo_BeginLine = 0;
            reg.AnitInterlace = 0;
            reg.MultiFieldBIN = 0;
            reg.TgateMode = 0;
            reg.ShortExposure = 0;
            reg.VSUB = 0;
            reg.TransferBIT = 0;
            reg.TopSkipNull = 30;
            reg.MechanicalShutterMode = 0;
            reg.DownloadCloseTEC = 0;
            reg.SDRAM_MAXSIZE = 100;
            reg.ClockADJ = 0;
            // Exposures longer than 30 ms are sent as long exposures with 30 ms taken off the
            // register time. Anything of 30 ms or less is flagged as a short exposure and keeps
            // its value. For example, 1000 ms is sent as 970 with ShortExposure = 0, and 20 ms is
            // sent as 20 with ShortExposure = 1.
            if (reg.Exptime > 30)
            {
                reg.ShortExposure = 0;
               
                reg.Exptime = reg.Exptime - 30;
                
            }
            else
                reg.ShortExposure = 1;
           
            reg.ADCSEL = 0;

            reg.Trig = 0;
            if (C_Clamp == true)
                reg.CLAMP = 1;
            else
                reg.CLAMP = 0;

            reg.MotorHeating = 1;
            reg.WindowHeater = 1;
            Dll.C_sendRegisterQHYCCDOld(reg, P_Size, Total_P, PatchNumber);
            Dll.beginVideo(reg.devname);

            C_CameraState = CameraStates.cameraExposing;

            if (isShowProgressBar == false)
            {
                C_CameraState = CameraStates.cameraExposing;
                exposureStart = DateTime.Now;
                timer = 0;
                // The wait loop compares against reg.Exptime after the 30 ms trim, so a long
                // exposure is polled for 30 ms less than requested. StopExposure ends the loop
                // early by setting onForceStop.
                while (timer < reg.Exptime && !onForceStop)
                {
                    Thread.Sleep(10);
                    timer = (Int32)((DateTime.Now.Ticks - exposureStart.Ticks) / TimeSpan.TicksPerMillisecond);
                }
                C_CameraState = CameraStates.cameraReading;
                // onForceStop is cleared here so the next exposure starts unstopped. This has to
                // happen after the wait loop, or a stop request arriving during the loop would be
                // lost.
                onForceStop = false;
                C_CameraState = CameraStates.cameraDownload;
                // The download runs on a second thread while this thread polls its ThreadState.
                // Posi[0] is the transfer position the vendor call writes back, and it drives the
                // download progress bar.
                threadDownload = new Thread(() => Download());
                threadDownload.Start();
                
                Posi[0] = 0;

                // This loop only checks for ThreadState.Running. If the thread is still Unstarted
                // when it is first checked, the loop exits at once and the image is marked ready
                // before the data has arrived.
                while (threadDownload.ThreadState == ThreadState.Running)
                {
                    System.Threading.Thread.Sleep(20);
                }
            }
            else
            {
                C_CameraState = CameraStates.cameraExposing;
                exposureStart = DateTime.Now;
                timer = 0;

                FS.progressBarExpTime.Maximum = 1;
                FS.progressBarExpTime.Value = 0;
                if (reg.Exptime > 0)
                    FS.progressBarExpTime.Maximum = (Int32)reg.Exptime;
                while (timer < reg.Exptime && !onForceStop)
                {
                    System.Threading.Thread.Sleep(10);
                    FS.progressBarExpTime.Value = timer;
                    timer = (Int32)((DateTime.Now.Ticks - exposureStart.Ticks) / TimeSpan.TicksPerMillisecond);
                }

                FS.progressBarExpTime.Value = FS.progressBarExpTime.Maximum;
                onForceStop = false;
                C_CameraState = CameraStates.cameraReading;
                FS.progressBarDownload.Value = 0;
                FS.progressBarDownload.Maximum = 200;
                C_CameraState = CameraStates.cameraDownload;
                threadDownload = new Thread(() => Download());
                threadDownload.Start();
                
                FS.progressBarDownload.Value = 0;
                // Total_P[0] is filled by sendRegisterQHYCCDOld, so it holds the transfer total
                // for the current register set. A total of zero leaves the maximum at 200 so the
                // bar stays valid.
                if (Total_P[0] > 0)
                    FS.progressBarDownload.Maximum = (Int32)(Total_P[0]);
                Posi[0] = 0;

                while (threadDownload.ThreadState == ThreadState.Running)
                {
                    timer = (Int32)Posi[0];
                    // Values outside 1 to Maximum-1 are skipped, because setting Value beyond
                    // Maximum throws in Windows Forms.
                    if (timer > 0 && timer < FS.progressBarDownload.Maximum)
                        FS.progressBarDownload.Value = timer;
                    Thread.Sleep(10);
                }
                FS.progressBarDownload.Value = FS.progressBarDownload.Maximum;
            }
            
            C_CameraState = CameraStates.cameraIdle;
            C_ImageReady = true;
        }

        public ArrayList SupportedActions
        {
            get
            {
                tl.LogMessage("SupportedActions Get", "Returning empty arraylist");
                return new ArrayList();
            }
        }

        public string Action(string actionName, string actionParameters)
        {
            throw new ASCOM.ActionNotImplementedException("Action " + actionName + " is not implemented by this driver");
        }

        public void CommandBlind(string command, bool raw)
        {
            CheckConnected("CommandBlind");

            CommandString(command, raw);
            throw new ASCOM.MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            CheckConnected("CommandBool");

            CommandString(command, raw);
            throw new ASCOM.MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            CheckConnected("CommandString");

            throw new ASCOM.MethodNotImplementedException("CommandString");
        }

        public void Dispose()
        {
            Connected = false;
            // Clean up the tracelogger and util objects
            tl.Enabled = false;
            tl.Dispose();
            tl = null;
            utilities.Dispose();
            utilities = null;
        }

        /// <summary>
        /// Polls the shared filter request every 500 ms. When the flag is 1, the flag is
        /// acknowledged and the wheel position is sent twice, one second apart, with vendor request
        /// 0xC1.
        /// </summary>
        public void aTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            Filter.get_filter_color(ref colorFilter);
            flag[0] = colorFilter[0];
            filterPosition[0] = colorFilter[1];
            if (flag[0] == 1)
            {
                Filter.set_filter_flag();
                pos[0] = (byte)(filterPosition[0]);

                Dll.C_vendTXD(DevName, 0xC1, 1, this.pos);
                System.Threading.Thread.Sleep(1000);
                Dll.C_vendTXD(DevName, 0xC1, 1, this.pos);
            }
        }


        public void create_aTimer()
        {
            aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new System.Timers.ElapsedEventHandler(aTimer_Elapsed);
            aTimer.Interval = 500;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }
        public void start_aTimer()
        {
            aTimer.Start();
        }
        public void stop_aTimer()
        {
            if (aTimer != null)
                aTimer.Stop();

        }
        public bool Connected
        {
            get
            {
                tl.LogMessage("Connected Get", IsConnected.ToString());
                return IsConnected;
            }
            set
            {
                tl.LogMessage("Connected Set", value.ToString());
                if (value == IsConnected)
                    return;

                if (value)
                {
                    tl.LogMessage("Connected Set", "Connecting to port " + comPort);
                    // The camera is closed before it is opened so that an earlier session left
                    // open does not block openCamera.
                    Dll.closeCamera("");

                    if (Dll.openCamera(DevName) == 1)
                    {
                        Filter.init_filter();

                        this.C_Connected = true;
                        this.FS.Visible = true;
                        ASCOM.Utilities.Profile P = new ASCOM.Utilities.Profile();
                        P.DeviceType = "Camera";

                        byte[] temp = new byte[10];
                        Dll.C_getCameraCode(DevName, temp);
                        // The firmware string is built from the camera code: the high and low
                        // nibbles of byte 0, then byte 2. For example, 0x23 and 5 give "2-3-5".
                        FirmwareVersion = (temp[0] >> 4) + "-" + (temp[0] & 0x0F) + "-" + temp[2];
                        if (P.GetValue(s_csDriverID, "Gain", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "Gain", "0");
                        if (P.GetValue(s_csDriverID, "Offset", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "Offset", "125");
                        if (P.GetValue(s_csDriverID, "TECProtect", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "TECProtect", "false");
                        if (P.GetValue(s_csDriverID, "CLAMP", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "CLAMP", "false");
                        if (P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "ReadoutSpeed", "0");
                        if (P.GetValue(s_csDriverID, "FocusMode", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "FocusMode", "false");
                        if (P.GetValue(s_csDriverID, "EffectiveAreaOnly", string.Empty) == "")
                            P.WriteValue(s_csDriverID, "EffectiveAreaOnly", "false");

                        Common.C_Gain = Convert.ToByte(P.GetValue(s_csDriverID, "Gain", string.Empty));
                        Common.C_Offset = Convert.ToByte(P.GetValue(s_csDriverID, "Offset", string.Empty));
                        Common.C_ReadoutSpeed = Convert.ToByte(P.GetValue(s_csDriverID, "ReadoutSpeed", string.Empty));

                        if (Common.C_ReadoutSpeed == 0)
                        {
                            FS.button1.BackColor = System.Drawing.Color.FromArgb(0x80, 0xff, 0x80);
                            FS.button1.Text = "Normal Speed";
                        }
                        else
                        {
                            FS.button1.BackColor = System.Drawing.Color.FromArgb(0xff, 0x80, 0x80);
                            FS.button1.Text = "High Speed";
                        }

                        if (P.GetValue(s_csDriverID, "TECProtect", string.Empty) == "false")
                            C_MaxPWM = 255;
                        else
                            C_MaxPWM = 200;
                      
                        if (P.GetValue(s_csDriverID, "CLAMP", string.Empty) == "false")
                            C_Clamp = false;
                        else
                            C_Clamp = true;
                        // The effective-area option shrinks the reported sensor size. It is read
                        // only at connect time, which is why the setup dialog locks that checkbox
                        // while connected.
                        if (P.GetValue(s_csDriverID, "EffectiveAreaOnly", string.Empty) == "false")
                        {
                            C_ShowEffArea = false;
                            C_CameraXSize = 3468;
                            C_CameraYSize = 2728;
                        }
                        else
                        {
                            C_ShowEffArea = true;
                            C_CameraXSize = 3389;
                            C_CameraYSize = 2588;
                     
                        }
                        if (P.GetValue(s_csDriverID, "ShowProgressBar", string.Empty) == "false")
                        {
                            this.isShowProgressBar = false;
                            this.FS.Height= 62;
                        }
                        else
                        {
                            this.isShowProgressBar = true;
                            this.FS.Height = 88;
                        }
                        P.Dispose();
                        // The filter timer is created on each connect. Disconnect only stops it,
                        // so a reconnect adds a new timer.
                        create_aTimer();
                        start_aTimer();

                    }
                    else
                    {
                        stop_aTimer();
                        Dll.closeCamera("");
                        this.C_Connected = false;
                        throw new Exception("The method or operation is not implemented.");
                    }
                }
                else
                {
                    tl.LogMessage("Connected Set", "Disconnecting from port " + comPort);
                    stop_aTimer();
                    Dll.closeCamera("");
                    this.FS.Visible = false;
                    Filter.close_filter();
                    this.C_Connected = false;

                }
            }
        }

        public string Description
        {
            get
            {
                tl.LogMessage("Description Get", s_csDriverDescription);
                return C_Description;
            }
        }

        public string DriverInfo
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverInfo = "Information about the driver itself. Version: " + String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                tl.LogMessage("DriverInfo Get", driverInfo);
                return driverInfo;
            }
        }

        public string DriverVersion
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverVersion = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                tl.LogMessage("DriverVersion Get", driverVersion);
                return driverVersion;
            }
        }

        public short InterfaceVersion
        {
            // set by the driver wizard
            get
            {
                tl.LogMessage("InterfaceVersion Get", "2");
                return Convert.ToInt16("2");
            }
        }

        public string Name
        {
            get
            {
                string name = "Short driver name - please customise";
                tl.LogMessage("Name Get", name);
                return name;
            }
        }
        #endregion

        #region ICamera Implementation
        /// <summary>
        /// Aborts the current exposure, if any, and returns the camera to Idle state.
        /// </summary>
        public void AbortExposure()
        {
            tl.LogMessage("AbortExposure", "Abort Exposure");

            if (C_CameraState == CameraStates.cameraExposing)
            {
                Dll.sendAbortCapture(DevName);
                // thread is the exposure thread from StartExposure, so this throws if no exposure
                // was ever started.
                thread.Abort();
                C_CameraState = CameraStates.cameraIdle;


            }
            else if (C_CameraState == CameraStates.cameraReading)
                C_CameraState = CameraStates.cameraWaiting;
        }

        /// <summary>
        /// X offset of Bayer matrix, as defined in SensorType.
        /// </summary>
        public short BayerOffsetX
        {
            get
            {
                tl.LogMessage("BayerOffsetX Get Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("BayerOffsetX", false);
            }
        }

        /// <summary>
        /// Y offset of Bayer matrix, as defined in SensorType.
        /// </summary>
        public short BayerOffsetY
        {
            get
            {
                tl.LogMessage("BayerOffsetY Get Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("BayerOffsetX", true);
            }
        }

        /// <summary>
        /// Returns the current camera binning mode in the X direction, or sets the camera binning mode for both X and Y to the same value.
        /// </summary>
        public short BinX
        {
            get
            {
                tl.LogMessage("BinX Get", this.C_BinX.ToString());
                return C_BinX;
            }
            set
            {
                tl.LogMessage("BinX Set", value.ToString());
                C_BinX = value;
            }
        }

        /// <summary>
        /// Returns the current camera binning mode in the Y direction.
        /// </summary>
        public short BinY
        {
            get
            {
                tl.LogMessage("BinY Get", this.C_BinY.ToString());
                return C_BinY;
            }
            set
            {
                tl.LogMessage("BinY Set", value.ToString());
                C_BinY = value;
            }
        }

        /// <summary>
        /// Returns the current CCD temperature in degrees Celsius.
        /// </summary>
        public double CCDTemperature
        {
            get
            {
                if (!IsConnected)
                {
                    tl.LogMessage("CCDTemperature Get Get", "Not implemented");
                    throw new ASCOM.PropertyNotImplementedException("CCDTemperature", false);
                }

                // Gain, offset and speed changed in the fast-setting window are saved to the
                // Profile here. Only speeds 0 and 1 are saved.
                if (Common.FastSettingChanged == true)
                {
                    ASCOM.Utilities.Profile P = new ASCOM.Utilities.Profile();
                    P.DeviceType = "Camera";
                    P.WriteValue(s_csDriverID, "Gain", Common.C_Gain.ToString());
                    P.WriteValue(s_csDriverID, "Offset", Common.C_Offset.ToString());
                    if (Common.C_ReadoutSpeed == 0)
                        P.WriteValue(s_csDriverID, "ReadoutSpeed", "0");
                    if (Common.C_ReadoutSpeed == 1)
                        P.WriteValue(s_csDriverID, "ReadoutSpeed", "1");
                    P.Dispose();
                    Common.FastSettingChanged = false;
                }
                // The cooler is driven from this getter, so temperature is only regulated while
                // the client polls it. The vendor call runs on every second poll and is skipped
                // during readout and download so it does not disturb the USB transfer.
                temperaturePolls++;
                if (temperaturePolls % 2 == 0 && C_CameraState != CameraStates.cameraReading && C_CameraState != CameraStates.cameraDownload)
                {

                    Dll.C_TempControl(DevName, C_TargetTemp, C_CoolerOn ? C_MaxPWM : (byte)0, currentTemp, currentPWM);
                    // PWM 0 to 255 is mapped onto a whole percentage, with 0.5 added as rounding.
                    // For example, a PWM of 200 gives 78.
                    C_CoolerPower = (int)(currentPWM[0] / 255.0 * 100 + 0.5);
                    C_CCDTEMP = currentTemp[0];
                }
                return C_CCDTEMP;
            }
        }

        /// <summary>
        /// Returns the current camera operational state.
        /// </summary>
        public CameraStates CameraState
        {
            get
            {
                tl.LogMessage("CameraState Get", CameraStates.cameraIdle.ToString());
                return C_CameraState;
            }
        }

        /// <summary>
        /// Returns the width of the camera picture in pixels.
        /// </summary>
        public int CameraXSize
        {
            get
            {
                tl.LogMessage("CameraXSize Get", C_CameraXSize.ToString());
                return C_CameraXSize;
            }
        }

        /// <summary>
        /// Returns the height of the camera picture in pixels.
        /// </summary>
        public int CameraYSize
        {
            get
            {
                tl.LogMessage("CameraYSize Get", C_CameraYSize.ToString());
                return C_CameraYSize;
            }
        }

        /// <summary>
        /// Returns true if the camera can abort exposures; false if not.
        /// </summary>
        public bool CanAbortExposure
        {
            get
            {
                tl.LogMessage("CanAbortExposure Get", C_CanAbortExposure.ToString());
                return C_CanAbortExposure;
            }
        }

        /// <summary>
        /// Returns a flag showing whether this camera supports asymmetric binning.
        /// </summary>
        public bool CanAsymmetricBin
        {
            get
            {
                tl.LogMessage("CanAsymmetricBin Get", C_CanAsymmetricBin.ToString());
                return C_CanAsymmetricBin;
            }
        }

        /// <summary>
        /// Indicates whether this camera has a fast readout mode.
        /// </summary>
        public bool CanFastReadout
        {
            get
            {
                tl.LogMessage("CanFastReadout Get", false.ToString());
                return false;
            }
        }

        /// <summary>
        /// If true, the camera's cooler power setting can be read.
        /// </summary>
        public bool CanGetCoolerPower
        {
            get
            {
                tl.LogMessage("CanGetCoolerPower Get", C_CanGetCoolerPower.ToString());
                return C_CanGetCoolerPower;
            }
        }

        /// <summary>
        /// Indicates whether the camera can pulse guide.
        /// </summary>
        public bool CanPulseGuide
        {
            get
            {
                tl.LogMessage("CanPulseGuide Get", C_CanPulseGuide.ToString());
                return C_CanPulseGuide;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the CCD's temperature setpoint can be set or not.
        /// </summary>
        public bool CanSetCCDTemperature
        {
            get
            {
                tl.LogMessage("CanSetCCDTemperature Get", C_CanSetCCDTemperature.ToString());
                return C_CanSetCCDTemperature;
            }
        }

        /// <summary>
        /// Returns a flag indicating whether this camera can stop an exposure that is in progress.
        /// </summary>
        public bool CanStopExposure
        {
            get
            {
                tl.LogMessage("CanStopExposure Get", C_CanStopExposure.ToString());
                return C_CanStopExposure;
            }
        }

        /// <summary>
        /// Turns on and off the camera cooler.True = cooler on, False = cooler off.
        /// </summary>
        public bool CoolerOn
        {
            get
            {
                tl.LogMessage("CoolerOn Get Get", C_CoolerOn.ToString());
                return C_CoolerOn;
            }
            set
            {
                tl.LogMessage("CoolerOn Set Get", value.ToString());
                C_CoolerOn = value;
            }
        }

        /// <summary>
        /// Returns the present and the current power level of the cooler in percent.
        /// </summary>
        public double CoolerPower
        {
            get
            {
                tl.LogMessage("CoolerPower Get Get", C_CoolerPower.ToString());
                return C_CoolerPower;
            }
        }

        /// <summary>
        /// Returns the gain of the camera in photoelectrons per A/D unit.
        /// </summary>
        public double ElectronsPerADU
        {
            get
            {
                tl.LogMessage("ElectronsPerADU Get Get", C_ElectronsPerADU.ToString());
                return C_ElectronsPerADU;
            }
        }

        /// <summary>
        /// The maximum exposure time of this camera, in seconds.
        /// </summary>
        public double ExposureMax
        {
            get
            {
                return 31536000;
            }
        }

        /// <summary>
        /// The minimum exposure time of this camera, in seconds.
        /// </summary>
        public double ExposureMin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The smallest increment in exposure time supported by this camera, in seconds.
        /// </summary>
        public double ExposureResolution
        {
            get
            {
                tl.LogMessage("ExposureResolution Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("ExposureResolution", false);
            }
        }

        /// <summary>
        /// Turns on and off faster readout mode.
        /// </summary>
        public bool FastReadout
        {
            get
            {
                tl.LogMessage("FastReadout Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("FastReadout", false);
            }
            set
            {
                tl.LogMessage("FastReadout Set", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("FastReadout", true);
            }
        }

        /// <summary>
        /// Reports the full well capacity of the camera.
        /// </summary>
        public double FullWellCapacity
        {
            get
            {
                tl.LogMessage("FullWellCapacity Get", C_FullWellCapacity.ToString());
                return C_FullWellCapacity;
            }
        }

        /// <summary>
        /// Gets and sets the gain of the camera in photoelectrons per A/D unit.
        /// </summary>
        public short Gain
        {
            get
            {
                tl.LogMessage("Gain Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("Gain", false);

            }
            set
            {
                tl.LogMessage("Gain Set", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("Gain", true);
            }
        }

        /// <summary>
        /// Maximum value of Gain.
        /// </summary>
        public short GainMax
        {
            get
            {
                tl.LogMessage("GainMax Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("GainMax", false);
            }
        }

        /// <summary>
        /// Minimum value of Gain.
        /// </summary>
        public short GainMin
        {
            get
            {
                tl.LogMessage("GainMin Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("GainMin", true);
            }
        }

        /// <summary>
        /// List of Gain names supported by the camera.
        /// </summary>
        public ArrayList Gains
        {
            get
            {
                tl.LogMessage("Gains Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("Gains", true);
            }
        }

        /// <summary>
        /// Returns a flag showing whether this camera has a mechanical shutter.
        /// </summary>
        public bool HasShutter
        {
            get
            {
                tl.LogMessage("HasShutter Get", C_HasShutter.ToString());
                return C_HasShutter;
            }
        }

        /// <summary>
        /// Returns the current heat sink temperature (called "ambient temperature" by some manufacturers) in degrees Celsius
        /// </summary>
        public double HeatSinkTemperature
        {
            get
            {
                tl.LogMessage("HeatSinkTemperature Get", C_HeatSinkTemperature.ToString());
                return C_HeatSinkTemperature;
            }
        }

        /// <summary>
        /// Returns an array of int that contains the image.
        /// </summary>
        public object ImageArray
        {
            get
            {
                if (!C_Connected)
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                
                // Blocks the caller until the exposure thread sets the image ready. If no exposure
                // was ever started, the wait never ends.
                while (!C_ImageReady)
                    Thread.Sleep(20);

                int[,] ImageAry = new int[C_NumX, C_NumY];
                int WidthLine =0;
                int startX = C_StandardStartX;
                int startY = C_StandardStartY;

                // The row stride in source samples depends on BinY and matches the LineSize the
                // camera was sent, or half of it after the bin 4 pairing. Any other binning
                // returns an all-zero array.
                if(C_BinY==1)
                    WidthLine = 3468;
                else if(C_BinY==2)
                        WidthLine = 1736;
                else if (C_BinY == 4)
                {
                    WidthLine = 868;
                }
                else
                    return ImageAry; //其它尺寸还未处理

                UInt64 i = 0;
                UInt64 j = 0;
              
                i = (UInt64)reg.TopSkipPix <<1;
                j = (UInt64)reg.TopSkipPix<<1;
                long Temp;
                if (C_BinY == 4 && !isPaired)
                {
                    // In bin 4 this pass sums each pair of adjacent big-endian samples into one
                    // value, clamped to MaxADU. The results are written back in place at half the
                    // rate, so j never overtakes i. For example, 0x0100 + 0x0200 gives 0x0300.
                    // It covers every row read out, and runs once per download.
                    isPaired = true;
                    while (i < (UInt64)(reg.VerticalSize * WidthLine << 2))
                    {
                        Temp = ImgData[i+1] + ImgData[i] * 256 + ImgData[i + 3] + ImgData[i + 2] * 256;
                        if (Temp > C_MaxADU) Temp = C_MaxADU;
                        ImgData[j] = (byte)(Temp / 256);
                        // Because >> binds tighter than &, this evaluates as Temp & (0xFF00 >> 8),
                        // which is Temp & 0xFF.
                        ImgData[j + 1] = (byte)(Temp & 0xFF00 >> 8);
                        i += 4;
                        j += 2;
                    }

                    i = (UInt64)reg.TopSkipPix << 1;
                    j = 0;
                }
                
                int PixelFromYRow;
                // A subframe was already cropped vertically by the camera through SKIP_TOP, so no
                // rows are skipped here. A full frame skips StandardStartY rows, which is nonzero
                // only when the effective area is on.
                if (isSubFrame)
                    PixelFromYRow = 0;
                else
                    PixelFromYRow = startY;
                i = (UInt64)reg.TopSkipPix << 1;
                for (int y = 0; y < PixelFromYRow; y++)
                {
                    i += (UInt64)WidthLine<<1;
                }
                
                for (int y = 0; y < C_NumY; y++)
                {
                    i += (UInt64)startX << 1;
                    
                    for (int x = 0; x < C_NumX; x++)
                    {
                        // Samples arrive as big-endian 16-bit values, high byte first.
                        ImageAry[x, y] = (UInt16)(ImgData[i + 1] + ImgData[i] * 256);
                        i += 2;
                        j += 1;
                    }
                    // This step skips the rest of the source row past the crop. It assumes
                    // startX + NumX is no more than the stride; otherwise the offset goes
                    // negative and wraps around as UInt64.
                    i += (UInt64)(WidthLine - startX - C_NumX) << 1;
                }

                // The outer two rows and one column on each edge of a subframe are zeroed. This
                // needs NumY to be at least 2 and NumX at least 1, or the indexes go out of range.
                if (isSubFrame)
                {
                    for (int x = 0; x < C_NumX; x++)
                    {
                        ImageAry[x, 0] = 0;
                        ImageAry[x, 1] = 0;
                        ImageAry[x, C_NumY - 1] = 0;
                        ImageAry[x, C_NumY - 2] = 0;
                    }
                    for (int y = 0; y < C_NumY; y++)
                    {
                        ImageAry[0, y] = 0;
                        ImageAry[C_NumX - 1, y] = 0;
                    }

                }

                return ImageAry;
            }
        }

        /// <summary>
        /// same as ImageArray, but for COM interface instead of .NET
        /// </summary>
        public object ImageArrayVariant
        {
            get
            {
                return ImageArray;
            }
        }

        /// <summary>
        /// Returns a flag indicating whether the image is ready to be downloaded from the camera.
        /// </summary>
        public bool ImageReady
        {
            get
            {
                tl.LogMessage("ImageReady Get", this.C_ImageReady.ToString());
                return C_ImageReady;
            }
        }

        /// <summary>
        /// Indicates that the camera is pulse guideing.
        /// </summary>
        public bool IsPulseGuiding
        {
            get
            {
                tl.LogMessage("IsPulseGuiding Get", "Not implemented");
                return false;
            }
        }

        /// <summary>
        /// Reports the actual exposure duration in seconds (i.e. shutter open time).
        /// </summary>
        public double LastExposureDuration
        {
            get
            {
                if (C_ImageReady == false)
                {
                    tl.LogMessage("LastExposureDuration Get", "Throwing InvalidOperationException because of a call to LastExposureDuration before the first image has been taken!");
                    throw new ASCOM.InvalidOperationException("Call to LastExposureDuration before the first image has been taken!");
                }

                tl.LogMessage("LastExposureDuration Get", C_LastExposureDuration.ToString());
                return C_LastExposureDuration;
            }
        }

        /// <summary>
        /// Reports the actual exposure start in the FITS-standard CCYY-MM-DDThh:mm:ss[.sss...] format.
        /// </summary>
        public string LastExposureStartTime
        {
            get
            {
                if (C_ImageReady == false)
                {
                    tl.LogMessage("LastExposureStartTime Get", "Throwing InvalidOperationException because of a call to LastExposureStartTime before the first image has been taken!");
                    throw new ASCOM.InvalidOperationException("Call to LastExposureStartTime before the first image has been taken!");
                }
                C_LastExposureStartTime = this.exposureStart.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
                tl.LogMessage("LastExposureStartTime Get", C_LastExposureStartTime);
                return C_LastExposureStartTime;
            }
        }

        /// <summary>
        /// Reports the maximum ADU value the camera can produce.
        /// </summary>
        public int MaxADU
        {
            get
            {
                tl.LogMessage("MaxADU Get", C_MaxADU.ToString());
                return C_MaxADU;
            }
        }

        /// <summary>
        /// returns the maximum allowed binning for the X camera axis
        /// </summary>
        public short MaxBinX
        {
            get
            {
                tl.LogMessage("MaxBinX Get", C_MaxBinX.ToString());
                return C_MaxBinX;
            }
        }

        /// <summary>
        /// returns the maximum allowed binning for the Y camera axis
        /// </summary>
        public short MaxBinY
        {
            get
            {
                tl.LogMessage("MaxBinY Get", C_MaxBinY.ToString());
                return C_MaxBinY;
            }
        }

        /// <summary>
        /// Sets or returns the current subframe width
        /// </summary>
        public int NumX
        {
            get
            {
                tl.LogMessage("NumX Get", this.C_NumX.ToString());
                return C_NumX;
            }
            set
            {
                {
                    C_NumX = value;
                    tl.LogMessage("NumX set", value.ToString());
                }
            }
        }

        /// <summary>
        /// Sets or returns the current subframe height
        /// </summary>
        public int NumY
        {
            get
            {
                tl.LogMessage("NumY Get", this.C_NumY.ToString());
                return C_NumY;
            }
            set
            {
                {
                    C_NumY = value;
                    tl.LogMessage("NumY set", value.ToString());
                }
            }
        }

        /// <summary>
        /// Indicates the percentage completed of the current operation.
        /// </summary>
        public short PercentCompleted
        {
            get
            {
                tl.LogMessage("PercentCompleted Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("PercentCompleted", false);
            }
        }

        /// <summary>
        /// Returns the width of the CCD chip pixels in microns.
        /// </summary>
        public double PixelSizeX
        {
            get
            {
                tl.LogMessage("PixelSizeX Get", C_PixelSizeX.ToString());
                return C_PixelSizeX;
            }
        }

        /// <summary>
        /// Returns the height of the CCD chip pixels in microns.
        /// </summary>
        public double PixelSizeY
        {
            get
            {
                tl.LogMessage("PixelSizeY Get", C_PixelSizeY.ToString());
                return C_PixelSizeY;
            }
        }

        /// <summary>
        /// Activates the Camera's mount control sytem to instruct the mount to move in a particular direction for a given period of time
        /// </summary>
        public void PulseGuide(GuideDirections Direction, int Duration)
        {
            tl.LogMessage("PulseGuide", "Not implemented");
            throw new ASCOM.MethodNotImplementedException("PulseGuide");
        }

        /// <summary>
        /// Returns the current readout mode as an index into the list ReadoutModes.
        /// </summary>
        public short ReadoutMode
        {
            get
            {
                tl.LogMessage("ReadoutMode Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("ReadoutMode", false);
            }
            set
            {
                tl.LogMessage("ReadoutMode Set", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("ReadoutMode", true);
            }
        }

        /// <summary>
        /// Returns a list of available readout modes, such as "high speed"
        /// </summary>
        public ArrayList ReadoutModes
        {
            get
            {
                tl.LogMessage("ReadoutModes Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("ReadoutModes", false);
            }
        }

        /// <summary>
        /// Returns the name of the sensor used within the camera.
        /// </summary>
        public string SensorName
        {
            get
            {
                tl.LogMessage("SensorName Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("SensorName", false);
            }
        }

        /// <summary>
        /// Returns the type of the sensor used within the camera.
        /// </summary>
        public SensorType SensorType
        {
            get
            {
                tl.LogMessage("SensorType Get", "Not implemented");
                throw new ASCOM.PropertyNotImplementedException("SensorType", false);
            }
        }

        /// <summary>
        /// Gets or sets the current CCD temperature setpoint in degrees Celsius.
        /// </summary>
        public double SetCCDTemperature
        {
            get
            {
                tl.LogMessage("SetCCDTemperature Get", C_TargetTemp.ToString());
                return C_TargetTemp;
            }
            set
            {
                C_TargetTemp = value;
                tl.LogMessage("SetCCDTemperature Set", value.ToString());


            }
        }

        /// <summary>
        /// Starts an exposure
        /// </summary>
        public void StartExposure(double Duration, bool Light)
        {
            CheckConnected("StartExposure");
            if (C_Connected == true)
            {
                // Bin 3 is refused. The image is still marked ready, so a client waiting on
                // ImageReady does not hang.
                if (C_BinX == 3)
                {
                    System.Windows.Forms.MessageBox.Show("Not Support Bin3x3 Mode!");
                    C_ImageReady = true;
                }
                else
                {
                    // Waits for the previous exposure thread to return the camera to idle, so two
                    // exposures never share the register or image buffers.
                    while (C_CameraState != CameraStates.cameraIdle)
                    {
                        System.Threading.Thread.Sleep(10);
                    }


                    // ASCOM passes the duration in seconds. Exposure takes milliseconds, so 2.5 s
                    // becomes 2500.
                    int TimeMS = (int)(Duration * 1000);

                    C_ImageReady = false;
                    C_CameraState = CameraStates.cameraExposing;
                    thread = new System.Threading.Thread(() => Exposure(TimeMS));
                    thread.Start();

                    C_LastExposureDuration = Duration;
                }
            }
        }

        /// <summary>
        /// Sets or returns the current subframe X axis start position
        /// </summary>
        public int StartX
        {
            get
            {
                if (!C_Connected)
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                tl.LogMessage("StartX Get", this.C_StartX.ToString());
                return C_StartX;
            }
            set
            {
                {
                    if (!C_Connected)
                    {
                        throw new Exception("The method or operation is not implemented.");
                    }
                    C_StartX = value;
                    tl.LogMessage("StartX Set", value.ToString());
                }
            }
        }

        /// <summary>
        /// Sets or returns the current subframe Y axis start position
        /// </summary>
        public int StartY
        {
            get
            {
                if (!C_Connected)
                {
                    throw new Exception("The method or operation is not implemented.");
                }
                tl.LogMessage("StartY Get", this.C_StartY.ToString());
                return C_StartY;
            }
            set
            {
                {
                    if (!C_Connected)
                    {
                        throw new Exception("The method or operation is not implemented.");
                    }
                    C_StartY = value;
                    tl.LogMessage("StartY set", value.ToString());
                }
            }
        }

        /// <summary>
        /// Stops the current exposure, if any.
        /// </summary>
        public void StopExposure()
        {
            tl.LogMessage("StopExposure", "Stop Exposure");

            // A stop only raises the flag and tells the camera. The exposure thread still
            // downloads, and the image is then marked ready.
            if (C_CameraState == CameraStates.cameraExposing)
            {
                this.onForceStop = true;
                Dll.sendForceStop(DevName);

            }
            else if (C_CameraState == CameraStates.cameraReading)
            {
                C_CameraState = CameraStates.cameraWaiting;
            }
        }
        #endregion
        #region Private properties and methods
        // here are some useful properties and methods that can be used as required
        // to help with

        #region ASCOM Registration

        // Register or unregister driver for ASCOM. This is harmless if already
        // registered or unregistered. 
        //
        /// <summary>
        /// Register or unregister the driver with the ASCOM Platform.
        /// This is harmless if the driver is already registered/unregistered.
        /// </summary>
        /// <param name="bRegister">If <c>true</c>, registers the driver, otherwise unregisters it.</param>
        private static void RegUnregASCOM(bool bRegister)
        {
            using (var P = new ASCOM.Utilities.Profile())
            {
                P.DeviceType = "Camera";
                if (bRegister)
                {
                    P.Register(s_csDriverID, s_csDriverDescription);
                }
                else
                {
                    P.Unregister(s_csDriverID);
                }
            }
        }

        /// <summary>
        /// This function registers the driver with the ASCOM Chooser and
        /// is called automatically whenever this class is registered for COM Interop.
        /// </summary>
        /// <param name="t">Type of the class being registered, not used.</param>
        /// <remarks>
        /// This method typically runs in two distinct situations:
        /// <list type="numbered">
        /// <item>
        /// In Visual Studio, when the project is successfully built.
        /// For this to work correctly, the option <c>Register for COM Interop</c>
        /// must be enabled in the project settings.
        /// </item>
        /// <item>During setup, when the installer registers the assembly for COM Interop.</item>
        /// </list>
        /// This technique should mean that it is never necessary to manually register a driver with ASCOM.
        /// </remarks>
        [ComRegisterFunction]
        public static void RegisterASCOM(Type t)
        {
            RegUnregASCOM(true);
        }

        /// <summary>
        /// This function unregisters the driver from the ASCOM Chooser and
        /// is called automatically whenever this class is unregistered from COM Interop.
        /// </summary>
        /// <param name="t">Type of the class being registered, not used.</param>
        /// <remarks>
        /// This method typically runs in two distinct situations:
        /// <list type="numbered">
        /// <item>
        /// In Visual Studio, when the project is cleaned or prior to rebuilding.
        /// For this to work correctly, the option <c>Register for COM Interop</c>
        /// must be enabled in the project settings.
        /// </item>
        /// <item>During uninstall, when the installer unregisters the assembly from COM Interop.</item>
        /// </list>
        /// This technique should mean that it is never necessary to manually unregister a driver from ASCOM.
        /// </remarks>
        [ComUnregisterFunction]
        public static void UnregisterASCOM(Type t)
        {
            RegUnregASCOM(false);
        }
        #endregion

        /// <summary>
        /// Returns true if there is a valid connection to the driver hardware
        /// </summary>
        private bool IsConnected
        {
            get
            {
                return C_Connected;
            }
        }

        /// <summary>
        /// Checks that the driver is connected and throws a NotConnectedException if not.
        /// </summary>
        /// <param name="message"></param>
        private void CheckConnected(string message)
        {
            if (!IsConnected)
                throw new NotConnectedException(message);
        }

        internal void ReadProfile()
        {
            using (Profile driverProfile = new Profile())
            {
                driverProfile.DeviceType = "Camera";
                traceState = Convert.ToBoolean(driverProfile.GetValue(s_csDriverID, traceStateProfileName, string.Empty, traceStateDefault));
                comPort = driverProfile.GetValue(s_csDriverID, comPortProfileName, string.Empty, comPortDefault);
            }
        }

        internal void WriteProfile()
        {
            using (ASCOM.Utilities.Profile driverProfile = new ASCOM.Utilities.Profile())
            {
                driverProfile.DeviceType = "Camera";
                driverProfile.WriteValue(s_csDriverID, traceStateProfileName, traceState.ToString());
                driverProfile.WriteValue(s_csDriverID, comPortProfileName, comPort);

            }

        }
        #endregion
    }
}
