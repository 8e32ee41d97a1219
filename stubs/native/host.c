/*
 * Stand-in for the Windows display host, shared part: a small INI reader/writer over the file
 * named by MIVOTEC_DISPLAYS (read with getenv on every call, so the path must be in the
 * environment when the process starts) and the display table built from it. The file is locked
 * (flock) while a call reads or changes it, so several processes can share it.
 */
#include <ctype.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <unistd.h>
#include "host.h"

Disp D[MAXD];
int nD;
const int STEPS[12] = { 100, 125, 150, 175, 200, 225, 250, 300, 350, 400, 450, 500 };

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int fd = -1;
static char **L;                  /* the file's lines, without line ends */
static int nL, capL;
static char vals[8][512];         /* ini_get results, valid until the 8th next call */
static int nextVal;

static void insert_line(int at, const char *s)
{
    if (nL == capL) {
        capL = capL ? capL * 2 : 64;
        L = realloc(L, capL * sizeof *L);
    }
    memmove(L + at + 1, L + at, (nL - at) * sizeof *L);
    L[at] = strdup(s);
    nL++;
}

static void delete_line(int at)
{
    free(L[at]);
    memmove(L + at, L + at + 1, (nL - at - 1) * sizeof *L);
    nL--;
}

/* 1 when line i opens section sec (sec NULL: any section). */
static int is_section(int i, const char *sec)
{
    const char *s = L[i];
    while (isspace((unsigned char)*s)) s++;
    if (*s != '[') return 0;
    if (!sec) return 1;
    size_t n = strlen(sec);
    return strncasecmp(s + 1, sec, n) == 0 && s[1 + n] == ']';
}

/* For a key line in the section starting at line i: copies the trimmed key, returns the value. */
static const char *split_key(int i, char *key, size_t cap)
{
    const char *s = L[i], *eq = strchr(s, '=');
    while (isspace((unsigned char)*s)) s++;
    if (!eq || *s == ';' || *s == '#') return NULL;
    size_t n = eq - s;
    while (n && isspace((unsigned char)s[n - 1])) n--;
    if (n >= cap) n = cap - 1;
    memcpy(key, s, n);
    key[n] = 0;
    return eq + 1;
}

/* Index of the line holding sec's key, or -1; *end gets the line after the section's last entry. */
static int find_key(const char *sec, const char *key, int *end)
{
    int i = 0, found = -1;
    while (i < nL && !is_section(i, sec)) i++;
    if (end) *end = -1;
    if (i == nL) return -1;
    int last = i;
    for (i++; i < nL && !is_section(i, NULL); i++) {
        char k[64];
        if (L[i][strspn(L[i], " \t")] != 0) last = i;
        if (found < 0 && split_key(i, k, sizeof k) && strcasecmp(k, key) == 0) found = i;
    }
    if (end) *end = last + 1;
    return found;
}

const char *ini_get(const char *sec, const char *key)
{
    int i = find_key(sec, key, NULL);
    if (i < 0) return NULL;
    char k[64], *v = vals[nextVal++ % 8];
    const char *s = split_key(i, k, sizeof k);
    while (isspace((unsigned char)*s)) s++;
    snprintf(v, sizeof vals[0], "%s", s);
    for (size_t n = strlen(v); n && isspace((unsigned char)v[n - 1]); n--) v[n - 1] = 0;
    return v;
}

void ini_set(const char *sec, const char *key, const char *val)
{
    char line[600];
    int end, i = find_key(sec, key, &end);
    if (val) snprintf(line, sizeof line, "%s=%s", key, val);
    if (i >= 0) {
        delete_line(i);
        if (val) insert_line(i, line);
    } else if (val) {
        if (end < 0) {
            snprintf(line, sizeof line, "[%s]", sec);
            insert_line(nL, line);
            end = nL;
            snprintf(line, sizeof line, "%s=%s", key, val);
        }
        insert_line(end, line);
    }
}

void ini_setf(const char *sec, const char *key, const char *fmt, ...)
{
    char v[512];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(v, sizeof v, fmt, ap);
    va_end(ap);
    ini_set(sec, key, v);
}

static int get_int(const char *sec, const char *key, int dflt)
{
    const char *v = ini_get(sec, key);
    return v && *v ? (int)strtol(v, NULL, 0) : dflt;
}

static void get_str(char *dst, size_t cap, const char *sec, const char *key, const char *dflt)
{
    const char *v = ini_get(sec, key);
    snprintf(dst, cap, "%s", v ? v : dflt);
}

static uint32_t parse_tech(const char *v)
{
    static const struct { const char *name; uint32_t value; } T[] = {
        { "Hd15", 0 }, { "Dvi", 4 }, { "Hdmi", 5 }, { "Lvds", 6 }, { "DisplayPortExternal", 10 },
        { "DisplayPortEmbedded", 11 }, { "UdiEmbedded", 13 }, { "Miracast", 15 }, { "IndirectWired", 16 },
        { "IndirectVirtual", 17 }, { "DisplayPortUsbTunnel", 18 }, { "Internal", 0x80000000u } };
    for (size_t i = 0; v && i < sizeof T / sizeof T[0]; i++)
        if (strcasecmp(v, T[i].name) == 0) return T[i].value;
    return v ? (uint32_t)strtoul(v, NULL, 0) : 0;
}

static void build_table(void)
{
    char clone[MAXD][64];
    nD = 0;
    for (int i = 0; i < nL && nD < MAXD; i++) {
        if (!is_section(i, NULL)) continue;
        Disp *d = &D[nD];
        memset(d, 0, sizeof *d);
        const char *s = strchr(L[i], '[') + 1;
        snprintf(d->sec, sizeof d->sec, "%.*s", (int)strcspn(s, "]"), s);
        if (!ini_get(d->sec, "Gdi")) continue;          /* e.g. [Machine] */
        get_str(d->gdi, sizeof d->gdi, d->sec, "Gdi", "");
        get_str(d->name, sizeof d->name, d->sec, "Name", "");
        get_str(d->path, sizeof d->path, d->sec, "DevicePath", "");
        get_str(d->desc, sizeof d->desc, d->sec, "Description", "Generic PnP Monitor");
        get_str(clone[nD], sizeof clone[0], d->sec, "CloneOf", "");
        d->adapter = (uint32_t)get_int(d->sec, "Adapter", 0);
        d->source = (uint32_t)get_int(d->sec, "SourceId", nD);
        d->target = (uint32_t)get_int(d->sec, "TargetId", 0x100 + nD);
        d->tech = parse_tech(ini_get(d->sec, "Connector"));
        const char *v = ini_get(d->sec, "Position");
        if (v) sscanf(v, "%d,%d", &d->x, &d->y);
        if ((v = ini_get(d->sec, "Mode"))) sscanf(v, "%dx%d@%d", &d->w, &d->h, &d->hz);
        d->bpp = get_int(d->sec, "Bpp", 32);
        d->orient = get_int(d->sec, "Orientation", 0) & 3;
        char list[512], *save = NULL;
        get_str(list, sizeof list, d->sec, "Modes", "");
        for (char *t = strtok_r(list, " ,", &save); t && d->nmodes < MAXMODES; t = strtok_r(NULL, " ,", &save)) {
            int w, h, hz;
            if (sscanf(t, "%dx%d@%d", &w, &h, &hz) != 3) continue;
            int *m = d->modes[d->nmodes++];
            m[0] = w > h ? w : h, m[1] = w > h ? h : w, m[2] = hz;
        }
        if (d->nmodes == 0 && d->w > 0) {
            int *m = d->modes[d->nmodes++];
            m[0] = d->w > d->h ? d->w : d->h, m[1] = d->w > d->h ? d->h : d->w, m[2] = d->hz;
        }
        d->scale = get_int(d->sec, "Scale", 100);
        d->scale_rec = get_int(d->sec, "ScaleRecommended", d->scale);
        d->scale_max = get_int(d->sec, "ScaleMax", 250);
        d->ddc = get_int(d->sec, "Ddc", 0);
        nD++;
    }
    /* A clone shows its source: it takes over the source's position and mode. */
    for (int i = 0; i < nD; i++) {
        D[i].clone = -1;
        for (int j = 0; clone[i][0] && j < nD; j++)
            if (j != i && strcasecmp(D[j].sec, clone[i]) == 0) D[i].clone = j;
    }
    for (int i = 0; i < nD; i++) {
        Disp *d = &D[i];
        if (d->clone < 0) continue;
        while (D[d->clone].clone >= 0) d->clone = D[d->clone].clone;
        const Disp *s = &D[d->clone];
        d->x = s->x, d->y = s->y, d->w = s->w, d->h = s->h, d->hz = s->hz, d->bpp = s->bpp, d->orient = s->orient;
    }
}

int host_open(int write)
{
    pthread_mutex_lock(&mu);
    const char *path = getenv("MIVOTEC_DISPLAYS");
    fd = path ? open(path, write ? O_RDWR : O_RDONLY) : -1;
    if (fd < 0) {
        pthread_mutex_unlock(&mu);
        return 0;
    }
    flock(fd, write ? LOCK_EX : LOCK_SH);
    char *buf = NULL;
    size_t len = 0;
    for (;;) {
        buf = realloc(buf, len + 4097);
        ssize_t n = read(fd, buf + len, 4096);
        if (n <= 0) break;
        len += n;
    }
    buf[len] = 0;
    nL = 0;
    for (char *s = buf; *s;) {
        size_t n = strcspn(s, "\n");
        char c = s[n];
        s[n] = 0;
        if (n && s[n - 1] == '\r') s[n - 1] = 0;
        insert_line(nL, s);
        s += n + (c != 0);
    }
    free(buf);
    build_table();
    return 1;
}

void host_close(int save)
{
    if (save) {
        FILE *f = fdopen(dup(fd), "w");
        if (lseek(fd, 0, SEEK_SET) == 0 && ftruncate(fd, 0) == 0 && f) {
            for (int i = 0; i < nL; i++) fprintf(f, "%s\n", L[i]);
        }
        if (f) fclose(f);
    }
    while (nL) delete_line(nL - 1);
    flock(fd, LOCK_UN);
    close(fd);
    fd = -1;
    pthread_mutex_unlock(&mu);
}

int find_source(const char *gdi)
{
    for (int i = 0; gdi && i < nD; i++)
        if (D[i].clone < 0 && strcasecmp(D[i].gdi, gdi) == 0) return i;
    return -1;
}

int step_index(int percent)
{
    for (int i = 0; i < 12; i++)
        if (STEPS[i] == percent) return i;
    return -1;
}

int mode_supported(const Disp *d, int w, int h, int hz)
{
    int lw = w > h ? w : h, sh = w > h ? h : w;
    for (int i = 0; i < d->nmodes; i++)
        if (d->modes[i][0] == lw && d->modes[i][1] == sh && d->modes[i][2] == hz) return 1;
    return 0;
}

/* UTF-8 to UTF-16 (BMP only), n code units including the terminating zero. */
void put_w(WCHAR *dst, const char *src, int n)
{
    const unsigned char *s = (const unsigned char *)src;
    int i = 0;
    while (*s && i < n - 1) {
        unsigned c = *s++;
        if (c >= 0xE0 && s[0] && s[1]) c = (c & 0x0F) << 12 | (s[0] & 0x3F) << 6 | (s[1] & 0x3F), s += 2;
        else if (c >= 0xC0 && s[0]) c = (c & 0x1F) << 6 | (s[0] & 0x3F), s += 1;
        dst[i++] = (WCHAR)c;
    }
    while (i < n) dst[i++] = 0;
}

/* UTF-16 (BMP) to UTF-8, at most n code units read. */
void get_w(char *dst, const WCHAR *src, int n)
{
    char *o = dst;
    for (int i = 0; i < n && src[i]; i++) {
        unsigned c = src[i];
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) *o++ = (char)(0xC0 | c >> 6), *o++ = (char)(0x80 | (c & 0x3F));
        else *o++ = (char)(0xE0 | c >> 12), *o++ = (char)(0x80 | (c >> 6 & 0x3F)), *o++ = (char)(0x80 | (c & 0x3F));
    }
    *o = 0;
}
