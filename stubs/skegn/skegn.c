/*
 * skegn.c -- a stand-in for the native speech-evaluation engine skegn.dll,
 * written from its callers (QuaroDor.Common.CreateSkegn/StartSkegn/FeedSkegn/StopSkegn
 * and StartReview in QuaroDor/QuaroDor.cs).
 * It does no speech recognition: it measures the 16 kHz 16-bit mono PCM fed
 * between skegn_start and skegn_stop in 20 ms frames and, on stop, calls the
 * callback once with type 1 and a small UTF-8 JSON result computed from those
 * frames and the "refText" of the start param (ReviewInfo.ReviewParameter:
 * request.refText), by the rules of the stand-in server's speech scoring
 * (stubs/server/Handlers.Speaking.cs):
 *
 *   {"eof":1,"recordId":"<id>","refText":"<ref>","result":{"overall":N,"pronunciation":N,
 *    "fluency":N,"integrity":N,"duration":D,"words":[{"word":"<w>","scores":{"overall":N,
 *    "pronunciation":N},"phonics":[{"spell":"<c>","phoneme":["<c>"],"overall":N},...]},...]}}
 *
 *   a frame is voiced when its RMS is above 0.02 of full scale; expected time 0.4 s a word
 *   integrity     = min(1, voiced time / expected time)
 *   fluency       = (voiced frames / frames from the first to the last voiced one) * min(1, expected / voiced time)
 *   pronunciation = min(1, RMS of the voiced frames / 0.1)
 *   N (overall, and each word's) = 100 * (0.4 pronunciation + 0.3 fluency + 0.3 integrity), rounded;
 *   each of the three above is its value * 100, rounded; all 0 when no frame is voiced
 *   D = bytes * 1000 / 32000  (milliseconds of 16 kHz 16-bit mono PCM)
 *   <id> = "skegn-<handle serial>-<start count>"
 *   <w> = each space-separated word of <ref>; <c> = each ASCII letter of <w>
 *
 * Built on Linux with `cc -shared -fPIC -O2 -o skegn.dll skegn.c` (see stubs/native.targets).
 */

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#if defined(_WIN32)
#define SK_EXPORT __declspec(dllexport)
#else
#define SK_EXPORT __attribute__((visibility("default")))
#endif

typedef int (*skegn_callback)(void *usrdata, const char *id, int type,
                              const unsigned char *message, int size);

typedef struct skegn {
    char *cfg;
    unsigned serial;
    unsigned starts;
    int started;
    long long fed;
    long long frames, voiced, first, last; /* 20 ms frames: all, voiced, first and last voiced (-1: none) */
    double frame_sum, voiced_sum;          /* sum of squares of the frame so far; mean squares of the voiced frames */
    int frame_fill, odd, has_odd;          /* samples in the frame so far; a byte of a sample split between feeds */
    skegn_callback callback;
    void *usrdata;
    char id[64];
    char ref[256];
} skegn;

/* copies the string value of "refText" in the param JSON (escapes kept as written) */
static void read_ref(const char *param, char *ref, size_t size)
{
    const char *p = param ? strstr(param, "\"refText\"") : NULL;
    size_t n = 0;
    ref[0] = 0;
    if (!p) return;
    p = strchr(p + 9, ':');
    if (!p) return;
    while (*++p == ' ');
    if (*p != '"') return;
    for (p++; *p && *p != '"' && n + 2 < size; p++) {
        if (*p == '\\' && p[1]) ref[n++] = *p++;
        ref[n++] = *p;
    }
    ref[n] = 0;
}

/* square root by Newton's method, so the file needs no maths library */
static double root(double x)
{
    double r = x > 1 ? x : 1;
    int i;
    for (i = 0; i < 64; i++) r = (r + x / r) / 2;
    return r;
}

/* 100 * min(1, x), rounded */
static int percent(double x)
{
    return (int)(100 * (x < 1 ? x : 1) + 0.5);
}

static unsigned next_serial = 0;

SK_EXPORT void *skegn_new(const char *cfg)
{
    skegn *e = (skegn *)calloc(1, sizeof(skegn));
    if (!e) return NULL;
    if (cfg) {
        size_t n = strlen(cfg);
        e->cfg = (char *)malloc(n + 1);
        if (e->cfg) memcpy(e->cfg, cfg, n + 1);
    }
    e->serial = ++next_serial;
    return e;
}

SK_EXPORT int skegn_start(void *engine, const char *param, const unsigned char *id,
                          skegn_callback callback, void *usrdata)
{
    skegn *e = (skegn *)engine;
    (void)id; /* the caller's id buffer is left untouched: its size is not known here */
    if (!e || !callback) return -1;
    e->started = 1;
    e->fed = e->frames = e->voiced = e->frame_fill = e->has_odd = 0;
    e->first = e->last = -1;
    e->frame_sum = e->voiced_sum = 0;
    e->callback = callback;
    e->usrdata = usrdata;
    read_ref(param, e->ref, sizeof e->ref);
    e->starts++;
    snprintf(e->id, sizeof e->id, "skegn-%u-%u", e->serial, e->starts);
    return 0;
}

SK_EXPORT int skegn_feed(void *engine, const unsigned char *data, int size)
{
    skegn *e = (skegn *)engine;
    if (!e || !e->started || size < 0 || (size > 0 && !data)) return -1;
    e->fed += size;
    for (; size > 0; size--, data++) {
        double x, ms;
        if (!e->has_odd) { e->odd = *data; e->has_odd = 1; continue; }
        e->has_odd = 0;
        x = (short)(e->odd | (*data << 8)) / 32768.0;
        e->frame_sum += x * x;
        if (++e->frame_fill < 320) continue;
        ms = e->frame_sum / 320;
        if (ms > 0.02 * 0.02) {
            if (e->first < 0) e->first = e->frames;
            e->last = e->frames;
            e->voiced++;
            e->voiced_sum += ms;
        }
        e->frames++;
        e->frame_fill = 0;
        e->frame_sum = 0;
    }
    return 0;
}

SK_EXPORT int skegn_stop(void *engine)
{
    skegn *e = (skegn *)engine;
    char msg[32768]; /* enough for the words of a 255-byte refText */
    const char *w;
    int n, words = 0, overall, pronunciation = 0, fluency = 0, integrity = 0;
    double expected, voiced_time;
    long long duration;
    if (!e || !e->started) return -1;
    e->started = 0;
    for (w = e->ref; *w; w++)
        if (*w != ' ' && (w == e->ref || w[-1] == ' ')) words++;
    expected = 0.4 * (words > 0 ? words : 1);
    voiced_time = e->voiced * 0.02;
    if (e->voiced > 0) {
        integrity = percent(voiced_time / expected);
        fluency = percent((double)e->voiced / (e->last - e->first + 1) * (expected < voiced_time ? expected / voiced_time : 1));
        pronunciation = percent(root(e->voiced_sum / e->voiced) / 0.1);
    }
    overall = (int)(0.4 * pronunciation + 0.3 * fluency + 0.3 * integrity + 0.5);
    duration = e->fed * 1000 / 32000;
    n = snprintf(msg, sizeof msg,
                 "{\"eof\":1,\"recordId\":\"%s\",\"refText\":\"%s\",\"result\":{\"overall\":%d,"
                 "\"pronunciation\":%d,\"fluency\":%d,\"integrity\":%d,\"duration\":%lld,\"words\":[",
                 e->id, e->ref, overall, pronunciation, fluency, integrity, duration);
    for (w = e->ref; *w; ) {
        size_t len = strcspn(w, " ");
        size_t i;
        int letters = 0;
        if (len > 0) {
            n += snprintf(msg + n, sizeof msg - n, "%s{\"word\":\"%.*s\",\"scores\":{\"overall\":%d,\"pronunciation\":%d},\"phonics\":[",
                          msg[n - 1] == '[' ? "" : ",", (int)len, w, overall, overall);
            for (i = 0; i < len; i++)
                if ((w[i] >= 'a' && w[i] <= 'z') || (w[i] >= 'A' && w[i] <= 'Z'))
                    n += snprintf(msg + n, sizeof msg - n, "%s{\"spell\":\"%c\",\"phoneme\":[\"%c\"],\"overall\":%d}",
                                  letters++ ? "," : "", w[i], w[i], overall);
            n += snprintf(msg + n, sizeof msg - n, "]}");
        }
        w += len;
        while (*w == ' ') w++;
    }
    n += snprintf(msg + n, sizeof msg - n, "]}}");
    if (n < 0 || n >= (int)sizeof msg) return -1;
    e->callback(e->usrdata, e->id, 1, (const unsigned char *)msg, n);
    return 0;
}
