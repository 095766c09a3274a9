/*
 * Stand-in for coredll.dll, Windows CE's system library, built with gcc into libcoredll.so beside
 * eBorne.exe, where Mono finds it for DllImport("coredll.dll"). Only the calls the program makes:
 * named mutexes as flock'ed files, no windows to find or show, and the device id that
 * KernelIoControl(IOCTL_HAL_GET_DEVICEID) returns, built from /etc/machine-id (else the host name).
 * Errors are left in errno, which Marshal.GetLastWin32Error reads.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183
#define ERROR_INSUFFICIENT_BUFFER 0x7A
#define ERROR_NOT_SUPPORTED 50
#define IOCTL_HAL_GET_DEVICEID 0x01010054

/* A handle is the descriptor of the lock file plus one, so that no handle is 0. */
intptr_t CreateMutex(void *attributes, int initialOwner, const char *name)
{
    char path[512];
    snprintf(path, sizeof path, "/tmp/%s.mutex", name ? name : "");
    int fd = open(path, O_RDWR | O_CREAT, 0666);
    if (fd < 0)
        return 0;
    errno = flock(fd, LOCK_EX | LOCK_NB) == 0 ? 0 : ERROR_ALREADY_EXISTS;
    return fd + 1;
}

int ReleaseMutex(intptr_t handle)
{
    return handle > 0 && flock((int)handle - 1, LOCK_UN) == 0;
}

intptr_t FindWindow(const char *className, const char *windowName)
{
    return 0;
}

intptr_t FindWindowW(const char *className, const char *windowName)
{
    return 0;
}

int SetForegroundWindow(intptr_t window)
{
    return 0;
}

int ShowWindow(intptr_t window, int command)
{
    return 0;
}

/* DEVICE_ID: size, preset id offset and size, platform id offset and size, then the two ids. */
int KernelIoControl(int code, void *in, int inSize, uint8_t *out, int outSize, int *returned)
{
    if (code != IOCTL_HAL_GET_DEVICEID)
    {
        errno = ERROR_NOT_SUPPORTED;
        return 0;
    }
    char id[65] = "";
    FILE *f = fopen("/etc/machine-id", "r");
    if (f == NULL || fscanf(f, "%64s", id) != 1)
        gethostname(id, sizeof id - 1);
    if (f != NULL)
        fclose(f);

    uint32_t length = (uint32_t)strlen(id);
    uint32_t header[5] = { 20 + length, 20, length / 2, 20 + length / 2, length - length / 2 };
    if (out == NULL || outSize < (int)header[0])
    {
        if (out != NULL && outSize >= 4)
            memcpy(out, &header[0], 4);
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    memcpy(out, header, sizeof header);
    memcpy(out + 20, id, length);
    if (returned != NULL)
        *returned = (int)header[0];
    errno = 0;
    return 1;
}
