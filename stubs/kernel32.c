/*
 * Stand-in for Windows' kernel32.dll, built as libkernel32.so: the serial-port functions that
 * FastComClass calls and the file-find functions that directoryOperator calls, over POSIX.
 * It is not Windows. Serial ports are the entries COM1..COM255 of the folder named by the
 * environment variable COM_PORTS, each a link to a tty or pty.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <termios.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define EV_TXEMPTY 0x0004
#define PURGE_TXABORT 0x0001
#define PURGE_RXABORT 0x0002
#define PURGE_TXCLEAR 0x0004
#define PURGE_RXCLEAR 0x0008
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_ARCHIVE 0x20

/* The port handle: a malloc'ed block, released by CloseHandle as Windows releases a handle. */
typedef struct {
    int fd;
    DWORD mask;
} comm_t;

typedef struct {
    DWORD Flags;
    DWORD cbInQue;
    DWORD cbOutQue;
} COMSTAT;

typedef struct {
    DWORD DCBlength;
    DWORD BaudRate;
    DWORD flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

static const struct { DWORD baud; speed_t speed; } speeds[] = {
    {300, B300}, {600, B600}, {1200, B1200}, {2400, B2400}, {4800, B4800}, {9600, B9600},
    {19200, B19200}, {38400, B38400}, {57600, B57600}, {115200, B115200}, {230400, B230400},
    {460800, B460800}
};
#define SPEEDS (sizeof(speeds) / sizeof(speeds[0]))

/* The port name comes as UTF-8 or, where the runtime passes it wide, as UTF-16. */
static void narrow(const char *in, char *out, size_t size)
{
    size_t i = 0;
    int wide = in[0] != 0 && in[1] == 0;
    while (i + 1 < size && in[wide ? 2 * i : i] != 0) {
        out[i] = in[wide ? 2 * i : i];
        i++;
    }
    out[i] = 0;
}

void *CreateFile(const char *filename, DWORD access, DWORD share, void *security,
                 DWORD disposition, DWORD flags, void *templ)
{
    char name[64], path[4096];
    const char *dir = getenv("COM_PORTS");
    const char *p = name;
    struct termios t;
    comm_t *h;
    int fd;

    narrow(filename, name, sizeof(name));
    if (strncmp(p, "\\\\.\\", 4) == 0)
        p += 4;
    if (dir == NULL || strncasecmp(p, "COM", 3) != 0) {
        errno = ENOENT;
        return INVALID_HANDLE_VALUE;
    }
    snprintf(path, sizeof(path), "%s/COM%s", dir, p + 3);
    fd = open(path, O_RDWR | O_NOCTTY | O_NONBLOCK);
    if (fd < 0)
        return INVALID_HANDLE_VALUE;
    if (tcgetattr(fd, &t) == 0) {
        cfmakeraw(&t);
        tcsetattr(fd, TCSANOW, &t);
    }
    h = malloc(sizeof(comm_t));
    h->fd = fd;
    h->mask = 0;
    return h;
}

BOOL CloseHandle(comm_t *h)
{
    if (h == NULL || h == INVALID_HANDLE_VALUE || h->fd < 0)
        return 0;
    close(h->fd);
    free(h);
    return 1;
}

BOOL ReadFile(comm_t *h, void *buf, DWORD size, DWORD *done, void *overlapped)
{
    ssize_t n = read(h->fd, buf, size);
    *done = n > 0 ? (DWORD)n : 0;
    return n >= 0 || errno == EAGAIN;
}

BOOL WriteFile(comm_t *h, const void *buf, DWORD size, DWORD *done, void *overlapped)
{
    struct pollfd p = {h->fd, POLLOUT, 0};
    DWORD sent = 0;
    while (sent < size) {
        ssize_t n = write(h->fd, (const char *)buf + sent, size - sent);
        if (n > 0)
            sent += (DWORD)n;
        else if (n < 0 && errno == EAGAIN && poll(&p, 1, 2000) > 0)
            continue;
        else
            break;
    }
    *done = sent;
    return sent == size;
}

BOOL ClearCommError(comm_t *h, DWORD *errors, COMSTAT *stat)
{
    int in = 0, out = 0;
    if (errors != NULL)
        *errors = 0;
    if (ioctl(h->fd, FIONREAD, &in) < 0 || ioctl(h->fd, TIOCOUTQ, &out) < 0)
        in = out = 0;
    if (stat != NULL) {
        stat->Flags = 0;
        stat->cbInQue = (DWORD)in;
        stat->cbOutQue = (DWORD)out;
    }
    return 1;
}

BOOL PurgeComm(comm_t *h, DWORD flags)
{
    int in = flags & (PURGE_RXABORT | PURGE_RXCLEAR), out = flags & (PURGE_TXABORT | PURGE_TXCLEAR);
    if (in || out)
        tcflush(h->fd, in && out ? TCIOFLUSH : in ? TCIFLUSH : TCOFLUSH);
    return 1;
}

BOOL GetCommState(comm_t *h, DCB *dcb)
{
    struct termios t;
    size_t i;
    if (tcgetattr(h->fd, &t) != 0)
        return 0;
    for (i = 0; i < SPEEDS; i++)
        if (speeds[i].speed == cfgetospeed(&t))
            dcb->BaudRate = speeds[i].baud;
    dcb->ByteSize = 8;
    return 1;
}

BOOL SetCommState(comm_t *h, DCB *dcb)
{
    struct termios t;
    size_t i;
    if (tcgetattr(h->fd, &t) != 0)
        return 0;
    for (i = 0; i < SPEEDS; i++)
        if (speeds[i].baud == dcb->BaudRate)
            cfsetspeed(&t, speeds[i].speed);
    return tcsetattr(h->fd, TCSANOW, &t) == 0;
}

BOOL WaitCommEvent(comm_t *h, DWORD *mask, void *overlapped)
{
    tcdrain(h->fd);
    *mask = h->mask & EV_TXEMPTY;
    return 1;
}

BOOL SetCommMask(comm_t *h, DWORD mask)
{
    h->mask = mask;
    return 1;
}

BOOL GetCommMask(comm_t *h, DWORD *mask)
{
    *mask = h->mask;
    return 1;
}

BOOL SetupComm(comm_t *h, DWORD in, DWORD out) { return 1; }
BOOL SetCommTimeouts(comm_t *h, void *timeouts) { return 1; }
BOOL EscapeCommFunction(comm_t *h, DWORD function) { return 1; }

/* ---- FindFirstFile / FindNextFile / FindClose, with UTF-16 names ---- */

typedef struct {
    DWORD dwFileAttributes;
    DWORD ftCreationTime[2], ftLastAccessTime[2], ftLastWriteTime[2];
    DWORD nFileSizeHigh, nFileSizeLow, dwReserved0, dwReserved1;
    WCHAR cFileName[260];
    WCHAR cAlternateFileName[14];
} WIN32_FIND_DATAW;

typedef struct {
    DIR *dir;
    char path[4096];
    char pattern[4096];
} find_t;

static void to_utf8(const WCHAR *in, char *out, size_t size)
{
    size_t o = 0;
    for (; *in != 0; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (o + 5 > size)
            break;
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800) {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
}

static void to_utf16(const char *in, WCHAR *out, size_t size)
{
    const unsigned char *s = (const unsigned char *)in;
    size_t o = 0;
    while (*s != 0 && o + 2 < size) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*s & 0xC0) == 0x80)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) {
            out[o++] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
            out[o++] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else
            out[o++] = (WCHAR)c;
    }
    out[o] = 0;
}

/* Fills data with the next entry that matches the pattern; 0 when there is none. */
static int find_next(find_t *f, WIN32_FIND_DATAW *data)
{
    struct dirent *e;
    struct stat st;
    char full[8192];
    while ((e = readdir(f->dir)) != NULL) {
        if (fnmatch(f->pattern, e->d_name, FNM_CASEFOLD) != 0)
            continue;
        snprintf(full, sizeof(full), "%s/%s", f->path, e->d_name);
        memset(data, 0, sizeof(*data));
        if (stat(full, &st) == 0) {
            data->dwFileAttributes = S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_ARCHIVE;
            data->nFileSizeHigh = (DWORD)((uint64_t)st.st_size >> 32);
            data->nFileSizeLow = (DWORD)st.st_size;
        }
        to_utf16(e->d_name, data->cFileName, 260);
        return 1;
    }
    return 0;
}

void *FindFirstFile(const WCHAR *name, WIN32_FIND_DATAW *data)
{
    char path[4096], *sep;
    find_t *f;
    to_utf8(name, path, sizeof(path));
    for (sep = path; *sep != 0; sep++)
        if (*sep == '\\')
            *sep = '/';
    f = calloc(1, sizeof(find_t));
    sep = strrchr(path, '/');
    if (sep == NULL) {
        strcpy(f->path, ".");
        snprintf(f->pattern, sizeof(f->pattern), "%s", path);
    } else {
        *sep = 0;
        snprintf(f->path, sizeof(f->path), "%s", sep == path ? "/" : path);
        snprintf(f->pattern, sizeof(f->pattern), "%s", sep + 1);
    }
    f->dir = opendir(f->path);
    if (f->dir == NULL || !find_next(f, data)) {
        if (f->dir != NULL)
            closedir(f->dir);
        free(f);
        errno = ENOENT;
        return INVALID_HANDLE_VALUE;
    }
    return f;
}

BOOL FindNextFile(find_t *f, WIN32_FIND_DATAW *data)
{
    return find_next(f, data);
}

BOOL FindClose(find_t *f)
{
    closedir(f->dir);
    free(f);
    return 1;
}
