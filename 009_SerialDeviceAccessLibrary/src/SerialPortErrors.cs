/*
 * Numbered kinds of serial port access errors, starting at one.
 */
using System;

namespace SerialDeviceAccessLibrary
{
    //利用 Enum 定義列舉型別，讓一個變數其中之一的值
    public enum SerialPortErrors
    {
        Accessdenied = 1,
        NotExist = 2,
        NotInstalled = 3
    }
}
