/*
 * Stand-in for the Windows display host (user32 + dxva2), shared part: the displays file named by
 * MIVOTEC_DISPLAYS, read on every call and written back on every change, and the display table
 * built from it. user32.c and dxva2.c hold the exported Win32 functions.
 */
#ifndef HOST_H
#define HOST_H
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))
typedef int BOOL;
typedef uint16_t WCHAR;

#define MAXD 16
#define MAXMODES 32

/* One simulated display target (one physical monitor), from one [section] of the file. */
typedef struct {
    char sec[64];                 /* section name */
    char gdi[32];                 /* Gdi: \\.\DISPLAYn of its own source */
    char name[64];                /* Name: EDID friendly name */
    char path[128];               /* DevicePath: \\?\DISPLAY#...#{guid} */
    char desc[128];               /* Description: physical monitor / monitor device string */
    uint32_t adapter, source, target, tech;
    int clone;                    /* index of the display whose source this one shows, or -1 */
    int x, y, w, h, hz, bpp, orient;      /* of its source; w,h as the desktop sees them */
    int modes[MAXMODES][3], nmodes;       /* supported modes, landscape w,h and hz */
    int scale, scale_rec, scale_max;      /* percent */
    int ddc;
} Disp;

extern Disp D[MAXD];
extern int nD;
extern const int STEPS[12];      /* Windows' scaling steps in percent */

int host_open(int write);         /* lock and load the file; 0 when it cannot be read */
void host_close(int save);        /* write back (if save) and unlock */
const char *ini_get(const char *sec, const char *key);
void ini_set(const char *sec, const char *key, const char *val);   /* NULL deletes the key */
void ini_setf(const char *sec, const char *key, const char *fmt, ...);
int find_source(const char *gdi);  /* index of the active source with this GDI name, or -1 */
int step_index(int percent);
int mode_supported(const Disp *d, int w, int h, int hz);
void put_w(WCHAR *dst, const char *src, int n);
void get_w(char *dst, const WCHAR *src, int n);
#endif
