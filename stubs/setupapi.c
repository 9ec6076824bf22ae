/*
 * Stand-in for Windows' setupapi.dll, built as libsetupapi.so: the device enumeration that
 * UsbClass calls. It is not Windows. The devices are the entries COM1..COM255 of the folder named
 * by the environment variable COM_PORTS; "present" are those whose link target exists, "all" is
 * every entry. The friendly name ends in "(COMn)", as on Windows.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef int BOOL;
typedef uint32_t DWORD;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define DIGCF_PRESENT 0x02
#define SPDRP_FRIENDLYNAME 0x0C

typedef struct {
    DWORD cbSize;
    uint8_t ClassGuid[16];
    DWORD DevInst;
    void *Reserved;
} SP_DEVINFO_DATA;

/* The device list: the port numbers found, in rising order. */
typedef struct {
    int count;
    int number[255];
} devices_t;

void *SetupDiGetClassDevs(const void *guid, const void *enumerator, void *parent, DWORD flags)
{
    const char *dir = getenv("COM_PORTS");
    char path[4096];
    struct stat st;
    devices_t *d = calloc(1, sizeof(devices_t));
    int n;
    for (n = 1; n < 256 && dir != NULL; n++) {
        snprintf(path, sizeof(path), "%s/COM%d", dir, n);
        if ((flags & DIGCF_PRESENT) ? stat(path, &st) == 0 : lstat(path, &st) == 0)
            d->number[d->count++] = n;
    }
    return d;
}

BOOL SetupDiEnumDeviceInfo(devices_t *d, DWORD index, SP_DEVINFO_DATA *data)
{
    if (d == NULL || index >= (DWORD)d->count)
        return 0;
    data->DevInst = index;
    return 1;
}

BOOL SetupDiGetDeviceRegistryProperty(devices_t *d, SP_DEVINFO_DATA *data, DWORD property,
                                      DWORD *type, uint8_t *buffer, DWORD size, DWORD *required)
{
    char name[64];
    DWORD i, len;
    if (d == NULL || data->DevInst >= (DWORD)d->count || property != SPDRP_FRIENDLYNAME)
        return 0;
    len = (DWORD)snprintf(name, sizeof(name), "Serial port (COM%d)", d->number[data->DevInst]) + 1;
    if (type != NULL)
        *type = 1; /* REG_SZ */
    if (required != NULL)
        *required = 2 * len;
    if (buffer == NULL || size < 2 * len)
        return 0;
    for (i = 0; i < len; i++) {
        buffer[2 * i] = (uint8_t)name[i];
        buffer[2 * i + 1] = 0;
    }
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(devices_t *d)
{
    free(d);
    return 1;
}
