/* STAND-IN helper for the serial LED controller: an LD_PRELOAD library for the service process.
 * Mono's SerialPort sets DTR and RTS with modem-line ioctls, which a pseudo-terminal refuses with
 * ENOTTY; this library lets those ioctls succeed (reporting DTR, RTS, CTS and DSR as set) and
 * passes every other ioctl to libc unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result < 0 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR;
        return 0;
    }
    return result;
}
