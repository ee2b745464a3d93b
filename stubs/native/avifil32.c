/* Stand-in for the Windows avifil32.dll with no AVI file handler: opening a file fails, so no
   stream is ever handed out. */
#include <stdint.h>

#define AVIERR_UNSUPPORTED ((int)0x80044065)
#define AVIERR_NODATA ((int)0x80044071)

void AVIFileInit(void)
{
}

void AVIFileExit(void)
{
}

int AVIFileOpen(int *file, const char *name, int mode, int handler)
{
	if (file)
		*file = 0;
	return AVIERR_UNSUPPORTED;
}

int AVIFileRelease(int file)
{
	return 0;
}

int AVIFileGetStream(int file, void **stream, int type, int param)
{
	if (stream)
		*stream = 0;
	return AVIERR_NODATA;
}

int AVIStreamReadFormat(void *stream, int position, void *format, int *size)
{
	return AVIERR_NODATA;
}

int AVIStreamRead(void *stream, int start, int samples, void *buffer, int size, int *bytes, int *read)
{
	return AVIERR_NODATA;
}

int AVIStreamTimeToSample(void *stream, int time)
{
	return -1;
}

int AVIStreamSampleToTime(void *stream, int sample)
{
	return -1;
}

int AVIStreamLength(void *stream)
{
	return -1;
}
