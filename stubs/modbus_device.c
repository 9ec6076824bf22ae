/*
 * Device stand-in: not a real device. It opens a pty, links $COM_PORTS/<port> to it and answers
 * Modbus RTU at one slave address from its own tables of 65536 registers and 65536 coils, all
 * zero at start; writes are kept while it runs.
 *
 *   modbus-device <port> <address> <device name> <version>
 *
 * e.g. modbus-device COM5 127 DEFAULT 010205031002. The 16 registers from 0xFFEF hold the
 * version, six BCD bytes given as 12 digits, then the device name, zero-terminated.
 * Functions: 1 read coils, 3 and 4 read registers, 5 write a coil, 6 write a register,
 * 16 write registers; any other gets the exception reply (function | 0x80, code 1). A frame for
 * another address or with a bad CRC gets no reply. The link is removed on SIGTERM or SIGINT.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <poll.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static uint16_t reg[65536];
static uint8_t coil[65536];
static char link_path[4096];
static volatile sig_atomic_t stop;

static void on_signal(int s) { stop = s; }

static uint16_t crc16(const uint8_t *b, int n)
{
    uint16_t crc = 0xFFFF;
    int i, j;
    for (i = 0; i < n; i++) {
        crc ^= b[i];
        for (j = 0; j < 8; j++)
            crc = (crc & 1) ? (crc >> 1) ^ 0xA001 : crc >> 1;
    }
    return crc;
}

static void reply(int fd, uint8_t *b, int n)
{
    uint16_t crc = crc16(b, n);
    b[n] = crc & 0xFF; /* low byte first */
    b[n + 1] = crc >> 8;
    if (write(fd, b, n + 2) < 0)
        perror("write");
}

static void answer(int fd, int address, const uint8_t *q, int n)
{
    uint8_t r[300];
    int fn, start, count, i;
    if (n < 4 || q[0] != address || crc16(q, n - 2) != (q[n - 2] | q[n - 1] << 8))
        return;
    fn = q[1];
    start = n >= 6 ? q[2] << 8 | q[3] : 0;
    count = n >= 6 ? q[4] << 8 | q[5] : 0;
    r[0] = q[0];
    r[1] = fn;
    switch (fn) {
    case 3:
    case 4:
        if (n != 8 || count < 1 || count > 125)
            break;
        r[2] = 2 * count;
        for (i = 0; i < count; i++) {
            r[3 + 2 * i] = reg[(start + i) & 0xFFFF] >> 8;
            r[4 + 2 * i] = reg[(start + i) & 0xFFFF] & 0xFF;
        }
        reply(fd, r, 3 + 2 * count);
        return;
    case 1:
        if (n != 8 || count < 1 || count > 2000)
            break;
        r[2] = (count + 7) / 8;
        memset(r + 3, 0, r[2]);
        for (i = 0; i < count; i++)
            if (coil[(start + i) & 0xFFFF])
                r[3 + i / 8] |= 1 << (i % 8);
        reply(fd, r, 3 + r[2]);
        return;
    case 5:
        if (n != 8 || (count != 0xFF00 && count != 0))
            break;
        coil[start] = count == 0xFF00;
        memcpy(r, q, 6);
        reply(fd, r, 6);
        return;
    case 6:
        if (n != 8)
            break;
        reg[start] = count;
        memcpy(r, q, 6);
        reply(fd, r, 6);
        return;
    case 16:
        if (count < 1 || count > 123 || n != 9 + 2 * count || q[6] != 2 * count)
            break;
        for (i = 0; i < count; i++)
            reg[(start + i) & 0xFFFF] = q[7 + 2 * i] << 8 | q[8 + 2 * i];
        memcpy(r, q, 6);
        reply(fd, r, 6);
        return;
    default:
        r[1] = fn | 0x80;
        r[2] = 1;
        reply(fd, r, 3);
        return;
    }
    r[1] = fn | 0x80;
    r[2] = 3;
    reply(fd, r, 3);
}

int main(int argc, char **argv)
{
    const char *dir = getenv("COM_PORTS");
    uint8_t id[32] = {0}, frame[512];
    struct termios t;
    struct pollfd p;
    int master, slave, address, n = 0, i;

    if (argc != 5 || dir == NULL || strlen(argv[4]) != 12 || strlen(argv[3]) > 25) {
        fprintf(stderr, "usage: COM_PORTS=<folder> %s <COMn> <address> <name up to 25 chars> "
                        "<version: 12 digits>\n", argv[0]);
        return 2;
    }
    address = atoi(argv[2]);
    for (i = 0; i < 6; i++)
        id[i] = (argv[4][2 * i] - '0') << 4 | (argv[4][2 * i + 1] - '0');
    memcpy(id + 6, argv[3], strlen(argv[3]));
    for (i = 0; i < 16; i++)
        reg[0xFFEF + i] = id[2 * i] << 8 | id[2 * i + 1];

    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) < 0 || unlockpt(master) < 0) {
        perror("pty");
        return 1;
    }
    /* Our own slave descriptor keeps the master readable while the program has the port closed. */
    slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    tcgetattr(slave, &t);
    cfmakeraw(&t);
    tcsetattr(slave, TCSANOW, &t);

    snprintf(link_path, sizeof(link_path), "%s/%s", dir, argv[1]);
    unlink(link_path);
    if (symlink(ptsname(master), link_path) < 0) {
        perror(link_path);
        return 1;
    }
    signal(SIGTERM, on_signal);
    signal(SIGINT, on_signal);
    printf("%s -> %s, address %d\n", link_path, ptsname(master), address);
    fflush(stdout);

    p.fd = master;
    p.events = POLLIN;
    while (!stop) {
        /* A frame ends when the line stays quiet for 20 ms. */
        int ready = poll(&p, 1, n > 0 ? 20 : 500);
        if (ready > 0) {
            int got = read(master, frame + n, sizeof(frame) - n);
            if (got > 0)
                n += got;
            if (n == (int)sizeof(frame))
                n = 0;
        } else if (ready == 0 && n > 0) {
            answer(master, address, frame, n);
            n = 0;
        }
    }
    unlink(link_path);
    close(slave);
    return 0;
}
