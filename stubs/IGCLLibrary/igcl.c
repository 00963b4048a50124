/* STAND-IN for IGCLLibrary.dll, the Intel graphics control library that SystemMonitorLibrary's
 * GPUData P/Invokes (a host driver library). Built with gcc as libIGCLLibrary.so, which Mono loads
 * for DllImport("IGCLLibrary.dll"). It reports one emulated integrated GPU that is busy 5% of the
 * time: GPUUsage is its busy-time counter in seconds, IGPUUsage its load in percent. */
#include <stdlib.h>
#include <string.h>
#include <time.h>

static double seconds_now(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return now.tv_sec + now.tv_nsec / 1e9;
}

/* The caller's marshaller frees the returned string. */
char *GetiGPUName(void) { return strdup("Intel(R) Iris(R) Xe Graphics"); }
long long TotalMemoryUsed(void) { return 512LL * 1024 * 1024; }
double CurrentFrequency(void) { return 1300.0; }
double MemoryFrequency(void) { return 3200.0; }
double GPUUsage(void) { return seconds_now() * 0.05; }
double IGPUUsage(void) { return 5.0; }
