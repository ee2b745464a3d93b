/* Stand-in for the Windows msacm32.dll (Audio Compression Manager) with no codecs installed:
   streams cannot open, format enumerations list nothing, no format can be suggested, and
   acmMetrics answers the sizes of a PCM-only system. */
#include <stdint.h>

#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOTSUPPORTED 8
#define ACMERR_NOTPOSSIBLE 512
#define ACM_METRIC_COUNT_DRIVERS 1
#define ACM_METRIC_COUNT_LOCAL_DISABLED 24
#define ACM_METRIC_MAX_SIZE_FORMAT 50
#define ACM_METRIC_MAX_SIZE_FILTER 51
#define WAVEFORMATEX_SIZE 18

int acmStreamOpen(void **stream, void *driver, void *source, void *destination, void *filter,
	void *callback, void *instance, int flags)
{
	if (stream)
		*stream = 0;
	return ACMERR_NOTPOSSIBLE;
}

int acmStreamSize(void *stream, int input, int *output, int flags)
{
	return MMSYSERR_INVALHANDLE;
}

int acmStreamPrepareHeader(void *stream, void *header, int flags)
{
	return MMSYSERR_INVALHANDLE;
}

int acmStreamUnprepareHeader(void *stream, void *header, int flags)
{
	return MMSYSERR_INVALHANDLE;
}

int acmStreamConvert(void *stream, void *header, int flags)
{
	return MMSYSERR_INVALHANDLE;
}

int acmStreamClose(void *stream, int flags)
{
	return MMSYSERR_INVALHANDLE;
}

int acmMetrics(void *object, unsigned metric, int *value)
{
	if (metric >= ACM_METRIC_COUNT_DRIVERS && metric <= ACM_METRIC_COUNT_LOCAL_DISABLED) {
		*value = 0;
		return 0;
	}
	if (metric == ACM_METRIC_MAX_SIZE_FORMAT) {
		*value = WAVEFORMATEX_SIZE;
		return 0;
	}
	if (metric == ACM_METRIC_MAX_SIZE_FILTER) {
		*value = 0;
		return 0;
	}
	return MMSYSERR_NOTSUPPORTED;
}

int acmFormatEnum(void *driver, void *details, void *callback, void *instance, int flags)
{
	return 0;
}

int acmFormatSuggest(void *driver, void *source, void *destination, int size, int flags)
{
	return ACMERR_NOTPOSSIBLE;
}
