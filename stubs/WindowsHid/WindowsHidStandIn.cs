// STAND-IN for the Windows Runtime device APIs that HidDeviceAccessLibrary calls
// (Windows.Devices.Enumeration, Windows.Devices.HumanInterfaceDevice, Windows.Storage,
// Windows.Storage.Streams), which only Windows has. It holds one emulated USB light bar
// (VID 048D, PID 6007, usage page FF03, usage 0001): every feature report it receives is appended
// as hex to a journal file (hid-journal.log beside the program, or NSS_HID_JOURNAL), and it answers
// a feature-report read with its version report (report id, 0x80, then version 1.4.2.0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum FileAccessMode
    {
        Read,
        ReadWrite
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        byte[] Bytes { get; }
    }

    internal class ByteBuffer : IBuffer
    {
        public ByteBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }

    public class DataWriter
    {
        private readonly List<byte> _bytes = new List<byte>();

        public void WriteByte(byte value) => _bytes.Add(value);

        public void WriteBytes(byte[] value) => _bytes.AddRange(value);

        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(_bytes.ToArray());
            _bytes.Clear();
            return buffer;
        }

        public void DetachStream()
        {
        }
    }

    public class DataReader
    {
        private readonly byte[] _bytes;
        private int _position;

        private DataReader(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(buffer.Bytes);

        public void ReadBytes(byte[] value)
        {
            if (_bytes.Length - _position < value.Length)
                throw new InvalidOperationException("The buffer holds fewer bytes than requested.");
            Array.Copy(_bytes, _position, value, 0, value.Length);
            _position += value.Length;
        }

        public void DetachStream()
        {
        }
    }
}

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        internal DeviceInformation(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>Finds the emulated light bar when the selector names its usage page, usage, VID and PID.</summary>
        public static Task<List<DeviceInformation>> FindAllAsync(string selector)
        {
            var found = new List<DeviceInformation>();
            if (selector == HumanInterfaceDevice.HidDevice.LightBarSelector)
                found.Add(new DeviceInformation(HumanInterfaceDevice.HidDevice.LightBarId));
            return Task.FromResult(found);
        }
    }

    public class DeviceWatcher
    {
    }
}

namespace Windows.Devices.HumanInterfaceDevice
{
    public class HidFeatureReport
    {
        public IBuffer Data { get; set; }
    }

    public class HidDevice : IDisposable
    {
        internal static readonly string LightBarSelector = GetDeviceSelector(0xFF03, 0x0001, 0x048D, 0x6007);
        internal const string LightBarId = @"\\?\HID#VID_048D&PID_6007#LightBar";
        private static readonly byte[] VersionReport = { 0x00, 0x80, 1, 4, 2, 0, 0, 0, 0 };
        private static readonly object _journalLock = new object();

        public static string GetDeviceSelector(ushort usagePage, ushort usageId, ushort vendorId, ushort productId)
        {
            return $"HID UsagePage={usagePage:X4} UsageId={usageId:X4} VID={vendorId:X4} PID={productId:X4}";
        }

        public static Task<HidDevice> FromIdAsync(string deviceId, FileAccessMode accessMode)
        {
            return Task.FromResult(deviceId == LightBarId ? new HidDevice() : null);
        }

        public HidFeatureReport CreateFeatureReport() => new HidFeatureReport();

        /// <summary>Journals the report and answers the number of bytes written.</summary>
        public Task<uint> SendFeatureReportAsync(HidFeatureReport featureReport)
        {
            string journal = Environment.GetEnvironmentVariable("NSS_HID_JOURNAL");
            if (string.IsNullOrEmpty(journal))
                journal = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hid-journal.log");
            lock (_journalLock)
            {
                File.AppendAllText(journal, BitConverter.ToString(featureReport.Data.Bytes).Replace("-", " ") + Environment.NewLine);
            }
            return Task.FromResult((uint)featureReport.Data.Bytes.Length);
        }

        public Task<HidFeatureReport> GetFeatureReportAsync()
        {
            return Task.FromResult(new HidFeatureReport { Data = new ByteBuffer((byte[])VersionReport.Clone()) });
        }

        public void Dispose()
        {
        }
    }
}
