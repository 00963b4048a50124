/*
 * Declares static P/Invoke bindings into the native IGCLLibrary.dll: a used-memory figure as
 * Int64, a GPU name as a string, and frequency and usage values as Double, with no managed logic
 * around the calls.
 */
using System;
using System.Runtime.InteropServices;

namespace SystemMonitorLibrary.Hardware
{
    public class GPUData
    {
        [DllImport("IGCLLibrary.dll")]
        public static extern Int64 TotalMemoryUsed();
        /// <summary>
        /// Only this import sets Cdecl, and its returned pointer is marshalled as an ANSI C string.
        /// </summary>
        [DllImport(dllName: "IGCLLibrary.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetiGPUName();
        [DllImport("IGCLLibrary.dll")]
        public static extern Double CurrentFrequency();
        [DllImport("IGCLLibrary.dll")]
        public static extern Double MemoryFrequency();
        [DllImport("IGCLLibrary.dll")]
        public static extern Double GPUUsage();
        [DllImport("IGCLLibrary.dll")]
        public static extern Double IGPUUsage();
    }
}
