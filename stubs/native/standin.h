/* Helpers shared by the native stand-ins: the folder that holds a simulated device's files, and
 * UTF-16 (the 2-byte wchar of CharSet.Unicode) <-> UTF-8 conversion. */
#ifndef STANDIN_H
#define STANDIN_H
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The folder named by the environment variable env, else "Data" beside this library. */
static void standin_dir(const char *env, char *out, size_t n)
{
    const char *v = getenv(env);
    Dl_info info;
    if (v && *v)
    {
        snprintf(out, n, "%s", v);
        return;
    }
    if (dladdr((void *)standin_dir, &info) && info.dli_fname)
    {
        const char *slash = strrchr(info.dli_fname, '/');
        int len = slash ? (int)(slash - info.dli_fname) : 1;
        snprintf(out, n, "%.*s/Data", len, slash ? info.dli_fname : ".");
        return;
    }
    snprintf(out, n, "Data");
}

/* NUL-terminated UTF-16 to UTF-8, cut to fit n bytes; returns out. */
static char *u16_to_utf8(const uint16_t *in, char *out, size_t n)
{
    size_t o = 0;
    while (in && *in)
    {
        uint32_t c = *in++;
        char b[4];
        int k;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) { b[0] = (char)c; k = 1; }
        else if (c < 0x800) { b[0] = (char)(0xC0 | c >> 6); b[1] = (char)(0x80 | (c & 0x3F)); k = 2; }
        else if (c < 0x10000) { b[0] = (char)(0xE0 | c >> 12); b[1] = (char)(0x80 | ((c >> 6) & 0x3F)); b[2] = (char)(0x80 | (c & 0x3F)); k = 3; }
        else { b[0] = (char)(0xF0 | c >> 18); b[1] = (char)(0x80 | ((c >> 12) & 0x3F)); b[2] = (char)(0x80 | ((c >> 6) & 0x3F)); b[3] = (char)(0x80 | (c & 0x3F)); k = 4; }
        if (o + k >= n)
            break;
        memcpy(out + o, b, k);
        o += k;
    }
    if (n)
        out[o] = 0;
    return out;
}

/* NUL-terminated UTF-8 to UTF-16, at most n units with the NUL; returns the units written. */
static size_t utf8_to_u16(const char *in, uint16_t *out, size_t n)
{
    const unsigned char *s = (const unsigned char *)in;
    size_t o = 0;
    while (s && *s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && (*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            if (o + 2 >= n)
                break;
            out[o++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            out[o++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
            continue;
        }
        if (o + 1 >= n)
            break;
        out[o++] = (uint16_t)c;
    }
    if (n)
        out[o] = 0;
    return o;
}

/* The whole of a file as a NUL-terminated string (free it), or NULL. */
static char *read_all(const char *path)
{
    FILE *f = fopen(path, "rb");
    char *buf = NULL;
    long len;
    if (!f)
        return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (len = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0
        && (buf = malloc(len + 1)) != NULL)
    {
        len = (long)fread(buf, 1, len, f);
        buf[len] = 0;
    }
    fclose(f);
    return buf;
}

#endif
