/* LD_PRELOAD library for a serial line to the radio-module stand-in: Mono's SerialPort sets the
 * modem lines when it opens a port, and on a pseudo-terminal those ioctls fail with ENOTTY.
 * This wraps ioctl: the real one runs first; if it failed on a modem-line or break request,
 * success is returned instead (TIOCMGET reports DTR, RTS, CTS, DSR and CD as set). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1) {
        switch (request) {
        case TIOCMGET:
            if (arg)
                *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
            /* fall through */
        case TIOCMSET: case TIOCMBIS: case TIOCMBIC: case TIOCSBRK: case TIOCCBRK:
            errno = 0;
            return 0;
        }
    }
    return rc;
}
