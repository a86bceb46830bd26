/*
 * Plain data classes that hold settings as public fields, with their initializers as the defaults.
 * Config carries device values, a picture counter and a folder path, and owns one Persistent
 * instance with window, serial-port, capture, image-geometry and IO-queue settings. Each Config
 * creates its own Persistent at construction, so persistent is non-null until something assigns
 * it.
 */
using System;
using System.Windows.Forms;

namespace proInfiniteOCR
{
    class Config
    {
        public string Vid = "19AE";

        public bool DeviceHasMemory = false;
        public int PictureCounter = 0;
        public string UserSettingsFolder = String.Empty;
        public Persistent persistent = new Persistent();
    }

    /// <summary>
    /// Field-only and public, so every setting is read and written directly, with no validation of
    /// ranges.
    /// </summary>
    public class Persistent
    {
        public String WindowGeometry = String.Empty;
        public String ComPort = String.Empty;
        public String ImageStore = String.Empty;
        public Boolean SearchMultiple = false;
        public Boolean AppendPortName = true;
        public Boolean WriteConfigOnConnection = true;
        public Boolean ReadConfigOnConnection = false;
        public Boolean WriteTimeOnConnection = true;
        public Boolean SoundOnCapture = true;
        public Boolean SoundOnFinish = false;
        public Boolean LargeProgressBar = true;
        public Int32 BaudRate = 115200;
        public Boolean ManualTime = false;
        public Int32 Year = 2011, Month = 1, Day = 1, Hour = 12, Minute = 0, Second = 0;
        public Int32 Quality = 7;
        public Int32 Interval = 300;
        public Int32 Brightness = 0;
        public Int32 ForceWidth  = 1280;
        public Int32 ForceHeight = 1024;
        public Int32 TopMargin = 0;
        public Int32 LeftMargin = 0;
        public Int32 RightFrame = 0;
        public Int32 BottomFrame = 0;
        public Int32 ShiftX = 0;
        public Int32 ShiftY = 0;
        public Boolean AutoBrightness = true;
        public Boolean AutoForceWidth = true;
        public Boolean AutoForceHeight = true;
        public Boolean AutoTopMargin = true;
        public Boolean AutoLeftMargin = true;
        public Boolean AutoRightFrame = true;
        public Boolean AutoBottomFrame = true;
        public Boolean AutoShiftX = true;
        public Boolean AutoShiftY = true;

        //Io config
        public String IOPort = "COM5";
        /// <summary>
        /// The IO port's rate is text ("9600"), unlike BaudRate, which is an integer.
        /// </summary>
        public String IOBoud = "9600";
        public Boolean AutoConnect = false;
        public Boolean DirectHold = false;
        /// <summary>
        /// TalkQueuePath defaults to a filesystem folder, while ListenQueuePath uses the same
        /// .\private$\ queue-path form as the sendalarm queue that Form1 sends to.
        /// </summary>
        public String TalkQueuePath = @"C:\Infinite\Alarm\";
        public String ListenQueuePath = @".\private$\command";
        public String HoldCommandString = "Hold";
        public String UnholdCommandString = "Unhold";
        public Boolean PushAlarmTextToCloud = true;
    }
}
