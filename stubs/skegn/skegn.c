/*
 * skegn.c -- a stand-in for the native speech-evaluation engine skegn.dll,
 * written from its callers (QuaroDor.Common.CreateSkegn/StartSkegn/FeedSkegn/StopSkegn
 * and StartReview in 001_ReviewInfo/src/QuaroDor/QuaroDor.cs).
 * It does no speech evaluation: it counts the audio bytes fed between
 * skegn_start and skegn_stop and, on stop, calls the callback once with
 * type 1 and a small UTF-8 JSON result computed from that count and the
 * "refText" of the start param (ReviewInfo.ReviewParameter: request.refText):
 *
 *   {"eof":1,"recordId":"<id>","refText":"<ref>","result":{"overall":N,"pronunciation":N,
 *    "fluency":N,"integrity":N,"duration":D,"words":[{"word":"<w>","scores":{"overall":N,
 *    "pronunciation":N},"phonics":[{"spell":"<c>","phoneme":["<c>"],"overall":N},...]},...]}}
 *
 *   N = 0 when nothing was fed, else 50 + (bytes / 3200) % 51   (50..100)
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
    e->fed = 0;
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
    return 0;
}

SK_EXPORT int skegn_stop(void *engine)
{
    skegn *e = (skegn *)engine;
    char msg[32768]; /* enough for the words of a 255-byte refText */
    const char *w;
    int n, overall;
    long long duration;
    if (!e || !e->started) return -1;
    e->started = 0;
    overall = e->fed > 0 ? 50 + (int)((e->fed / 3200) % 51) : 0;
    duration = e->fed * 1000 / 32000;
    n = snprintf(msg, sizeof msg,
                 "{\"eof\":1,\"recordId\":\"%s\",\"refText\":\"%s\",\"result\":{\"overall\":%d,"
                 "\"pronunciation\":%d,\"fluency\":%d,\"integrity\":%d,\"duration\":%lld,\"words\":[",
                 e->id, e->ref, overall, overall, overall, overall, duration);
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
