/* Stand-in for the Windows winmm.dll: only the functions the audio library calls. No custom
   I/O procedure is ever called here, so installing one only hands it back; FOURCCs are packed
   as Windows packs them; the error texts name the code they were asked for. */
#include <stdio.h>
#include <ctype.h>
#include <stdint.h>

#define MMIO_TOUPPER 0x10

void *mmioInstallIOProc(uint32_t fccIOProc, void *ioProc, int flags)
{
	return ioProc;
}

uint32_t mmioStringToFOURCC(const char *text, unsigned flags)
{
	uint32_t fourcc = 0;
	int i;
	for (i = 0; i < 4 && text && text[i]; i++)
		fourcc |= (uint32_t)(unsigned char)((flags & MMIO_TOUPPER) ? toupper((unsigned char)text[i]) : text[i]) << (8 * i);
	for (; i < 4; i++)
		fourcc |= (uint32_t)' ' << (8 * i);
	return fourcc;
}

static int error_text(const char *device, int error, char *text, int size)
{
	if (!text || size <= 0)
		return 11; /* MMSYSERR_INVALPARAM */
	snprintf(text, size, "%s error %d", device, error);
	return 0;
}

int waveInGetErrorText(int error, char *text, int size)
{
	return error_text("waveIn", error, text, size);
}

int waveOutGetErrorText(int error, char *text, int size)
{
	return error_text("waveOut", error, text, size);
}
