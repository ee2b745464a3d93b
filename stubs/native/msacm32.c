/* Stand-in for the Windows msacm32.dll (Audio Compression Manager): only the functions the audio
   library calls. Its codecs decode A-law, mu-law, IMA ADPCM (WAVE blocks), GSM 6.10 (WAVE
   blocks, through libgsm) and MPEG Layer-3 (through libmpg123) to 16-bit PCM, which is then
   converted to the destination PCM format (8/16 bits, 1/2 channels, any rate); PCM sources go
   straight to that conversion. Any other pair cannot be opened, as on a system without that
   codec. The formats enumerated are those of the four decodable WAVE tags at 8000, 11025,
   22050 and 44100 Hz, mono and stereo (GSM 6.10 mono only). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <gsm/gsm.h>
#include <mpg123.h>

#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOTSUPPORTED 8
#define MMSYSERR_INVALPARAM 11
#define ACMERR_NOTPOSSIBLE 512
#define ACM_METRIC_COUNT_DRIVERS 1
#define ACM_METRIC_COUNT_LOCAL_DISABLED 24
#define ACM_METRIC_MAX_SIZE_FORMAT 50
#define ACM_METRIC_MAX_SIZE_FILTER 51
#define ACM_FORMATENUMF_WFORMATTAG 0x10000
#define ACM_FORMATENUMF_NCHANNELS 0x20000
#define ACM_FORMATENUMF_NSAMPLESPERSEC 0x40000
#define ACM_FORMATENUMF_WBITSPERSAMPLE 0x80000
#define ACM_FORMATSUGGESTF_WFORMATTAG 0x10000
#define ACMDRIVERDETAILS_SUPPORTF_CODEC 0x1
#define ACMSTREAMHEADER_STATUSF_DONE 0x10000
#define ACMSTREAMHEADER_STATUSF_PREPARED 0x20000
#define MPEGLAYER3_FORMAT_SIZE 30

enum { PCM = 1, ALAW = 6, MULAW = 7, IMA_ADPCM = 17, GSM610 = 49, MPEGLAYER3 = 85 };

#pragma pack(push, 2)
typedef struct {
	uint16_t wFormatTag;
	uint16_t nChannels;
	uint32_t nSamplesPerSec;
	uint32_t nAvgBytesPerSec;
	uint16_t nBlockAlign;
	uint16_t wBitsPerSample;
	uint16_t cbSize;
	uint16_t wSamplesPerBlock; /* the extra bytes of IMA ADPCM and GSM 6.10 */
} WAVEFORMATEX;
#pragma pack(pop)

typedef struct {
	uint32_t cbStruct;
	uint32_t dwFormatIndex;
	uint32_t dwFormatTag;
	uint32_t fdwSupport;
	WAVEFORMATEX *pwfx;
	uint32_t cbwfx;
	char szFormat[128];
} ACMFORMATDETAILS;

typedef int (*ACMFORMATENUMCB)(intptr_t hadid, ACMFORMATDETAILS *details, intptr_t instance, uint32_t support);

/* The layout NativeDefinitions.ExtendedInfo gives the stream header. */
typedef struct {
	uint32_t cbStruct;
	uint32_t fdwStatus;
	intptr_t dwUser;
	uint8_t *pbSrc;
	uint32_t cbSrcLength;
	uint32_t cbSrcLengthUsed;
	intptr_t dwSrcUser;
	uint8_t *pbDst;
	uint32_t cbDstLength;
	uint32_t cbDstLengthUsed;
	intptr_t dwDstUser;
	uint32_t dwReservedDriver[15];
} ACMSTREAMHEADER;

typedef struct {
	WAVEFORMATEX src, dst;
	gsm gsm;
	mpg123_handle *mpg;
	uint64_t framesIn, framesOut; /* 16-bit frames decoded and PCM frames written so far */
} STREAM;

static const unsigned rates[] = { 8000, 11025, 22050, 44100 };

/* The WAVE format block the codec has for a tag, rate and channel count. */
static int codec_format(uint16_t tag, unsigned rate, unsigned channels, WAVEFORMATEX *wf)
{
	memset(wf, 0, sizeof *wf);
	wf->wFormatTag = tag;
	wf->nChannels = channels;
	wf->nSamplesPerSec = rate;
	switch (tag) {
	case ALAW:
	case MULAW:
		wf->nBlockAlign = channels;
		wf->wBitsPerSample = 8;
		break;
	case IMA_ADPCM:
		wf->nBlockAlign = 256 * channels * (rate > 11025 ? rate / 11025 : 1);
		wf->wBitsPerSample = 4;
		wf->cbSize = 2;
		wf->wSamplesPerBlock = (wf->nBlockAlign - 4 * channels) * 8 / (4 * channels) + 1;
		break;
	case GSM610:
		if (channels != 1)
			return 0;
		wf->nBlockAlign = 65;
		wf->cbSize = 2;
		wf->wSamplesPerBlock = 320;
		break;
	default:
		return 0;
	}
	wf->nAvgBytesPerSec = wf->cbSize ? rate * wf->nBlockAlign / wf->wSamplesPerBlock : rate * wf->nBlockAlign;
	return 1;
}

int acmFormatEnum(void *driver, ACMFORMATDETAILS *details, ACMFORMATENUMCB callback, intptr_t instance, uint32_t flags)
{
	const WAVEFORMATEX *want = details->pwfx;
	WAVEFORMATEX wf;
	unsigned r, c, index = 0, size;
	uint16_t tag = (flags & ACM_FORMATENUMF_WFORMATTAG) ? want->wFormatTag : 0;
	static const uint16_t tags[] = { ALAW, MULAW, IMA_ADPCM, GSM610 };
	for (unsigned t = 0; t < sizeof tags / sizeof *tags; t++)
		for (r = 0; r < sizeof rates / sizeof *rates; r++)
			for (c = 1; c <= 2; c++) {
				if ((tag && tags[t] != tag) || !codec_format(tags[t], rates[r], c, &wf) ||
					((flags & ACM_FORMATENUMF_NCHANNELS) && want->nChannels != c) ||
					((flags & ACM_FORMATENUMF_NSAMPLESPERSEC) && want->nSamplesPerSec != rates[r]) ||
					((flags & ACM_FORMATENUMF_WBITSPERSAMPLE) && want->wBitsPerSample != wf.wBitsPerSample))
					continue;
				size = 18 + wf.cbSize;
				if (details->cbwfx < size)
					return MMSYSERR_INVALPARAM;
				memcpy(details->pwfx, &wf, size);
				details->cbwfx = size;
				details->dwFormatIndex = index++;
				details->dwFormatTag = wf.wFormatTag;
				details->fdwSupport = ACMDRIVERDETAILS_SUPPORTF_CODEC;
				snprintf(details->szFormat, sizeof details->szFormat, "%u Hz, %u Bit, %s",
					rates[r], wf.wBitsPerSample, c == 1 ? "Mono" : "Stereo");
				if (!callback(0, details, instance, details->fdwSupport))
					return 0;
			}
	return 0;
}

static int decodable(uint16_t tag)
{
	return tag == PCM || tag == ALAW || tag == MULAW || tag == IMA_ADPCM || tag == GSM610 || tag == MPEGLAYER3;
}

int acmFormatSuggest(void *driver, const WAVEFORMATEX *source, WAVEFORMATEX *destination, uint32_t size, uint32_t flags)
{
	if (!(flags & ACM_FORMATSUGGESTF_WFORMATTAG) || destination->wFormatTag != PCM ||
		!decodable(source->wFormatTag) || size < 16)
		return ACMERR_NOTPOSSIBLE;
	destination->nChannels = source->nChannels;
	destination->nSamplesPerSec = source->nSamplesPerSec;
	destination->wBitsPerSample = 16;
	destination->nBlockAlign = 2 * source->nChannels;
	destination->nAvgBytesPerSec = source->nSamplesPerSec * destination->nBlockAlign;
	if (size >= 18)
		destination->cbSize = 0;
	return 0;
}

int acmMetrics(void *object, unsigned metric, int *value)
{
	if (metric >= ACM_METRIC_COUNT_DRIVERS && metric <= ACM_METRIC_COUNT_LOCAL_DISABLED) {
		*value = 0;
		return 0;
	}
	if (metric == ACM_METRIC_MAX_SIZE_FORMAT) {
		*value = MPEGLAYER3_FORMAT_SIZE;
		return 0;
	}
	if (metric == ACM_METRIC_MAX_SIZE_FILTER) {
		*value = 0;
		return 0;
	}
	return MMSYSERR_NOTSUPPORTED;
}

int acmStreamOpen(STREAM **stream, void *driver, const WAVEFORMATEX *source, const WAVEFORMATEX *destination,
	void *filter, void *callback, intptr_t instance, uint32_t flags)
{
	STREAM *s;
	int one = 1;
	*stream = 0;
	if (!decodable(source->wFormatTag) || destination->wFormatTag != PCM ||
		(destination->wBitsPerSample != 8 && destination->wBitsPerSample != 16) ||
		destination->nChannels < 1 || destination->nChannels > 2 || !destination->nSamplesPerSec ||
		source->nChannels < 1 || source->nChannels > 2 || !source->nSamplesPerSec || !source->nBlockAlign ||
		(source->wFormatTag == PCM && source->wBitsPerSample != 8 && source->wBitsPerSample != 16) ||
		(source->wFormatTag == GSM610 && (source->nChannels != 1 || source->nBlockAlign != 65)) ||
		(source->wFormatTag == IMA_ADPCM && (source->wBitsPerSample != 4 || source->nBlockAlign <= 4 * source->nChannels)))
		return ACMERR_NOTPOSSIBLE;
	s = calloc(1, sizeof *s);
	memcpy(&s->src, source, 18);
	memcpy(&s->dst, destination, 16);
	if (source->wFormatTag == GSM610) {
		s->gsm = gsm_create();
		gsm_option(s->gsm, GSM_OPT_WAV49, &one);
	} else if (source->wFormatTag == MPEGLAYER3) {
		mpg123_init();
		s->mpg = mpg123_new(NULL, NULL);
		if (!s->mpg || mpg123_param(s->mpg, MPG123_ADD_FLAGS, MPG123_QUIET, 0) != MPG123_OK ||
			mpg123_format_none(s->mpg) != MPG123_OK || mpg123_format(s->mpg, source->nSamplesPerSec, source->nChannels, MPG123_ENC_SIGNED_16) != MPG123_OK ||
			mpg123_open_feed(s->mpg) != MPG123_OK) {
			mpg123_delete(s->mpg);
			free(s);
			return ACMERR_NOTPOSSIBLE;
		}
	}
	*stream = s;
	return 0;
}

int acmStreamClose(STREAM *s, uint32_t flags)
{
	if (!s)
		return MMSYSERR_INVALHANDLE;
	if (s->gsm)
		gsm_destroy(s->gsm);
	if (s->mpg)
		mpg123_delete(s->mpg);
	free(s);
	return 0;
}

/* How many 16-bit frames the source bytes decode to at most. */
static uint64_t decoded_frames(const STREAM *s, uint64_t bytes)
{
	switch (s->src.wFormatTag) {
	case IMA_ADPCM:
		return (bytes / s->src.nBlockAlign) * ((s->src.nBlockAlign / s->src.nChannels - 4) * 2 + 1);
	case GSM610:
		return bytes / 65 * 320;
	case MPEGLAYER3: /* the frames at the version's lowest bit rate (32 kbit/s, 8 below 32000 Hz), and a frame more */
		return bytes * 8 * s->src.nSamplesPerSec / (s->src.nSamplesPerSec >= 32000 ? 32000 : 8000) + 1152;
	default:
		return bytes / s->src.nBlockAlign;
	}
}

/* How many destination frames follow after the given number of decoded frames. */
static uint64_t output_frames(const STREAM *s, uint64_t frames)
{
	return (frames * s->dst.nSamplesPerSec + s->src.nSamplesPerSec - 1) / s->src.nSamplesPerSec;
}

int acmStreamSize(STREAM *s, uint32_t input, uint32_t *output, uint32_t flags)
{
	if (!s)
		return MMSYSERR_INVALHANDLE;
	if (flags != 0) /* only ACM_STREAMSIZEF_SOURCE */
		return MMSYSERR_NOTSUPPORTED;
	*output = (uint32_t)((output_frames(s, decoded_frames(s, input)) + 1) * s->dst.nBlockAlign);
	return 0;
}

int acmStreamPrepareHeader(STREAM *s, ACMSTREAMHEADER *header, uint32_t flags)
{
	if (!s)
		return MMSYSERR_INVALHANDLE;
	header->fdwStatus |= ACMSTREAMHEADER_STATUSF_PREPARED;
	return 0;
}

int acmStreamUnprepareHeader(STREAM *s, ACMSTREAMHEADER *header, uint32_t flags)
{
	if (!s)
		return MMSYSERR_INVALHANDLE;
	header->fdwStatus &= ~(uint32_t)ACMSTREAMHEADER_STATUSF_PREPARED;
	return 0;
}

/* G.711 expansions to 16-bit linear. */
static int16_t alaw_linear(uint8_t a)
{
	int seg, t;
	a ^= 0x55;
	t = (a & 0x0F) << 4;
	seg = (a & 0x70) >> 4;
	t += seg == 0 ? 8 : 0x108;
	if (seg > 1)
		t <<= seg - 1;
	return (int16_t)((a & 0x80) ? t : -t);
}

static int16_t mulaw_linear(uint8_t u)
{
	int t;
	u = ~u;
	t = (((u & 0x0F) << 3) + 0x84) << ((u & 0x70) >> 4);
	return (int16_t)((u & 0x80) ? 0x84 - t : t - 0x84);
}

static const int ima_index[16] = { -1, -1, -1, -1, 2, 4, 6, 8, -1, -1, -1, -1, 2, 4, 6, 8 };
static const int ima_step[89] = {
	7, 8, 9, 10, 11, 12, 13, 14, 16, 17, 19, 21, 23, 25, 28, 31, 34, 37, 41, 45,
	50, 55, 60, 66, 73, 80, 88, 97, 107, 118, 130, 143, 157, 173, 190, 209, 230, 253, 279, 307,
	337, 371, 408, 449, 494, 544, 598, 658, 724, 796, 876, 963, 1060, 1166, 1282, 1411, 1552, 1707, 1878, 2066,
	2272, 2499, 2749, 3024, 3327, 3660, 4026, 4428, 4871, 5358, 5894, 6484, 7132, 7845, 8630, 9493, 10442, 11487, 12635, 13899,
	15289, 16818, 18500, 20350, 22385, 24623, 27086, 29794, 32767 };

/* One IMA ADPCM block: per channel a 4-byte header (first sample, step index), then groups of
   4 bytes per channel, 8 samples each, low nibble first. */
static void ima_block(const uint8_t *block, unsigned size, unsigned channels, int16_t *out)
{
	unsigned c, i, samples = (size / channels - 4) * 2 + 1;
	for (c = 0; c < channels; c++) {
		int sample = (int16_t)(block[4 * c] | block[4 * c + 1] << 8), index = block[4 * c + 2];
		const uint8_t *data = block + 4 * channels + 4 * c;
		out[c] = (int16_t)sample;
		for (i = 1; i < samples; i++) {
			unsigned k = i - 1, byte = data[(k / 8) * 4 * channels + (k % 8) / 2];
			int nibble = (k % 2) ? byte >> 4 : byte & 0x0F, step = ima_step[index > 88 ? 88 : index], diff = step >> 3;
			if (nibble & 4) diff += step;
			if (nibble & 2) diff += step >> 1;
			if (nibble & 1) diff += step >> 2;
			sample += (nibble & 8) ? -diff : diff;
			sample = sample > 32767 ? 32767 : sample < -32768 ? -32768 : sample;
			index += ima_index[nibble];
			index = index < 0 ? 0 : index > 88 ? 88 : index;
			out[i * channels + c] = (int16_t)sample;
		}
	}
}

/* Decodes the source bytes to 16-bit frames; returns the frames and sets the bytes used. */
static uint64_t decode(STREAM *s, const uint8_t *src, uint32_t length, int16_t *out, uint64_t room, uint32_t *used)
{
	uint64_t frames = 0, i;
	unsigned ch = s->src.nChannels, align = s->src.nBlockAlign;
	size_t done;
	*used = 0;
	switch (s->src.wFormatTag) {
	case PCM:
		frames = length / align;
		for (i = 0; i < frames * ch; i++)
			out[i] = s->src.wBitsPerSample == 8 ? (int16_t)((src[i] - 128) << 8) : (int16_t)(src[2 * i] | src[2 * i + 1] << 8);
		*used = (uint32_t)(frames * align);
		break;
	case ALAW:
	case MULAW:
		frames = length / align;
		for (i = 0; i < frames * ch; i++)
			out[i] = s->src.wFormatTag == ALAW ? alaw_linear(src[i]) : mulaw_linear(src[i]);
		*used = (uint32_t)(frames * align);
		break;
	case IMA_ADPCM:
		for (; *used + align <= length; *used += align, frames += (align / ch - 4) * 2 + 1)
			ima_block(src + *used, align, ch, out + frames * ch);
		break;
	case GSM610:
		for (; *used + 65 <= length; *used += 65, frames += 320) {
			gsm_decode(s->gsm, (gsm_byte *)src + *used, out + frames);
			gsm_decode(s->gsm, (gsm_byte *)src + *used + 33, out + frames + 160);
		}
		break;
	case MPEGLAYER3:
		mpg123_feed(s->mpg, src, length);
		*used = length;
		for (;;) {
			int result = mpg123_read(s->mpg, (unsigned char *)(out + frames * ch), (room - frames) * ch * 2, &done);
			frames += done / (2 * ch);
			if (result != MPG123_OK && result != MPG123_NEW_FORMAT)
				break;
			if (frames >= room)
				break;
		}
		break;
	}
	return frames;
}

int acmStreamConvert(STREAM *s, ACMSTREAMHEADER *header, uint32_t flags)
{
	uint64_t room, frames, from, to, end, j;
	unsigned c, inCh, outCh, bits;
	uint8_t *dst = header->pbDst;
	int16_t *pcm;
	if (!s)
		return MMSYSERR_INVALHANDLE;
	room = decoded_frames(s, header->cbSrcLength);
	pcm = malloc((room + 1) * s->src.nChannels * sizeof *pcm);
	frames = decode(s, header->pbSrc, header->cbSrcLength, pcm, room, &header->cbSrcLengthUsed);

	/* Each destination frame j takes the decoded frame at j * source rate / destination rate. */
	inCh = s->src.nChannels;
	outCh = s->dst.nChannels;
	bits = s->dst.wBitsPerSample;
	from = s->framesOut;
	to = end = output_frames(s, s->framesIn + frames);
	if ((to - from) * s->dst.nBlockAlign > header->cbDstLength) /* what does not fit is dropped */
		to = from + header->cbDstLength / s->dst.nBlockAlign;
	for (j = from; j < to; j++) {
		const int16_t *in = pcm + (j * s->src.nSamplesPerSec / s->dst.nSamplesPerSec - s->framesIn) * inCh;
		for (c = 0; c < outCh; c++) {
			int v = inCh == outCh ? in[c] : outCh == 1 ? (in[0] + in[1]) / 2 : in[0];
			if (bits == 8)
				*dst++ = (uint8_t)((v >> 8) + 128);
			else {
				*dst++ = (uint8_t)v;
				*dst++ = (uint8_t)(v >> 8);
			}
		}
	}
	s->framesIn += frames;
	s->framesOut = end;
	header->cbDstLengthUsed = (uint32_t)(dst - header->pbDst);
	header->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
	free(pcm);
	return 0;
}
