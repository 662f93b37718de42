/*
 * Stand-in for the modem lines (DTR, RTS, CTS, DSR, CD) of the register's serial cable.
 *
 * The simulated register (ecr_sim.py) answers on a pseudo-terminal instead of a real serial port.
 * Mono's SerialPort.Open() sets the modem lines with ioctl, and a pseudo-terminal has no modem
 * lines: the kernel answers ENOTTY and Open() throws "Inappropriate ioctl for device". Loaded with
 * LD_PRELOAD, this library lets the four modem-line requests (TIOCMGET, TIOCMSET, TIOCMBIS,
 * TIOCMBIC) succeed when the kernel says ENOTTY; it keeps the lines in one variable, as a cable
 * with every line connected would show them. Every other request goes to the C library as is.
 *
 *   gcc -shared -fPIC -o stubs/libptyserial.so stubs/ptyserial.c -ldl
 *   LD_PRELOAD=$PWD/stubs/libptyserial.so mono ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && arg != 0) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = lines;
            return 0;
        case TIOCMSET:
            lines = *(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
            return 0;
        case TIOCMBIS:
            lines |= *(int *)arg;
            return 0;
        case TIOCMBIC:
            lines &= ~*(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
            return 0;
        }
    }
    return result;
}
