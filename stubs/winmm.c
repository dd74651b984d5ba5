/*
 * Stand-in for the waveOut part of Windows' winmm.dll, as NAudio's WaveOutEvent calls it.
 * There is no sound device here: each header is marked done as soon as it is written, and its
 * sample bytes are appended to the file named by the environment variable WAVEOUT_FILE (nothing
 * is written when it is unset). Every function returns MMSYSERR_NOERROR.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct {
    char     *data;
    uint32_t  length;
    uint32_t  recorded;
    uintptr_t user;
    uint32_t  flags;
    uint32_t  loops;
    void     *next;
    uintptr_t reserved;
} WAVEHDR;

enum { WHDR_DONE = 0x01, WHDR_PREPARED = 0x02, WHDR_INQUEUE = 0x10 };

static int device;

int waveOutOpen(void **handle, uintptr_t id, const void *format, uintptr_t callback,
                uintptr_t instance, uint32_t flags)
{
    *handle = &device;
    return 0;
}

int waveOutPrepareHeader(void *handle, WAVEHDR *hdr, uint32_t size)
{
    hdr->flags |= WHDR_PREPARED;
    return 0;
}

int waveOutUnprepareHeader(void *handle, WAVEHDR *hdr, uint32_t size)
{
    hdr->flags &= ~WHDR_PREPARED;
    return 0;
}

int waveOutWrite(void *handle, WAVEHDR *hdr, uint32_t size)
{
    const char *path = getenv("WAVEOUT_FILE");
    FILE *f = path ? fopen(path, "ab") : NULL;
    if (f) {
        fwrite(hdr->data, 1, hdr->length, f);
        fclose(f);
    }
    hdr->flags = (hdr->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    return 0;
}

int waveOutReset(void *handle) { return 0; }

int waveOutClose(void *handle) { return 0; }
