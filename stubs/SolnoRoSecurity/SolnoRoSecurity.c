/*
 * SolnoRoSecurity.c -- a stand-in for the native library SolnoRoSecurity.dll,
 * written from its callers (QuaroDor.Common in QuaroDor/QuaroDor.cs).
 * It is not the original library and does not reproduce its algorithms: it gives
 * the program string and file encoding pairs in which each decode is the exact
 * inverse of its encode, and a real MD5 (RFC 1321).
 *
 * Built on Linux with `cc -shared -fPIC -O2 -o SolnoRoSecurity.dll SolnoRoSecurity.c`
 * (see stubs/native.targets); .NET loads that file name for
 * [DllImport("SolnoRoSecurity.dll")].
 *
 * Scheme (simple enough to re-implement on the stand-in server):
 *   Key stream: a 32-bit linear congruential generator.
 *       state(0) = seed
 *       for each byte i:  state = state * 1664525 + 1013904223   (mod 2^32)
 *                         k[i]  = (state >> 24) & 0xFF
 *   EncryptStr(type, text, isHex, out):
 *       seed = 0x5EC0DE00 ^ ((uint32)type * 0x9E3779B1)
 *       out  = hex(text[i] ^ k[i]) for every byte of text, two hex digits a byte,
 *              upper case when isHex is true, lower case when it is false.
 *   DecryptStr(type, text, isHex, out):
 *       reads the hex (either case) two digits at a time and XORs with the same
 *       key stream; stops at the first pair that is not two hex digits.
 *   AESEncryptStr / AESDecryptStr(key, iv, text, isHex, out):
 *       the same as above with
 *       seed = FNV-1a-32 over the bytes of key, then a 0x00 byte, then the bytes of iv
 *              (offset basis 0x811C9DC5, prime 0x01000193).
 *   EncryptLocalFile / DecryptLocalFile(inFile, outFile):
 *       every byte of the file XOR k[i] with seed 0xF11EC0DE (i counts from 0 at the
 *       start of the file); the result is written to outFile (via outFile + ".part",
 *       then renamed, so inFile may equal outFile). Length is preserved.
 *   MD5EncryptStr(text, out): MD5 of the bytes of text, 32 lower-case hex digits.
 *
 * Empty input gives empty output. Every entry point returns `out`.
 */

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdbool.h>

#if defined(_WIN32)
#define SR_EXPORT __declspec(dllexport)
#else
#define SR_EXPORT __attribute__((visibility("default")))
#endif

/* ------------------------------------------------------------------ key stream */

typedef struct { uint32_t state; } key_stream;

static uint8_t ks_next(key_stream *ks)
{
    ks->state = ks->state * 1664525u + 1013904223u;
    return (uint8_t)((ks->state >> 24) & 0xFFu);
}

static uint32_t seed_from_type(int type)
{
    return 0x5EC0DE00u ^ ((uint32_t)type * 0x9E3779B1u);
}

static uint32_t seed_from_key_iv(const char *key, const char *iv)
{
    uint32_t h = 0x811C9DC5u;
    const unsigned char *p;
    if (key)
        for (p = (const unsigned char *)key; *p; ++p) { h ^= *p; h *= 0x01000193u; }
    h ^= 0x00u; h *= 0x01000193u;
    if (iv)
        for (p = (const unsigned char *)iv; *p; ++p) { h ^= *p; h *= 0x01000193u; }
    return h;
}

static const char HEX_UPPER[] = "0123456789ABCDEF";
static const char HEX_LOWER[] = "0123456789abcdef";

static int hex_value(char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

static char *encode_with_seed(uint32_t seed, const char *text, bool isHex, char *out)
{
    key_stream ks = { seed };
    const char *digits = isHex ? HEX_UPPER : HEX_LOWER;
    const unsigned char *p;
    char *o = out;
    if (!out) return out;
    if (text)
        for (p = (const unsigned char *)text; *p; ++p) {
            uint8_t b = (uint8_t)(*p ^ ks_next(&ks));
            *o++ = digits[b >> 4];
            *o++ = digits[b & 0x0F];
        }
    *o = '\0';
    return out;
}

static char *decode_with_seed(uint32_t seed, const char *text, bool isHex, char *out)
{
    key_stream ks = { seed };
    const char *p = text;
    char *o = out;
    (void)isHex; /* either case is accepted */
    if (!out) return out;
    if (p)
        while (p[0] && p[1]) {
            int hi = hex_value(p[0]), lo = hex_value(p[1]);
            if (hi < 0 || lo < 0) break;
            *o++ = (char)(((hi << 4) | lo) ^ ks_next(&ks));
            p += 2;
        }
    *o = '\0';
    return out;
}

SR_EXPORT char *EncryptStr(int type, const char *text, bool isHex, char *out)
{
    return encode_with_seed(seed_from_type(type), text, isHex, out);
}

SR_EXPORT char *DecryptStr(int type, const char *text, bool isHex, char *out)
{
    return decode_with_seed(seed_from_type(type), text, isHex, out);
}

SR_EXPORT char *AESEncryptStr(const char *key, const char *iv, const char *text, bool isHex, char *out)
{
    return encode_with_seed(seed_from_key_iv(key, iv), text, isHex, out);
}

SR_EXPORT char *AESDecryptStr(const char *key, const char *iv, const char *text, bool isHex, char *out)
{
    return decode_with_seed(seed_from_key_iv(key, iv), text, isHex, out);
}

/* ------------------------------------------------------------------ MD5 (RFC 1321) */

typedef struct {
    uint32_t a, b, c, d;
    uint64_t length;       /* bytes processed */
    unsigned char buf[64];
    size_t used;
} md5_ctx;

static const uint32_t MD5_T[64] = {
    0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
    0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
    0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
    0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
    0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
    0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
    0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
    0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391
};

static const unsigned MD5_S[64] = {
    7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
    5,  9, 14, 20, 5,  9, 14, 20, 5,  9, 14, 20, 5,  9, 14, 20,
    4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
    6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
};

static uint32_t rotl32(uint32_t x, unsigned n) { return (x << n) | (x >> (32 - n)); }

static void md5_block(md5_ctx *ctx, const unsigned char block[64])
{
    uint32_t x[16];
    uint32_t a = ctx->a, b = ctx->b, c = ctx->c, d = ctx->d;
    int i;
    for (i = 0; i < 16; ++i)
        x[i] = (uint32_t)block[i * 4] | ((uint32_t)block[i * 4 + 1] << 8) |
               ((uint32_t)block[i * 4 + 2] << 16) | ((uint32_t)block[i * 4 + 3] << 24);
    for (i = 0; i < 64; ++i) {
        uint32_t f;
        int g;
        if (i < 16)      { f = (b & c) | (~b & d); g = i; }
        else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) & 15; }
        else if (i < 48) { f = b ^ c ^ d;          g = (3 * i + 5) & 15; }
        else             { f = c ^ (b | ~d);       g = (7 * i) & 15; }
        f = f + a + MD5_T[i] + x[g];
        a = d; d = c; c = b;
        b = b + rotl32(f, MD5_S[i]);
    }
    ctx->a += a; ctx->b += b; ctx->c += c; ctx->d += d;
}

static void md5_init(md5_ctx *ctx)
{
    ctx->a = 0x67452301u; ctx->b = 0xefcdab89u; ctx->c = 0x98badcfeu; ctx->d = 0x10325476u;
    ctx->length = 0; ctx->used = 0;
}

static void md5_update(md5_ctx *ctx, const unsigned char *data, size_t len)
{
    ctx->length += len;
    while (len > 0) {
        size_t n = 64 - ctx->used;
        if (n > len) n = len;
        memcpy(ctx->buf + ctx->used, data, n);
        ctx->used += n; data += n; len -= n;
        if (ctx->used == 64) { md5_block(ctx, ctx->buf); ctx->used = 0; }
    }
}

static void md5_final(md5_ctx *ctx, unsigned char digest[16])
{
    uint64_t bits = ctx->length * 8u;
    unsigned char pad = 0x80, zero = 0, lenbytes[8];
    int i;
    md5_update(ctx, &pad, 1);
    while (ctx->used != 56) md5_update(ctx, &zero, 1);
    for (i = 0; i < 8; ++i) lenbytes[i] = (unsigned char)(bits >> (8 * i));
    md5_update(ctx, lenbytes, 8);
    for (i = 0; i < 4; ++i) {
        digest[i]      = (unsigned char)(ctx->a >> (8 * i));
        digest[4 + i]  = (unsigned char)(ctx->b >> (8 * i));
        digest[8 + i]  = (unsigned char)(ctx->c >> (8 * i));
        digest[12 + i] = (unsigned char)(ctx->d >> (8 * i));
    }
}

SR_EXPORT char *MD5EncryptStr(const char *text, char *out)
{
    md5_ctx ctx;
    unsigned char digest[16];
    int i;
    if (!out) return out;
    md5_init(&ctx);
    if (text) md5_update(&ctx, (const unsigned char *)text, strlen(text));
    md5_final(&ctx, digest);
    for (i = 0; i < 16; ++i) {
        out[i * 2]     = HEX_LOWER[digest[i] >> 4];
        out[i * 2 + 1] = HEX_LOWER[digest[i] & 0x0F];
    }
    out[32] = '\0';
    return out;
}

/* ------------------------------------------------------------------ files */

#define FILE_SEED 0xF11EC0DEu

static int transform_file(const char *inName, const char *outName)
{
    FILE *in = NULL, *out = NULL;
    char *tmpName = NULL;
    unsigned char buf[65536];
    size_t n, i;
    key_stream ks = { FILE_SEED };
    int ok = 0;

    if (!inName || !outName || !*inName || !*outName) return 0;
    tmpName = (char *)malloc(strlen(outName) + 6);
    if (!tmpName) return 0;
    strcpy(tmpName, outName);
    strcat(tmpName, ".part");

    in = fopen(inName, "rb");
    if (!in) goto done;
    out = fopen(tmpName, "wb");
    if (!out) goto done;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) {
        for (i = 0; i < n; ++i) buf[i] ^= ks_next(&ks);
        if (fwrite(buf, 1, n, out) != n) goto done;
    }
    if (ferror(in)) goto done;
    ok = 1;

done:
    if (in) fclose(in);
    if (out && fclose(out) != 0) ok = 0;
    if (out) {
        if (ok) {
            remove(outName);
            ok = rename(tmpName, outName) == 0;
        }
        if (!ok) remove(tmpName);
    }
    free(tmpName);
    return ok;
}

SR_EXPORT char *EncryptLocalFile(const char *fileName, char *outFileName)
{
    transform_file(fileName, outFileName);
    return outFileName;
}

SR_EXPORT char *DecryptLocalFile(const char *fileName, char *outFileName)
{
    transform_file(fileName, outFileName);
    return outFileName;
}
