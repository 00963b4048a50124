/*
 * Drives an LED pattern controller over a serial port: it finds the port by matching a USB VID and
 * PID through WMI, sends short text commands, and parses the comma- and line-separated status
 * reply. All state is static and shared by every caller. This state is the port object, a
 * per-channel cache of the last LedPattern sent or read, seven cached palette values, and the
 * pattern 8 and 9 mode flags. Writes are compared against the cache so that only changed
 * parameters go out. SetLEDPattern hands pattern lists to a background writer thread through a
 * sending buffer and a pending buffer guarded by _bufferLock, and _isSendFinished lets readers
 * wait for that thread. Replies are read by polling until the byte count stops changing, then
 * TranslateMsgToLedPattern parses them and refreshes the cache. ConnectToDevice must succeed
 * first; most commands throw ArgumentException while no port object exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace SerialDeviceAccessLibrary
{
       




    /// <summary>
    /// Define parameters for LED pattern controller's communication.
    /// </summary>

    public enum BntStatus : byte { Off = 0x00, On = 0x01 ,NotSetting=0xff};

    /// <summary>
    /// Task description: Provide functions (methods) for seting LED Controller parameters.
    ///                   Communicate with LED Controller via serial port according to open-sourced communication commands. 
    /// Version: LFS-Light Pattern Controller V1.0
    /// </summary>
    public class SerialDeviceAccess
    {
        /// <summary>
        /// Constants for LED Controller definition
        /// </summary>

        private static readonly object _singletonCreationLock = new object();

        /// <summary>
        ///  Private variable assignment
        /// </summary>
        private static readonly LedPatternType _ledPatternType = new LedPatternType();
        /// <summary>
        /// Channel letters in device order. Their position also gives each channel's field offset
        /// in a status reply, so A reads offset 0 and D reads offset 3 (nowIndex in
        /// TranslateMsgToLedPattern).
        /// </summary>
        private static readonly List<char> _ledChannelType = new List<char> { 'A', 'B', 'C', 'D' };
        /// <summary>
        /// Pause in milliseconds after each write, shared by every command path and the writer
        /// thread; SetSendCommandDelayTime changes it for all of them at once.
        /// </summary>
        private static int _sendCommandDelayTime = 100;
        /// <summary>
        /// Keyed by the channel letter's character code ('A' is 0x41). Holds the last pattern sent
        /// or read for each channel, so TranslateLedPatternToMsg can skip commands whose value is
        /// already on the device.
        /// </summary>
        private static readonly Dictionary<byte, LedPattern> _LEDStatus = new Dictionary<byte, LedPattern>();
        /// <summary>
        /// Cached palette values C1–C7 at indices 0–6. C1–C4 belong to channels A–D for one-palette
        /// patterns, and C5–C7 are shared by multi-palette patterns. The code indexes it directly,
        /// so it must always hold exactly seven entries.
        /// </summary>
        private static readonly List<byte> _paletteStatus = new List<byte>();


        /// <summary>
        ///  LED control box VID and PID
        /// </summary>
        private static string _vid = DeviceInfo.vidID;
        private static string _pid = DeviceInfo.pidID;

        /// <summary>
        ///  Singleton check for LED controller class
        /// </summary>
        private static SerialDeviceAccess _serialDeviceAccess;

        /// <summary>
        ///  Create SerialPort
        /// </summary>

        private static SerialPort _serialPort = null;




        //For SetingPatterns to use 
        private static readonly ThreadStart _setDevice = SetTheDevice;
        /// <summary>
        /// The batch the writer thread is currently working through; null means no batch is in
        /// progress and the next SetLEDPattern call takes this slot.
        /// </summary>
        private static List<LedPattern> patternListSendingBuffer = null;
        /// <summary>
        /// Holds only the newest batch that arrived while another was being sent. A later call
        /// overwrites it, so intermediate batches are dropped and never sent.
        /// </summary>
        private static List<LedPattern> patternListPendingBuffer = null;
        /// <summary>
        /// Cleared by SetLEDPattern and set again by the writer thread only when no pending batch
        /// remains; GetCurrentPatterns and GetCurrentPatternsV2 poll it before requesting status.
        /// </summary>
        private static bool _isSendFinished = true;
        private static readonly object _bufferLock = new object();
        public delegate void BtnStatusChangedHandler(BntStatus bntStatus);
        public delegate void CurrentStatusChangedHandler(LedStatus getStatus);
        /// <summary>
        /// Mirrors whether the device is in pattern 8 mode. It is set by TranslateLedPatternToMsg
        /// and by parsed replies, and cleared by ExitPattern8, by a non-8 pattern translation and
        /// by ResetAllPattern.
        /// </summary>
        private static bool _isPattern8 = false;
        /// <summary>
        /// Mirrors pattern 9 mode. EnterPattern9 and parsed replies set it; ExitPattern9 and
        /// ResetAllPattern clear it.
        /// </summary>
        private static bool _isPattern9 = false;
        private static Thread _writeThread;
        /// <summary>
        /// Per-instance lookup from error code bytes to message text, used by
        /// TranslateErrorToString.
        /// </summary>
        private readonly ErrorDict _errorDict= new ErrorDict();

        /// <summary>
        ///  Device information for check serial port error(or not)
        /// </summary>
        public static string SerialPortError { get; set; }
        /// <summary>
        /// Raised with On or Off when a button line ("BTN:1" or "BTN:0") is read as a seven-byte
        /// message.
        /// </summary>
        public static event BtnStatusChangedHandler BtnStatusChanged;
        /// <summary>
        /// Raised from DataReceivedHandler with the status parsed from a full reply.
        /// </summary>
        public static event CurrentStatusChangedHandler CurrentStatusChanged;
        public string ReturnMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor initialization
        /// </summary>
        public SerialDeviceAccess()
        {
            // Every construction puts the cached channel and palette state back to the device's
            // reset values. Construct through GetSerialDeviceAccessInstance or the locked null checks.
            foreach (var channel in _ledChannelType)
            {
                // The key is the channel letter's character code, so 'A' becomes 0x41, the same
                // byte TranslateLedPatternToMsg looks up from LedPattern.Channel.
                _LEDStatus[Convert.ToByte(channel)] = new LedPattern( Convert.ToByte(channel),
                        DataWriterObjectSettings.ChannelDefaultPatternIndex,
                        0,
                        DataWriterObjectSettings.ChannelDefaultBrightness,
                        DataWriterObjectSettings.ChannelDefaultRainBow,
                        DataWriterObjectSettings.ChannelDefaultSpeed);
            }

            // Clearing first keeps the list at exactly seven entries however many times an
            // instance is constructed.
            _paletteStatus.Clear();
            _paletteStatus.Add(DataWriterObjectSettings.C1DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C2DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C3DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C4DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C5DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C6DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C7DefaultValue);
        }

        /// <summary>
        /// 连接至LED Controller
        /// </summary>
        /// <returns>连接结果</returns>
        public static bool ConnectToDevice()
        {
            // Stays false on both failure paths, so the caller only sees success when a matching
            // port was found and opened.
            var isSuccess = false;

            // A port object that already exists is closed before a new one is created and opened.
            if (IsDeviceConnected)
            {
                DisconnectFromDevice();
            }

            // Fails only when no WMI device matches the VID and PID; in that case no port object
            // is created.
            if (InitializeDevice())
            {
                if (OpenDevice())
                {
                    isSuccess = true;
                }
                else
                {
                    // Dropping the unopened port object makes IsDeviceConnected false again.
                    // SerialPortError is left as OpenDevice set it, which it does only for
                    // access-denied and does-not-exist messages.
                    _serialPort = null;
                }
            }
            else
            {
                // Reports that no device with the configured VID and PID is present.
                SerialPortError = SerialPortErrors.NotInstalled.ToString();
            }
            return isSuccess;
        }


        /// <summary>
        ///  Disconnect from LED controller and close ReadEvent
        /// </summary>

        public static void DisconnectFromDevice()
        {
            // Does nothing when no port object exists; otherwise the DataReceived handler is
            // detached before the port is closed and released.
            if (!IsDeviceConnected)
            {
                return;
            }
            ReadEventClose();
            CloseDevice();
        }

        /// <summary>
        /// Get Light pattern types and required parameter names
        /// </summary>
        public LedPatternType GetSupportedPatterns()
        {
            // Returns the same static instance to every caller, so changes made through it are
            // seen everywhere.
            return _ledPatternType;

        }

        /// <summary>
        ///  Transfering error code to message
        /// </summary>
        /// <param name="errorNum">Error code byte</param>
        public string TranslateErrorToString(byte errorNum)
        {
            // Looks the code up in the instance's ErrorDict map.
            return _errorDict.MsgErrorDict[errorNum];
        }

        /// <summary>
        ///  To set main thread
        /// </summary>
        /// <param name="patternList">setting patterns LedPattern list</param>

        public static void SetLEDPattern(List<LedPattern> patternList )
        {
            // The buffers change under the lock that the writer thread swaps them under.
            lock (_bufferLock)
            {
                // Marked busy before the buffers change, so a reader polling _isSendFinished sees
                // the new batch as pending immediately.
                _isSendFinished = false;

                // Nested inside _bufferLock; the lock order is _bufferLock then
                // _singletonCreationLock. The instance is created so the channel and palette cache
                // is initialised before the first translation.
                lock (_singletonCreationLock)
                {
                    if (_serialDeviceAccess == null)
                    {
                        _serialDeviceAccess = new SerialDeviceAccess();
                    }
                }
                //如果上次發送完成Device，並且 Send Buffer不為空
                if (patternListSendingBuffer != null)
                {
                    //就把這次傳輸丟進Pending Buffer(等待下次傳送的Buffer)
                    patternListPendingBuffer = patternList;
                }
                else  //否則
                {
                    // The writer thread has ended its last batch; it is let exit before a new one
                    // takes this batch.
                    _writeThread?.Join();
                    //直接存入 數據到目前賦值給發送的Buffer
                    patternListSendingBuffer = patternList;
                }

                // The thread is created lazily on the first call.
                if (_writeThread == null)
                {
                    _writeThread=new Thread(_setDevice);
                }

                // A thread that has finished cannot be started again, so a new one replaces it for
                // this batch.
                if (_writeThread.ThreadState == ThreadState.Stopped )
                {

                    _writeThread.Abort();
                    _writeThread = new Thread(_setDevice);
                }

                // A thread that is still running is left alone, because its loop picks up the
                // pending buffer itself. For example, if L1 is being sent and L2 then L3 arrive,
                // pending ends as L3 and L2 is never sent.
                if (_writeThread.ThreadState == ThreadState.Unstarted)
                {
                    _writeThread.Start();
                }
            }
        }

        /// <summary>
        /// Request running pattern parameters from LED Controller (Methon V1)
        /// </summary>
        public static void GetCurrentPatterns()
        {
            // At most 100 polls of 10 ms, about one second. After that the request is sent even if
            // the writer is still busy.
            uint timeCount = 100;

            //當裝置在Setting期間呼叫本method
            if (_writeThread != null)
            {
                while (!_isSendFinished)
                {
                    timeCount--;
                    Thread.Sleep(10);
                    if (timeCount == 0)
                        break;
                }
            }


            if (!IsDeviceConnected)
            {
                throw new ArgumentException("[Error] please connect device first.");
            }

            // Only sends the request. The reply is left in the port's receive buffer for the
            // DataReceived handler or a later read.
            DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.GetCurrentLEDPatternInfoCMD));

            SendCommandDelayTime();
        }

        public static LedStatus GetCurrentPatternsV2()
        {
  
            // Fixed one-second pause at the start of every call, before the send-finished wait.
            Thread.Sleep(1000);

            lock (_singletonCreationLock)
            {
                if (_serialDeviceAccess == null)
                {
                    _serialDeviceAccess = new SerialDeviceAccess();
                }
            }


            // Returned unchanged when the only waiting data is a button line, so callers can get a
            // status with no pattern list.
            LedStatus getStatus = new LedStatus();
            uint timeCount = 100;

            //當裝置在Setting期間呼叫本method
            if (_writeThread != null)
            {
                while (!_isSendFinished)
                {
                    timeCount--;
                    Thread.Sleep(10);
                    if (timeCount == 0)
                        break;
                }
            }


            if (!IsDeviceConnected)
            {
                throw new ArgumentException("[Error] please connect device first.");
            }

            DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.GetCurrentLEDPatternInfoCMD));

            SendCommandDelayTime();

            
            // Counted right after the post-write delay. Seven bytes is exactly the length of
            // "BTN:1\r\n" or "BTN:0\r\n".
            long inital_count = _serialPort.BytesToRead;

            if (inital_count == 7 )
            {
                // Consumes the button line and returns without reading a pattern reply; data that
                // arrives afterwards is left in the buffer.
                string track_line_initial = _serialPort.ReadExisting();

                if (track_line_initial == "BTN:1\r\n")
                {
                    BtnStatusChanged?.Invoke(BntStatus.On);
                }


                if (track_line_initial == "BTN:0\r\n")
                {
                    BtnStatusChanged?.Invoke(BntStatus.Off);
                }


                return getStatus;
               
            }


            // Read again straight away, so when no new data has arrived both counts match and the
            // wait loop is skipped.
            var countLongTime = _serialPort.BytesToRead;



            // Waits until two counts taken 10 ms apart are equal, meaning data has stopped
            // arriving. For example, 40 then 80 bytes loops again, while 120 then 120 stops.
            while (inital_count != countLongTime)
            {

                inital_count = _serialPort.BytesToRead;

                Thread.Sleep(10);

                countLongTime = _serialPort.BytesToRead;

            }



            //Analysis data receive and send ReadEvent
            var receiveDataBytes = DeviceRead();

            // An empty or one-byte read counts as a failed reply.
            if (receiveDataBytes.Length <= 1)
            {
                throw new ArgumentException("[Error] receive fail.");
            }

            // The reply must hold 25 fields, or a stack of replies of that size, or parsing
            // throws.
            getStatus = TranslateMsgToLedPattern(receiveDataBytes, DataReaderObjectSettings.CurrentPatternsParametersNum);

            return getStatus;
           

           

        }

        /// <summary>
        /// Get connceting LED status from LED Controller
        /// </summary>
        /// <returns>串連狀況陣列表</returns>
        public static byte[] GetLedConnectionStatus()
        {
            // Nothing is sent when no port object exists, and four zero bytes are returned
            // instead.
            if (IsDeviceConnected)
            {
                DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.AutoNum));
            }

            if (IsDeviceConnected)
            {
                // Fixed 200 ms wait, then whatever text has arrived is parsed.
                Thread.Sleep(200);
                // Splits on commas and parses each part as a byte, so "1,0,1,1" gives {1,0,1,1}.
                // byte.Parse accepts trailing whitespace, so a line break after the last value
                // still parses.
                return _serialPort.ReadExisting().Split(',').Select(byte.Parse).ToArray();

            }

            // Four entries, one per channel, all zero.
            return new byte[4];
        }

        /// <summary>
        /// Get LED control box ID
        /// </summary>
        /// <returns>Control box identify string</returns>
        public static string GetControllerIdentifier()
        {

            // Detaches the DataReceived handler so this method's own DeviceRead receives the
            // identifier reply.
            ReadEventClose();

            if (IsDeviceConnected)
            {
                // Waits 1.8 s before sending the identifier request.
                Thread.Sleep(1800);
                DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.GetControllerIDInfoCMD));
            }
            else
            {
                throw new ArgumentException("[Error] please connect device first.");
            }

            Thread.Sleep(100);

            // Returns whatever text arrived within 100 ms, or an empty string when nothing did.
            var id = ConvertUTF8ByteArrayToString(DeviceRead());

            // Sets DTR and RTS on the port; this requires the port object checked above.
            ReadEventOpen();

            return id;

        }

        /// <summary>
        /// Reset control box to initial value
        /// </summary>
        /// <returns>false：Failed reset。true：Succeed reset</returns>

        public static bool ResetAllPattern()
        {
            if (IsDeviceConnected)
            {
                // Sends the reset command, then waits the shared delay.
                DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.ResetAllPatternCMD));

                SendCommandDelayTime();


                // The device is reset, so both mode flags are cleared to match, and a new instance
                // puts the cached channel and palette state back to the reset values.
                _isPattern8 = false;
                _isPattern9 = false;
                lock (_singletonCreationLock)
                {
                    // A new instance rebuilds the channel cache and the seven palette values with
                    // their default values.
                    _serialDeviceAccess = new SerialDeviceAccess();
                }
            }
            // Returns true whether or not a device was connected.
            return true;
        }


        /// <summary>
        /// Get current LED pattern index 
        /// </summary>
        /// <returns>Currnt running light pattern index</returns>
        public static byte GetNowLEDPatternIndex()
        {
            // Reports the mode flags only. Pattern 8 is checked first, and 0 means neither mode is
            // set, not that a channel runs index 0.
            if (_isPattern8)
            {
                return 8;
            }

            if (_isPattern9)
            {
                return 9;
            }

            return 0;

        }


        /// <summary>
        /// Disable all channel LED light,this is BTN LED ON
        /// </summary>
        /// <returns>false：Failed reset。true：Succeed reset</returns>
        public static bool DisableAll()
        {
            if (IsDeviceConnected)
            {
                // Leaves pattern 8 or pattern 9 mode first (only one is checked) before disabling
                // all channels.
                if (_isPattern8)
                {
                    ExitPattern8();
                    SendCommandDelayTime();
                }
                else if (_isPattern9)
                {
                    ExitPattern9();
                    SendCommandDelayTime();
                }

                //BTN:0抬起是關
                DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.DisableAll));



                SendCommandDelayTime();
            }

            // Returns true whether or not a port object exists.
            return true;

        }

        /// <summary>
        /// Enable all channel LED light,this is BTN LED OFF
        /// </summary>
        /// <returns>false：Failed reset。true：Succeed reset</returns>

        public static bool EnableAll()
        {
            if (IsDeviceConnected)
            {
                DeviceWrite(ConvertStringtoUTF8ByteArray(DeviceControlCommand.EnableAll));
                SendCommandDelayTime();
            }
            // Returns true whether or not a port object exists.
            return true;
        }


        /// <summary>
        /// Setting device vid pid while not connected, the default values are 067B and 2323
        /// </summary>

        public static void SetDeviceInfo(string vid, string pid)
        {
            // Ignored while a port object exists. The new values take effect at the next
            // ConnectToDevice, when GetSerialPortName compares them.
            if (!IsDeviceConnected)
            {
                _vid = vid;
                _pid = pid;
            }

        }


        /// <summary>
        /// Setting delayTime after device write,then device must to be reconnet, default vaule is 100ms 
        /// </summary>

        public static void SetSendCommandDelayTime(int delaytime = 100)
        {
            // No range check. The value goes straight to Thread.Sleep after every write, and zero
            // removes the pause.
            _sendCommandDelayTime = delaytime;
        }

        /// <summary>
        /// To sleep a moment for command writing.
        /// </summary>
        public static void SendCommandDelayTime()
        {
            // Blocks the calling thread, which is the writer thread for pattern batches.
            Thread.Sleep(_sendCommandDelayTime);
        }


      

        /// <summary>
        /// LED Pattern Nine mode Enter function
        /// </summary> 
        private static bool EnterPattern9()
        {
            // Sends nothing and returns false when the flag says the device is already in mode 9.
            if (!_isPattern9)
            {
                // The command is channel "A", the select-preset command, "9", then the end symbol,
                // joined into one buffer.
                var cLineFeed = ConvertStringtoUTF8ByteArray(DeviceControlCommand.EndCMDSymbol);
                var writtenLength = DeviceWrite(CombineByteArray(
                    ConvertStringtoUTF8ByteArray("A"), ConvertStringtoUTF8ByteArray(DeviceControlCommand.SelectPresetPatternCMD),
                    ConvertStringtoUTF8ByteArray("9"), cLineFeed));

                SendCommandDelayTime();

                // DeviceWrite throws when it cannot write, so this only catches a zero-length
                // message.
                if (writtenLength <= 0)
                {
                    throw new ArgumentException("[Error] write data to device.");
                }

                _isPattern9 = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// LED Pattern Nine mode Exit function
        /// </summary> 
        private static bool ExitPattern9()
        {
            // Sends channel "B" with select-preset "1", and only when the mode 9 flag is set.
            if (_isPattern9)
            {
                var cLineFeed = ConvertStringtoUTF8ByteArray(DeviceControlCommand.EndCMDSymbol);
                var writtenLength = DeviceWrite(CombineByteArray(
                    ConvertStringtoUTF8ByteArray("B"), ConvertStringtoUTF8ByteArray(DeviceControlCommand.SelectPresetPatternCMD),
                    ConvertStringtoUTF8ByteArray("1"), cLineFeed));

                SendCommandDelayTime();

                if (writtenLength <= 0)
                {
                    throw new ArgumentException("[Error] write data to device.");
                }
                _isPattern9 = false;
                return true;
            }

            return false;
        }


        /// <summary>
        /// LED Pattern Eight mode Exit function
        /// </summary> 
        private static bool ExitPattern8()
        {
            // Sends channel "A" with select-preset "1" and clears the mode 8 flag; returns false
            // when the flag is not set.
            if (_isPattern8)
            {
                var cLineFeed = ConvertStringtoUTF8ByteArray(DeviceControlCommand.EndCMDSymbol);

                var writtenLength = DeviceWrite(CombineByteArray(
                        ConvertStringtoUTF8ByteArray("A"), ConvertStringtoUTF8ByteArray(DeviceControlCommand.SelectPresetPatternCMD),
                        ConvertStringtoUTF8ByteArray("1"), cLineFeed));

                SendCommandDelayTime();

                if (writtenLength <= 0)
                {
                    throw new ArgumentException("[Error] write data to device.");
                }

                _isPattern8 = false;
                return true;
            }

            return false;
        }


        /// <summary>
        ///  (Thread) to send command to LED Controller by following user patterns setting .
        /// </summary>

        private static void SetTheDevice()
        {
            //持續循環執行的寫法
            while (patternListSendingBuffer != null)
            {
                // One result list per pattern processed in this batch; an empty list means the
                // pattern passed the checks.
                var patternParamCheckList = new List<List<byte>>();

                // Patterns are sent in list order, and each command is followed by the shared
                // delay.
                foreach (var ledPattern in patternListSendingBuffer)
                {
                    List<byte[]> messageList = new List<byte[]>();


                    // Mode 9 is left when a pattern for a channel other than A ('A' is 0x41) asks
                    // for an index other than 9. For example, B at index 3 exits, while A at index
                    // 3 does not exit here.
                    if (_isPattern9 && ledPattern.Channel != 0x41 && ledPattern.PatternIndex != 9)
                    {
                        ExitPattern9();
                        SendCommandDelayTime();

                    }

                    // Any pattern with an index other than 8 leaves pattern 8 mode before it is
                    // translated.
                    if (_isPattern8 && ledPattern.PatternIndex != 8)
                    {
                        ExitPattern8();
                        SendCommandDelayTime();

                    }

                   

                    // A pattern that fails any check keeps messageList empty, so nothing is
                    // written for it and the cache is not updated.
                    var patternCheck = CheckPatternParameters(ledPattern);
                    if (patternCheck.Count == 0)
                    {

                        if (ledPattern.PatternIndex == 9)
                        {
                            // Enters mode 9 before the select command is built, so the flag is
                            // already set when translation runs.
                            EnterPattern9();
                        }

                        // Builds only the commands whose values differ from the cache, and updates
                        // the cache.
                        messageList = TranslateLedPatternToMsg(ledPattern);
                    }


                    foreach (var byteArrayMessage in messageList)
                    {
                        //實際透過USB傳送到LED Controller
                        if (DeviceWrite(byteArrayMessage) <= 0)
                        {
                            // An exception here ends the writer thread with the buffers and
                            // _isSendFinished left as they were.
                            throw new ArgumentException("[Error] write data to device.");
                        }

                        SendCommandDelayTime();
                    }

                    //把每一次set完的pattern Check結果集中存到陣列中
                    patternParamCheckList.Add(patternCheck);

                    //當ledPattern.PatternIndex為8時，因為其參數固定，因此當第一次Channel設定值到PatternIndex=8時
                    //忽略之後的channel設定
                    if (ledPattern.PatternIndex == 8)
                    {
                        // Pattern 8 sets all channels at once, so later entries in the same batch
                        // are skipped.
                        break;
                    }

                }

                // Swapped under the same lock SetLEDPattern uses, so a new batch cannot slip in
                // between the check and the hand-over.
                lock (_bufferLock)
                {
                    //如果 pending buffer 不為空
                    if (patternListPendingBuffer != null)
                    {
                        //把pending buffer的內容放到待發送的Buffer
                        patternListSendingBuffer = patternListPendingBuffer;
                        //清空 pendingBuffer
                        patternListPendingBuffer = null;
                        //pending buffer 不為空代表還有一批資料要傳
                        _isSendFinished = false;
                        // Restarts the while loop with the batch that was pending.
                        continue; //繼續重新發送
                    }
                    else
                    {
                        //清空 待發送的Buffer
                        patternListSendingBuffer = null;
                        //pending buffer 為空，代表沒有其他設定值要傳
                        _isSendFinished = true;
                    }
                }

            }

        }

        /// <summary>
        /// Translate string to UFT-8 bytes list
        /// </summary>
        private static byte[] ConvertStringtoUTF8ByteArray(string rawData)
        {
            return Encoding.UTF8.GetBytes(rawData);
        }

        /// <summary>
        /// Translate UFT8 bytes list to string
        /// </summary>
        private static string ConvertUTF8ByteArrayToString(byte[] rawData)
        { 
            return Encoding.UTF8.GetString(rawData);
        }


        /// <summary>
        /// Translate user define LED Pattern to command message that LED Controller can recognize.
        /// </summary>


        private static List<byte[]> TranslateLedPatternToMsg(LedPattern ledPattern)
        {
            var messageList = new List<byte[]>();
            byte[] bytesChannel;
            LedPattern nowLedPattern;

            // The Channel byte becomes a one-letter string. For 'A'–'D' its single UTF-8 byte
            // equals the Channel value, so bytesChannel[0] is the cache key.
            // CheckPatternParameters has already limited Channel to 0x41–0x44.
            bytesChannel = ConvertStringtoUTF8ByteArray(Convert.ToChar(ledPattern.Channel).ToString());
            nowLedPattern = _LEDStatus[bytesChannel[0]];

            var patternIndexByte = ledPattern.PatternIndex;
            // The index is sent as decimal text, so 7 becomes "7".
            var bytesPattern = ConvertStringtoUTF8ByteArray(patternIndexByte.ToString());

            var cLF = ConvertStringtoUTF8ByteArray(DeviceControlCommand.EndCMDSymbol);

            //Deal the pattern eight situation
            if (ledPattern.PatternIndex == 8)
            {
                //Track if it is pattern 8
                _isPattern8 = true;


                //When user select 8, Channel A getting override

                if (ledPattern.Channel != 'A')
                {
                    // Changes the caller's pattern object to channel A after bytesChannel was
                    // taken. The select command and cache key below still use the letter captured
                    // above.
                    ledPattern.Channel = 0x41;
                }

                //Create one pattern message for this channel
                if (ledPattern.PatternIndex != nowLedPattern.PatternIndex)
                {
                    // The select command is sent only when the cached index differs.
                    var byteArrayMessage = CombineByteArray(bytesChannel,
                        ConvertStringtoUTF8ByteArray(DeviceControlCommand.SelectPresetPatternCMD), bytesPattern, cLF);
                    messageList.Add(byteArrayMessage);
                }

                // Brightness is sent to all four channels every time, without comparing against
                // the cache. MaxBrightness 3 gives four commands, for A, B, C and D, each ending
                // in "3" and the end symbol.
                foreach (var i in _ledChannelType)
                {
                    var bytesEachChannel = ConvertStringtoUTF8ByteArray(i.ToString());


                    //Write the V: for max brightness setting
                    var byteArrayMessage = CombineByteArray(bytesEachChannel,
                        ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetMaxBrightCMD),
                        ConvertStringtoUTF8ByteArray(ledPattern.MaxBrightness.ToString()), cLF);


                    messageList.Add(byteArrayMessage);
                }



                //Correct Ledpattern for keep pretect
                _LEDStatus[bytesChannel[0]] = ledPattern;

                // Pattern 8 carries no palette, rainbow or speed commands.
                return messageList;

            }

            //Deal the not pattern 8.(default index 1~7)
            _isPattern8 = false;

            byte[] byteArrayMessageByte;

            // The palette count chooses which palette commands may be sent. A count that matches
            // neither constant sends none.
            var paletteCount = ledPattern.Palette.Count;

            if (ledPattern.PatternIndex != nowLedPattern.PatternIndex)
            {
                byteArrayMessageByte = CombineByteArray(bytesChannel,
                    ConvertStringtoUTF8ByteArray(DeviceControlCommand.SelectPresetPatternCMD), bytesPattern, cLF);
                messageList.Add(byteArrayMessageByte);
            }

            // Single-palette patterns write the channel's own slot: A uses C1 (index 0) up to D
            // using C4 (index 3).
            if (paletteCount == _ledPatternType.LedPatternTypeOnePaletteNums)
            {
                if (ledPattern.Channel == 'A')
                {
                    // Sent only when the value changed. For example, a cached C1 of 0 and a new
                    // value of 5 writes "5" and caches 5; a second identical call sends nothing.
                    if (ledPattern.Palette[0] != _paletteStatus[0])
                    {
                        _paletteStatus[0] = ledPattern.Palette[0];

                        //Write the C1 command
                        byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteOneCMD),
                            ConvertStringtoUTF8ByteArray(ledPattern.Palette[0].ToString()), cLF);
                        messageList.Add(byteArrayMessageByte);
                    }
                }
                else if (ledPattern.Channel == 'B')
                {
                    if (ledPattern.Palette[0] != _paletteStatus[1])
                    {
                        _paletteStatus[1] = ledPattern.Palette[0];

                        //Write the C2 command
                        byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteTwoCMD),
                            ConvertStringtoUTF8ByteArray(ledPattern.Palette[0].ToString()), cLF);
                        messageList.Add(byteArrayMessageByte);
                    }
                }
                else if (ledPattern.Channel == 'C')
                {
                    if (ledPattern.Palette[0] != _paletteStatus[2])
                    {
                        _paletteStatus[2] = ledPattern.Palette[0];

                        //Write the C3 command
                        byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteThreeCMD),
                            ConvertStringtoUTF8ByteArray(ledPattern.Palette[0].ToString()), cLF);
                        messageList.Add(byteArrayMessageByte);
                    }
                }
                else if (ledPattern.Channel == 'D')
                {
                    if (ledPattern.Palette[0] != _paletteStatus[3])
                    {
                        _paletteStatus[3] = ledPattern.Palette[0];

                        //Write the C4 command
                        byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteFourCMD),
                            ConvertStringtoUTF8ByteArray(ledPattern.Palette[0].ToString()), cLF);
                        messageList.Add(byteArrayMessageByte);
                    }
                }
            }
            else if (paletteCount == _ledPatternType.LedPatternTypeTwoPaletteNums)
            {
                // Multi-palette patterns share C5–C7 across all channels and read entries 0–2, so
                // this count must be at least three.
                if (ledPattern.Palette[0] != _paletteStatus[4])
                {
                    _paletteStatus[4] = ledPattern.Palette[0];

                    //Write the C5 command
                    byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteFiveCMD),
                        ConvertStringtoUTF8ByteArray(ledPattern.Palette[0].ToString()), cLF);
                    messageList.Add(byteArrayMessageByte);
                }

                if (ledPattern.Palette[1] != _paletteStatus[5])
                {
                    _paletteStatus[5] = ledPattern.Palette[1];

                    //Write the C6 command
                    byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteSixCMD),
                        ConvertStringtoUTF8ByteArray(ledPattern.Palette[1].ToString()), cLF);
                    messageList.Add(byteArrayMessageByte);
                }

                if (ledPattern.Palette[2] != _paletteStatus[6])
                {
                    _paletteStatus[6] = ledPattern.Palette[2];

                    //Write the C7 command
                    byteArrayMessageByte = CombineByteArray(ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetPaletteSevenCMD),
                        ConvertStringtoUTF8ByteArray(ledPattern.Palette[2].ToString()), cLF);
                    messageList.Add(byteArrayMessageByte);
                }
            }

            // ParametersDefaultValue means "leave unchanged". A value equal to the cache is also
            // skipped.
            if (ledPattern.MaxBrightness != LedPatternDefaultValueSettings.ParametersDefaultValue &&
                ledPattern.MaxBrightness != nowLedPattern.MaxBrightness)
            {
                var byteArrayMessage = CombineByteArray(bytesChannel, ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetMaxBrightCMD),
                    ConvertStringtoUTF8ByteArray(ledPattern.MaxBrightness.ToString()), cLF);
                messageList.Add(byteArrayMessage);
            }

            // Rainbow uses the same sentinel-then-cache comparison as brightness.
            if (ledPattern.RainBow != LedPatternDefaultValueSettings.ParametersDefaultValue &&
                ledPattern.RainBow != nowLedPattern.RainBow)
            {
                var byteArrayMessage = CombineByteArray(bytesChannel, ConvertStringtoUTF8ByteArray(DeviceControlCommand.SetRainBowCMD),
                    ConvertStringtoUTF8ByteArray(ledPattern.RainBow.ToString()), cLF);
                messageList.Add(byteArrayMessage);
            }

            // Speed uses the same sentinel-then-cache comparison.
            if (ledPattern.Speed != LedPatternDefaultValueSettings.ParametersDefaultValue &&
                ledPattern.Speed != nowLedPattern.Speed)
            {
                var byteArrayMessage = CombineByteArray(bytesChannel, ConvertStringtoUTF8ByteArray(DeviceControlCommand.ModifiesPatternSpeedCMD),
                    ConvertStringtoUTF8ByteArray(ledPattern.Speed.ToString()), cLF);
                messageList.Add(byteArrayMessage);
            }

            //Correct Ledpattern for keep pretect
            _LEDStatus[bytesChannel[0]] = ledPattern;

            // The order is select first, then palette, brightness, rainbow and speed, and
            // SetTheDevice writes them in that order.
            return messageList;
        }

        /// <summary>
        /// Returns one code per failed rule: 0x01 for a channel outside 'A'–'D', 0x02 for an index
        /// above 9, 0x03 for brightness above 5, 0x05 for rainbow other than 0 or 1, and 0x06 for
        /// speed above 5. Sentinel values skip the range checks, and index 0 passes.
        /// </summary>
        private static List<byte> CheckPatternParameters(LedPattern ledPattern)
        {
            var patternCheck = new List<byte>();

            if (ledPattern.Channel < 0x41 || ledPattern.Channel > 0x44)
                patternCheck.Add(0x01);

            if (ledPattern.PatternIndex > 9)
                patternCheck.Add(0x02);

            if ((ledPattern.MaxBrightness != LedPatternDefaultValueSettings.ParametersDefaultValue) && (ledPattern.MaxBrightness > 5))
                patternCheck.Add(0x03);

            if ((ledPattern.RainBow != LedPatternDefaultValueSettings.ParametersDefaultValue) &&
                (ledPattern.RainBow != 0x01) && (ledPattern.RainBow != 0x00))
                patternCheck.Add(0x05);

            if ((ledPattern.Speed != LedPatternDefaultValueSettings.ParametersDefaultValue) && (ledPattern.Speed > 5))
                patternCheck.Add(0x06);

            return patternCheck;
        }

        /// <summary>
        /// Stricter checks for pattern 8: the index must be 1–8. At index 8, brightness is limited
        /// to 5, the palette must be empty, and rainbow and speed must be the sentinel.
        /// </summary>
        private static List<byte> CheckPatternEightParameters(LedPattern ledPattern)
        {
            var patternCheck = new List<byte>();

            if (ledPattern.PatternIndex < 0x01 || ledPattern.PatternIndex > 0x08)
                patternCheck.Add(0x02);

            if (ledPattern.PatternIndex == 0x08)
            {
                if ((ledPattern.MaxBrightness != LedPatternDefaultValueSettings.ParametersDefaultValue) && (ledPattern.MaxBrightness > 5))
                    patternCheck.Add(0x03);

                if (ledPattern.Palette.Count != 0)
                    patternCheck.Add(0x04);

                if (ledPattern.RainBow != LedPatternDefaultValueSettings.ParametersDefaultValue)
                    patternCheck.Add(0x05);

                if (ledPattern.Speed != LedPatternDefaultValueSettings.ParametersDefaultValue)
                    patternCheck.Add(0x06);
            }

            return patternCheck;
        }

        /// <summary>
        /// Translate user's raw data to custmized LedStatus object.
        /// </summary>
        /// <param name="messageBytes">the return string list, LF (0x0a) separated</param>
        /// <param name="receiveMessageLength">the return string list length</param>
        /// <returns>Custmized LED LedStatus object</returns>
        private static LedStatus TranslateMsgToLedPattern(byte[] messageBytes, uint receiveMessageLength)
        {
            LedStatus status = new LedStatus();
            var ledPatternList = new List<LedPattern>();

            // Splits on commas and LF. A CR stays attached to the last field of each line, which
            // is why the comparisons below include "\r".
            string[] strArrayMessage = ConvertUTF8ByteArrayToString(messageBytes).Split(',', (char)0x0a); //0x0a 轉換成 "/n"


            //new fiexed argument
            if (strArrayMessage != null && strArrayMessage.Length > 0)
            {
                // A button line that arrives before the reply is dropped, so the reply's first
                // field moves to index 0.
                if (strArrayMessage[0] == "BTN:1\r" || strArrayMessage[0] == "BTN:0\r")
                {
                    strArrayMessage = strArrayMessage.Skip(1).ToArray();
                }
            }

          


            LedPattern newLedPattern;
            // Holds exactly one reply's fields: 25 for the status request.
            var replyFields = new string[receiveMessageLength];



            // Accepts 25, 49, 73 and so on, that is 24·i + 1 parts for up to 19 stacked replies.
            // Each reply contributes 24 fields, plus one empty part after the final LF. For i = 2,
            // 25·2 − 1 = 49.
            for (int i = 1; i < 20; i++)
            {

                if (strArrayMessage.Length == receiveMessageLength * i - (i - 1))
                {

                    break;
                }


                if (i == 19)
                {
                    // Reached only when no stack size from 1 to 19 fits the part count.
                    throw new ArgumentException("[Error]wrong return message");
                }


            }

            //This is for haft of pattern command, the length sometimes less than 25.
            // for example, receiveMessageLength = 25, now submit pattern is 7, 
            // strArrayMessage.Length is still 25, because there are original pattern message.
            var index = strArrayMessage.Length-receiveMessageLength;


            for (int i = 0; i < receiveMessageLength; i++)
            {
              replyFields[i] = strArrayMessage[index + i];
              
            }


            // Field layout of one reply (ReceiveMessageOffsetSettings): 0–3 are the patterns for
            // A–D, 4–10 are palette C1–C7, 11–14 are brightness, 15–18 are speed, 19–22 are
            // rainbow, and 23 is the button. The code depends on this order.
            var c1 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C1PaletteOffset]);
            // The palette values come from fixed offsets in the chosen reply and then overwrite
            // the cached palette.
            var c2 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C2PaletteOffset]);
            var c3 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C3PaletteOffset]);
            var c4 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C4PaletteOffset]);
            var c5 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C5PaletteOffset]);
            var c6 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C6PaletteOffset]);
            var c7 = Convert.ToByte(replyFields[ReceiveMessageOffsetSettings.C7PaletteOffset]);

            // The cache takes the device's values, so later writes are compared against what the
            // device reports.
            _paletteStatus[0] = c1;
            _paletteStatus[1] = c2;
            _paletteStatus[2] = c3;
            _paletteStatus[3] = c4;
            _paletteStatus[4] = c5;
            _paletteStatus[5] = c6;
            _paletteStatus[6] = c7;

            // Adds 0–3 to each base offset to pick the field for channels A–D.
            uint nowIndex = 0x00;
            foreach (var channel in _ledChannelType)
            {
                byte pattern = Convert.ToByte(replyFields[nowIndex + ReceiveMessageOffsetSettings.ChannelPatternIndexOffset]);
                byte brightness = Convert.ToByte(replyFields[nowIndex + ReceiveMessageOffsetSettings.MaxBrightnessOffset]);
                byte speed = Convert.ToByte(replyFields[nowIndex + ReceiveMessageOffsetSettings.PatternSpeedOffset]);
                byte rainbow = Convert.ToByte(replyFields[nowIndex + ReceiveMessageOffsetSettings.RainBowOffset]);
                // Reads field 4–7 for A–D, so each channel's palette value is its C1–C4 palette
                // entry.
                byte channelPalette = Convert.ToByte(replyFields[nowIndex + ReceiveMessageOffsetSettings.C1PaletteOffset]);

                

                // The index decides which fields make up the pattern. Index 0 keeps only the
                // channel and index. Up to OneMax uses the channel's own palette entry. Above
                // that, up to TwoMax, uses C5–C7. Below ThreeMax uses brightness only, and
                // anything higher uses C1, brightness and rainbow.
                if (pattern == _ledPatternType.LedPatternTypeZeroIndex)
                {
                    newLedPattern = new LedPattern(Convert.ToByte(channel),
                        pattern);
                }
                else if (pattern > _ledPatternType.LedPatternTypeZeroIndex &&
                         pattern <= _ledPatternType.LedPatternTypeOneMaxIndex)
                {
                    newLedPattern = new LedPattern(Convert.ToByte(channel),
                        pattern, channelPalette, brightness, rainbow, speed);
                }
                else if (pattern > _ledPatternType.LedPatternTypeOneMaxIndex
                         && pattern <= _ledPatternType.LedPatternTypeTwoMaxIndex)
                {
                    newLedPattern = new LedPattern(Convert.ToByte(channel),
                        pattern, c5, c6, c7, brightness, speed);
                }
                else if (pattern > _ledPatternType.LedPatternTypeTwoMaxIndex
                         && pattern < _ledPatternType.LedPatternTypeThreeMaxIndex)
                {
                    newLedPattern = new LedPattern(Convert.ToByte(channel), pattern
                        , brightness);
                }
                else
                {
                    newLedPattern = new LedPattern(Convert.ToByte(channel), pattern
                        , c1, brightness, rainbow);
                }


                // Added in channel order A–D, so list position matches the channel.
                ledPatternList.Add(newLedPattern);

                //_LEDStatus每更新pattern值都要寫記錄在全域變數(此class最上層)
                //因為這個全域變數是用來做比對用，只寫user input的值
                //不會因為自己call自己API 改error的值而造成混淆
                _LEDStatus[Convert.ToByte(channel)] = newLedPattern;

                nowIndex++;

                //if pattern index is 08, isPattern8 need to update as true.
                if (pattern == 8)
                {
                    // The mode flags are only set here; a reply without 8 or 9 does not clear
                    // them.
                    _isPattern8 = true;
                }


                //if pattern index is 09, isPattern9 need to update as true.
                if (pattern == 9)
                {
                    _isPattern9 = true;
                }

            }

            status.LedPatternList = ledPatternList;

            #region Track btnStatus
            // The button field may keep its CR, so "1\r" and "1" both count as On. Any other text
            // gives NotSetting.
            if (replyFields[DataReaderObjectSettings.ReceivedBtnIndex] == "1\r" || replyFields[DataReaderObjectSettings.ReceivedBtnIndex] == "1")
            {
                status.ButtonStatus = BntStatus.On;
            }
            else if (replyFields[DataReaderObjectSettings.ReceivedBtnIndex] == "0\r" || replyFields[DataReaderObjectSettings.ReceivedBtnIndex] == "0")
            {
                status.ButtonStatus = BntStatus.Off;
            }
            else
            {
                status.ButtonStatus = BntStatus.NotSetting;
            }


            #endregion

            return status;
        }

        /// <summary>
        /// Joins the parts in argument order into one new array. For example, parts of 1, 2, 1 and
        /// 1 bytes give a 5-byte command.
        /// </summary>
        private static byte[] CombineByteArray(params byte[][] bytesArrayList)
        {
            // The total length is summed first, so each part is copied exactly once at its offset.
            var byteArray = new byte[bytesArrayList.Sum(a => a.Length)];
            var offset = 0;
            foreach (var bytes in bytesArrayList)
            {
                Buffer.BlockCopy(bytes, 0, byteArray, offset, bytes.Length);
                offset += bytes.Length;
            }

            return byteArray;
        }

        /// <summary>
        /// LED Controller的 property. 確認unigue的狀態
        /// </summary>
        public static SerialDeviceAccess GetSerialDeviceAccessInstance
        {
            get
            {
                // The first null check avoids taking the lock once the instance exists.
                if (_serialDeviceAccess == null)
                {
                    // Double-checked creation under a lock, the one that the null checks in
                    // SetLEDPattern and GetCurrentPatternsV2 take.
                    lock (_singletonCreationLock)
                    {
                        if (_serialDeviceAccess == null)
                        {
                            _serialDeviceAccess = new SerialDeviceAccess();
                        }
                    }
                }
                return _serialDeviceAccess;
            }
        }


        /// <summary>
        /// Serial port receive event open
        /// </summary>
        static void ReadEventOpen() {
           
            // Dereferences _serialPort directly, so it is only called once a port object exists.
            _serialPort.DtrEnable = true;
            _serialPort.RtsEnable = true;
        }


        /// <summary>
        /// Serial port receive event close
        /// </summary>
        static void ReadEventClose()
        {
            // Removing a freshly built delegate works because delegates compare by method; if the
            // handler is not attached, nothing changes.
            if (_serialPort != null)
                _serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
        }


        /// <summary>
        /// Serial port receive event handeler
        /// </summary>
        private static void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
           // DataReceived is raised on a secondary thread. The delay lets more of the reply arrive
           // before the first count.
           SendCommandDelayTime();
           

            var countLength = _serialPort.BytesToRead;

           
            // Seven bytes is the length of one "BTN:x\r\n" line, so it is treated as a button
            // change and not a status reply.
            if(countLength == 7)
            {
                string track_line = _serialPort.ReadExisting();

                if (track_line == "BTN:1\r\n")
                {
                    BtnStatusChanged?.Invoke(BntStatus.On);
                }


                if (track_line == "BTN:0\r\n")
                {
                    BtnStatusChanged?.Invoke(BntStatus.Off);
                }


                return;
            }

            // Taken straight after the first count, so when the data has settled the wait loop is
            // skipped.
            var countLongTime = _serialPort.BytesToRead;

           


            // Polls every 10 ms until the byte count stops growing, the same settling rule as
            // GetCurrentPatternsV2.
            while (countLength != countLongTime)
            {

                countLength = _serialPort.BytesToRead;

                Thread.Sleep(10);

                countLongTime = _serialPort.BytesToRead;

            }



            //Analysis data receive and send ReadEvent
            var receiveDataBytes = DeviceRead();

            if (receiveDataBytes.Length <= 1)
            {
                // The exception is thrown inside the event handler on the port's thread, not to
                // any API caller.
                throw new ArgumentException("[Error] receive fail.");
            }

            var getStatus = TranslateMsgToLedPattern(receiveDataBytes, DataReaderObjectSettings.CurrentPatternsParametersNum);


            // Subscribers receive the parsed status on the serial port's event thread.
            CurrentStatusChanged?.Invoke(getStatus);





        }

        /// <summary>
        /// Serial port read function, reconnects the port when it was closed
        /// </summary>
        private static byte[] DeviceRead()
        {
            // Gets a closed port reopened before reading.
            ReconnectDevice();
            if (_serialPort.BytesToRead >= 1)
            {
                // ReadExisting decodes with the port's Encoding, then the text is turned back into
                // UTF-8 bytes for parsing.
                var receiveByteArray = _serialPort.ReadExisting();
                return Encoding.UTF8.GetBytes(receiveByteArray);
            }

            // An empty array signals that nothing was waiting; callers treat a length of 1 or less
            // as failure.
            return new byte[0];
        }

        /// <summary>
        /// Serial port reconnect function
        /// </summary>
        private static void ReconnectDevice()
        {
            // Only a port object that exists but is closed is rebuilt. A null port stays null, so
            // DeviceWrite then throws its connect error.
            if (_serialPort != null && !_serialPort.IsOpen)
            {
                _serialPort = null;
                ConnectToDevice();
            }
        }

        /// <summary>
        /// Serial port write function
        /// </summary>
        /// <param name="message"></param>
        private static uint DeviceWrite(byte[] message)
        {
            // Tries to reopen a closed port before writing.
            ReconnectDevice();
            if (!IsDeviceConnected)
            {
                throw new ArgumentException("[Error] please connect device first.");
            }

            // Blocks for up to WriteTimeout (500 ms), after which SerialPort throws
            // TimeoutException.
            _serialPort.Write(message, 0x00, message.Length);

            // Returns the requested length, not a count confirmed by the device, so callers
            // checking for zero only catch empty messages.
            return (uint)message.Length;
        }

        /// <summary>
        /// Check serial port is connected or not for this singleton object
        /// </summary>
        private static bool IsDeviceConnected
        {
            // True as soon as a port object exists, even before it is opened or after it closes.
            get { return _serialPort != null; }
        }

        /// <summary>
        /// Serial port initilzation function
        /// </summary>
        private static bool InitializeDevice()
        {
            // Null means no matching device, and then no port object is created.
            var serialPortName = GetSerialPortName();

            if (serialPortName != null)
            {
                _serialPort = new SerialPort();
                SerialPortSetting(serialPortName);

                // Sets DTR and RTS on the new port object before it is opened.
                ReadEventOpen();

                return true;
            }

            return false;
        }


        /// <summary>
        /// Serial port initial setting.
        /// </summary>
        /// <param name="SeiralPortName"></param>
        private static void SerialPortSetting(string SeiralPortName)
        {
            // 9600 baud, 8 data bits, no parity, one stop bit, no handshake, with 500 ms read and
            // write timeouts.
            _serialPort.PortName = SeiralPortName;
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.Handshake = Handshake.None;
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
            _serialPort.DtrEnable = true;
            _serialPort.RtsEnable = true;
        }

        /// <summary>
        /// Serial port connection checking by seraching the coressponding com port name for target VID & PID
        /// </summary>
        /// <returns>device com port name that connected to this PC</returns>
        private static string GetSerialPortName()
        {

            // Using LINQ + classic WMI
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_PnPEntity"))
            using (var instances = searcher.Get())
            foreach (ManagementObject com in instances.OfType<ManagementObject>())
            {
                // Only devices whose Caption contains a COM port in parentheses, such as
                // "Something (COM5)", are considered.
                if (com["Caption"] != null && com["Caption"].ToString().Contains("(COM"))
                {

                    string pnpDeviceId = com["Caption"].ToString();
                    string serialPortId = com["deviceid"].ToString();

                    // The device id is expected to carry "VID_" and "PID_" markers followed by
                    // four characters each.
                    int vidIndex = serialPortId.IndexOf("VID_");
                    int pidIndex = serialPortId.IndexOf("PID_");

                    if ((vidIndex != -1) && (pidIndex != -1))
                    {
                        // Takes the four characters after each marker, so "VID_1234&PID_5678"
                        // gives "1234" and "5678".
                        var vid = serialPortId.Substring(vidIndex + 4).Substring(0, 4);

                        var pid = serialPortId.Substring(pidIndex + 4).Substring(0, 4);

                        // Exact, case-sensitive match against the configured values; the first
                        // matching device wins.
                        if (vid == _vid && pid == _pid)
                        {
                            int start = pnpDeviceId.IndexOf("(COM");
                            int end = pnpDeviceId.IndexOf(")", start);

                            // Cuts out the text between the brackets and lowercases the prefix, so
                            // "(COM5)" gives "com5".
                            return pnpDeviceId.Substring(start + 1, (end - (start + 1))).Replace("COM", "com");
                        }
                    }
                }
            }

            // No listed device matched the configured VID and PID.
            return null;
        }

        /// <summary>
        /// Serial port oepn function
        /// </summary>
        /// <returns>true successfully open serial port.</returns>

        private static bool OpenDevice()
        {
            try
            {
                // Returns false without touching SerialPortError when no port object exists.
                if ( _serialPort != null)
                {
                    _serialPort.Open();
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Access denied exceptions
                if (e.ToString().Contains("is denied"))
                {
                    // Recognised only by the text of the exception; any other failure leaves the
                    // previous SerialPortError value in place.
                    SerialPortError = SerialPortErrors.Accessdenied.ToString();
                }
                else if (e.ToString().Contains("does not exist"))
                {
                    SerialPortError = SerialPortErrors.NotExist.ToString();
                }


                return false;
            }
        }

        /// <summary>
        /// Serial port close function
        /// </summary>
        private static void CloseDevice()
        {
            // The port object is released even if it was never opened, which makes
            // IsDeviceConnected false.
            _serialPort?.Close();

            _serialPort = null;
        }



    }

    /// <summary>
    /// Reply layout constants: 25 fields per status reply, with the button state at field 23.
    /// </summary>
    public static class DataReaderObjectSettings
    {
        public const uint ReadByteLength = 1;
        public const uint CurrentPatternsParametersNum = 25;
        public const uint ReceivedBtnIndex = 23;
    }


    /// <summary>
    /// Reset values used by the constructor to fill the channel cache and the seven palette entries
    /// C1–C7.
    /// </summary>
    public static class DataWriterObjectSettings
    {
        public const byte ChannelDefaultPatternIndex = 0x01;
        public const byte ChannelDefaultBrightness = 0x05;
        public const byte ChannelDefaultSpeed = 0x01;
        public const byte ChannelDefaultRainBow = 0x01;

        public const byte C1DefaultValue = 0x00;
        public const byte C2DefaultValue = 0x00;
        public const byte C3DefaultValue = 0x00;
        public const byte C4DefaultValue = 0x00;
        public const byte C5DefaultValue = 0x60;
        public const byte C6DefaultValue = 0xa0;
        public const byte C7DefaultValue = 0x00;
    }
}
