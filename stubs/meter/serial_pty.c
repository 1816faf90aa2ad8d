/*
 * Preload library for running the program against the meter stand-in (not part of the
 * program): Mono's SerialPort.Open sets DTR and RTS through the modem-line ioctls, which a
 * pseudo-terminal refuses with ENOTTY. Only that refusal is turned into success (TIOCMGET
 * reports no lines set); a real serial port never refuses them, so nothing changes there.
 * Built with: gcc -shared -fPIC -o serial_pty.so serial_pty.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result < 0 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
