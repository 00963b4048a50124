/*
 * Keeps one connection to the HID device that matches the DeviceInfo IDs, sending eight-byte
 * commands as feature reports and reading replies back as feature reports. The instance is created
 * on first access, and its constructor starts the connect attempt at once. DeviceWriteAsync and
 * DeviceReadAsync wait for that attempt and run ConnectToDevice again if no device is open. A
 * successful connect starts two WMI device-change watchers, whose handlers reopen the stored
 * device or close it as matching devices come and go.
 */
using Windows.Devices.Enumeration;
using Windows.Devices.HumanInterfaceDevice;
using Windows.Storage.Streams;
using System.Threading.Tasks;
using System;
using System.Management;
using System.Linq;

namespace HidDeviceAccessLibrary
{
  public sealed class HidDeviceAccess
  {
    public delegate void LogDelegate(string Message);
    private LogDelegate _logger;
    public void SetLogger(LogDelegate logger)
    {
      _logger = logger;
    }

    private static HidDeviceAccess _hidDeviceAccess;
    private static readonly object _singletonCreationLock = new object();
    private HidDevice _device;
    private DeviceInformation _deviceInformation;

    private DataReader _dataReaderObject;
    private DataWriter _dataWriterObject;

    private DeviceWatcher _deviceWatcher;
    private bool _watcherStarted;

    private readonly ManagementEventWatcher watcherAdd = new ManagementEventWatcher();
    private readonly ManagementEventWatcher watcherRemove = new ManagementEventWatcher();

    /// <summary>
    /// OnDeviceAdded clears this when an automatic reopen fails, which blocks later automatic
    /// reopens until CloseDevice sets it back to true.
    /// </summary>
    private bool _isEnabledAutoReconnect;
    private readonly Task<bool> _initialConnect;

    //Command
    private readonly byte[] _getVersionCmd = { (byte)DefaultValue.GetVersionHeader, (byte)DefaultValue.ZeroPadding, (byte)DefaultValue.ZeroPadding, (byte)DefaultValue.ZeroPadding,
                                               (byte)DefaultValue.ZeroPadding, (byte)DefaultValue.ZeroPadding, (byte)DefaultValue.ZeroPadding, (byte)DefaultValue.ZeroPadding };

    private bool IsDeviceConnected
    {
      get { return _device != null; }
    }

    private HidDeviceAccess()
    {
      _device = null;
      _deviceInformation = null;
      _dataReaderObject = null;
      _dataWriterObject = null;
      _watcherStarted = false;
      _isEnabledAutoReconnect = true;

      // The connect attempt is started but not awaited, so the instance can be returned before the
      // device is open; reads and writes wait for it.
      _initialConnect = ConnectToDevice();
    }

    /// <summary>
    /// The unlocked test skips the lock once an instance exists. The second test inside the lock
    /// stops two threads that both saw null from creating two instances.
    /// </summary>
    public static HidDeviceAccess GetHidDeviceAccessInstance
    {
      get
      {
        if (_hidDeviceAccess == null)
        {
          lock (_singletonCreationLock)
          {
            if (_hidDeviceAccess == null)
            {
              _hidDeviceAccess = new HidDeviceAccess();
            }
          }
        }
        return _hidDeviceAccess;
      }
    }

    public void DisconnectFromDevice()
    {
      if (IsDeviceConnected)
        CloseDevice();
    }

    /// <summary>
    /// Byte order is header 0x08, LedStatus, Effect, Speed, Light, 0, Direction, 0. With a fresh
    /// EffectData this is {0x08, 2, 1, 11, 2, 0, 3, 0}. The byte count from the write is discarded.
    /// </summary>
    public async Task SendEffectToDevice(EffectData EffectType)
    {
      var msg = new byte[8] {(byte)DefaultValue.SetEffectHeader, (byte)EffectType.LedStatus, (byte)EffectType.Effect, (byte)EffectType.Speed,
                             (byte)EffectType.Light , (byte)DefaultValue.ZeroPadding, (byte)EffectType.Direction, (byte)DefaultValue.ZeroPadding};
      await DeviceWriteAsync(msg).ConfigureAwait(false);
    }

    /// <summary>
    /// FwVersion reads bytes 2 to 5 of the 9-byte buffer. If the read throws, the buffer stays
    /// zero-filled and every version part is 0.
    /// </summary>
    public async Task<FwVersion> GetFwVerison()
    {
      await DeviceWriteAsync(_getVersionCmd).ConfigureAwait(false);
      var data = await DeviceReadAsync().ConfigureAwait(false);
      return new FwVersion(data);
    }

    private async Task<bool> ConnectToDevice()
    {
      bool succcessfullyConnected = false;

      // Closing first also stops the watchers and clears _watcherStarted, so the check below
      // starts them again after the new open.
      if (IsDeviceConnected)
        DisconnectFromDevice();

      if (await InitializeDevice())
      {
        if (await OpenDeviceAsync())
        {
          succcessfullyConnected = true;

          // Start DeviceWatcher if not already started
          if (!_watcherStarted)
            StartDeviceWatcher();
        }
      }

      return succcessfullyConnected;
    }

    private async Task<uint> DeviceWriteAsync(byte[] message)
    {
      uint bytesSent = 0;

      // Connect to device if not already connected
      await Task.WhenAny(_initialConnect).ConfigureAwait(false);
      if (_device == null)
        await ConnectToDevice().ConfigureAwait(false);

      // A message of any other length than WriteBufferSize (8) is not sent, and 0 is returned.
      if (message.Length == DataWriterObjectSettings.WriteBufferSize)
      {
        try
        {
          var report = _device.CreateFeatureReport();

          _dataWriterObject = new DataWriter();
          // A report-ID byte of 0 goes ahead of the 8 payload bytes, so the report data is 9
          // bytes.
          _dataWriterObject.WriteByte((byte)DataWriterObjectSettings.ReportIdIndex);
          _dataWriterObject.WriteBytes(message);

          report.Data = _dataWriterObject.DetachBuffer();
          bytesSent = await _device.SendFeatureReportAsync(report);

        }
        catch (Exception ex) { }
        finally { _dataWriterObject?.DetachStream(); _dataWriterObject = null; }
      }

      return bytesSent;
    }

    private async Task<byte[]> DeviceReadAsync()
    {
      byte[] message = null;

      // Connect to device if not already connected
      await Task.WhenAny(_initialConnect).ConfigureAwait(false);
      if (_device == null)
        await ConnectToDevice().ConfigureAwait(false);

      // Nine zero-filled bytes, so a null report or a failed read returns zeros rather than null.
      message = new byte[DataReadObjectSettings.ReadBufferSize + 1];

      try
      {
        var report = await _device.GetFeatureReportAsync();
        if (report != null)
        {
          _dataReaderObject = DataReader.FromBuffer(report.Data);
          _dataReaderObject.ReadBytes(message);
        }

      }
      catch (Exception ex) { }
      finally { _dataReaderObject?.DetachStream(); _dataReaderObject = null; }

      return message;
    }

    /// <summary>
    /// Only the first matching device is used. The WMI handlers are attached once, however often this runs.
    /// </summary>
    private async Task<bool> InitializeDevice()
    {
      // Enumerate devices matching the usage page, usage id, VID and PID
      var selector = HidDevice.GetDeviceSelector(DeviceInfo.UsagePage, DeviceInfo.UsageId, DeviceInfo.Vid, DeviceInfo.Pid);

      // Register for Insert/Remove events
      RegisterForDeviceWatcherEvents();

      var devices = await DeviceInformation.FindAllAsync(selector);

      // Only the first match is stored. OpenDeviceAsync and later reopens in OnDeviceAdded use it,
      // and with no match the previous value is kept.
      if (devices.Any())
      {
        _deviceInformation = devices[0];
      }
      else
        return false;

      return true;
    }

    /// <summary>
    /// Needs _deviceInformation from InitializeDevice. A null result from FromIdAsync leaves
    /// _device null, so IsDeviceConnected stays false.
    /// </summary>
    private async Task<bool> OpenDeviceAsync()
    {
      // Open the device
      _device = await HidDevice.FromIdAsync(_deviceInformation.Id, Windows.Storage.FileAccessMode.ReadWrite);

      if (_device != null)
        return true;
      else
        return false;
    }

    // Closes device if connected
    private void CloseDevice()
    {
      if (_device != null)
        CloseCurrentlyConnectedDevice();

      if (_deviceWatcher != null || _watcherStarted)
      {
        if (_watcherStarted)
        {
          StopDeviceWatcher();
          UnregisterFromDeviceWatcherEvents();
        }

        _deviceWatcher = null;
      }

      _deviceInformation = null;
      // Clearing the singleton means the next GetHidDeviceAccessInstance access builds a new
      // instance, and that instance starts its own connect attempt.
      _hidDeviceAccess = null;
      _isEnabledAutoReconnect = true;
    }

    private void CloseCurrentlyConnectedDevice()
    {
      if (_device != null)
      {
        _device.Dispose();
        _device = null;
      }
    }

    private void UnregisterFromDeviceWatcherEvents()
    {
      WqlEventQuery queryAdd = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
      watcherAdd.EventArrived -= OnDeviceAdded;
      watcherAdd.Query = queryAdd;

      WqlEventQuery queryRemove = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
      watcherRemove.EventArrived -= OnDeviceRemoved;
      watcherRemove.Query = queryRemove;
    }

    /// <summary>
    /// The queries set here are what the watchers run when StartDeviceWatcher calls Start.
    /// </summary>
    private void RegisterForDeviceWatcherEvents()
    {
      WqlEventQuery queryAdd = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
      watcherAdd.EventArrived -= OnDeviceAdded;
      watcherAdd.EventArrived += OnDeviceAdded;
      watcherAdd.Query = queryAdd;

      WqlEventQuery queryRemove = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
      watcherRemove.EventArrived -= OnDeviceRemoved;
      watcherRemove.EventArrived += OnDeviceRemoved;
      watcherRemove.Query = queryRemove;
    }

    private void StartDeviceWatcher()
    {
      _watcherStarted = true;
      watcherAdd.Start();
      watcherRemove.Start();
    }

    private void StopDeviceWatcher()
    {
      watcherAdd.Stop();
      watcherRemove.Stop();
      _watcherStarted = false;
    }

    /// <summary>
    /// The event args are not read, so any device arrival triggers this check. It acts only if a
    /// device was found before, none is open and auto-reconnect is still allowed. It then reopens
    /// by the stored _deviceInformation.Id, not from the new list.
    /// </summary>
    private async void OnDeviceAdded(object sender, EventArrivedEventArgs e)
    {
      // Automatically reconnect to HID device, if already connected to one
      if (_deviceInformation != null && !IsDeviceConnected && _isEnabledAutoReconnect)
      {
        var selector = HidDevice.GetDeviceSelector(DeviceInfo.UsagePage, DeviceInfo.UsageId, DeviceInfo.Vid, DeviceInfo.Pid);
        var devices = await DeviceInformation.FindAllAsync(selector);

        if (devices.Any())
        {
          var canConnect = await OpenDeviceAsync();

          _isEnabledAutoReconnect = canConnect;
        }
      }
    }

    /// <summary>
    /// Re-enumerates on any removal and closes only when no matching device is left. Unlike
    /// CloseDevice, it leaves the watchers running and _deviceInformation set, which lets
    /// OnDeviceAdded reopen the device later.
    /// </summary>
    private async void OnDeviceRemoved(object sender, EventArrivedEventArgs e)
    {
      // Automatically close HID device, if removed
      if (IsDeviceConnected)
      {
        var selector = HidDevice.GetDeviceSelector(DeviceInfo.UsagePage, DeviceInfo.UsageId, DeviceInfo.Vid, DeviceInfo.Pid);
        var devices = await DeviceInformation.FindAllAsync(selector);

        if (!devices.Any())
        {
          CloseCurrentlyConnectedDevice();
        }
      }
    }
  }
}
