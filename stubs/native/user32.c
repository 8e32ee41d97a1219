/*
 * Stand-in for user32.dll on Linux: the GDI display calls (EnumDisplayMonitors, GetMonitorInfo,
 * EnumDisplayDevicesW, EnumDisplaySettingsW, ChangeDisplaySettingsExW) and the CCD calls
 * (GetDisplayConfigBufferSizes, QueryDisplayConfig, SetDisplayConfig, DisplayConfigGet/
 * SetDeviceInfo) with the Win32 structure layouts, answered from the displays file (host.c).
 * An HMONITOR is the index of its source display plus one.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "host.h"

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef BOOL (*MONITORENUMPROC)(intptr_t hmon, intptr_t hdc, RECT *rc, intptr_t data);
typedef struct { uint32_t cbSize; RECT rcMonitor, rcWork; uint32_t dwFlags; WCHAR szDevice[32]; } MONITORINFOEXW;
typedef struct { uint32_t cbSize; RECT rcMonitor, rcWork; uint32_t dwFlags; char szDevice[32]; } MONITORINFOEXA;
typedef struct {
    uint32_t cb;
    WCHAR DeviceName[32], DeviceString[128];
    uint32_t StateFlags;
    WCHAR DeviceID[128], DeviceKey[128];
} DISPLAY_DEVICEW;
typedef struct {
    WCHAR dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields;
    int32_t dmPositionX, dmPositionY;
    uint32_t dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    WCHAR dmFormName[32];
    uint16_t dmLogPixels;
    uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    uint32_t dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2;
    uint32_t dmPanningWidth, dmPanningHeight;
} DEVMODEW;

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { LUID adapterId; uint32_t id, modeInfoIdx, statusFlags; } PATH_SOURCE_INFO;
typedef struct {
    LUID adapterId;
    uint32_t id, modeInfoIdx, outputTechnology, rotation, scaling, refreshNum, refreshDen, scanLineOrdering;
    BOOL targetAvailable;
    uint32_t statusFlags;
} PATH_TARGET_INFO;
typedef struct { PATH_SOURCE_INFO sourceInfo; PATH_TARGET_INFO targetInfo; uint32_t flags; } PATH_INFO;
typedef struct { uint32_t width, height, pixelFormat; int32_t x, y; } SOURCE_MODE;
typedef struct {
    uint64_t pixelRate;
    uint32_t hSyncNum, hSyncDen, vSyncNum, vSyncDen, activeCx, activeCy, totalCx, totalCy;
    uint32_t videoStandard, scanLineOrdering;
} TARGET_MODE;
typedef struct { uint32_t infoType, id; LUID adapterId; union { TARGET_MODE target; SOURCE_MODE source; } u; } MODE_INFO;
typedef struct { int32_t type; uint32_t size; LUID adapterId; uint32_t id; } HEADER;
typedef struct { HEADER header; WCHAR viewGdiDeviceName[32]; } SOURCE_DEVICE_NAME;
typedef struct {
    HEADER header;
    uint32_t flags, outputTechnology;
    uint16_t edidManufactureId, edidProductCodeId;
    uint32_t connectorInstance;
    WCHAR monitorFriendlyDeviceName[64], monitorDevicePath[128];
} TARGET_DEVICE_NAME;
typedef struct { HEADER header; int32_t minScaleRel, curScaleRel, maxScaleRel; } DPI_SCALE_GET;
typedef struct { HEADER header; int32_t scaleRel; } DPI_SCALE_SET;

_Static_assert(sizeof(MONITORINFOEXW) == 104 && sizeof(DISPLAY_DEVICEW) == 840 && sizeof(DEVMODEW) == 220, "GDI");
_Static_assert(sizeof(PATH_INFO) == 72 && sizeof(MODE_INFO) == 64 && sizeof(TARGET_DEVICE_NAME) == 420, "CCD");

enum {
    DM_POSITION = 0x20, DM_DISPLAYORIENTATION = 0x80, DM_BITSPERPEL = 0x40000, DM_PELSWIDTH = 0x80000,
    DM_PELSHEIGHT = 0x100000, DM_DISPLAYFLAGS = 0x200000, DM_DISPLAYFREQUENCY = 0x400000,
    CDS_TEST = 0x2, CDS_NORESET = 0x10000000,
    DISP_CHANGE_FAILED = -1, DISP_CHANGE_BADMODE = -2, DISP_CHANGE_BADPARAM = -5,
    ERROR_GEN_FAILURE = 31, ERROR_NOT_SUPPORTED = 50, ERROR_INVALID_PARAMETER = 87, ERROR_INSUFFICIENT_BUFFER = 122,
    QDC_ALL_PATHS = 1, QDC_ONLY_ACTIVE_PATHS = 2, QDC_DATABASE_CURRENT = 4,
    SDC_TOPOLOGY_MASK = 0xF, SDC_TOPOLOGY_EXTEND = 0x4, SDC_USE_SUPPLIED_DISPLAY_CONFIG = 0x20,
    SDC_VALIDATE = 0x40, SDC_APPLY = 0x80,
};

static int is_primary(const Disp *d) { return d->x == 0 && d->y == 0; }

static int primary(void)
{
    for (int i = 0; i < nD; i++)
        if (D[i].clone < 0 && is_primary(&D[i])) return i;
    return -1;
}

static int source_named(const WCHAR *name)
{
    char gdi[100];
    if (!name) return primary();
    get_w(gdi, name, 32);
    return find_source(gdi);
}

/* ---- GDI ---- */

EXPORT BOOL EnumDisplayMonitors(intptr_t hdc, const RECT *clip, MONITORENUMPROC proc, intptr_t data)
{
    (void)clip;
    intptr_t handles[MAXD];
    RECT rects[MAXD];
    int n = 0;
    if (!proc || !host_open(0)) return 0;
    for (int i = 0; i < nD; i++) {
        if (D[i].clone >= 0) continue;
        handles[n] = i + 1;
        rects[n++] = (RECT){ D[i].x, D[i].y, D[i].x + D[i].w, D[i].y + D[i].h };
    }
    host_close(0);
    /* The file is released before the callbacks, which call back into this library. */
    for (int i = 0; i < n; i++)
        if (!proc(handles[i], hdc, &rects[i], data)) break;
    return 1;
}

/* MONITORINFO (40 bytes), MONITORINFOEXA (72, what CharSet.Auto gives off Windows) or MONITORINFOEXW (104). */
static BOOL monitor_info(intptr_t hmon, void *info)
{
    uint32_t cb = info ? *(uint32_t *)info : 0;
    if ((cb != 40 && cb != 72 && cb != 104) || !host_open(0)) return 0;
    int i = (int)hmon - 1;
    BOOL ok = i >= 0 && i < nD && D[i].clone < 0;
    if (ok) {
        MONITORINFOEXW *w = info;
        const Disp *d = &D[i];
        w->rcMonitor = w->rcWork = (RECT){ d->x, d->y, d->x + d->w, d->y + d->h };
        w->dwFlags = is_primary(d) ? 1 : 0;
        if (cb == 104) put_w(w->szDevice, d->gdi, 32);
        if (cb == 72) snprintf(((MONITORINFOEXA *)info)->szDevice, 32, "%s", d->gdi);
    }
    host_close(0);
    return ok;
}

EXPORT BOOL GetMonitorInfoW(intptr_t hmon, void *info) { return monitor_info(hmon, info); }
EXPORT BOOL GetMonitorInfoA(intptr_t hmon, void *info) { return monitor_info(hmon, info); }
EXPORT BOOL GetMonitorInfo(intptr_t hmon, void *info) { return monitor_info(hmon, info); }

EXPORT BOOL EnumDisplayDevicesW(const WCHAR *device, uint32_t index, DISPLAY_DEVICEW *dd, uint32_t flags)
{
    if (!dd || dd->cb < sizeof *dd || !host_open(0)) return 0;
    char s[300];
    int k = -1, found = -1, src = device ? source_named(device) : -1;
    for (int i = 0; i < nD && found < 0; i++) {
        if (device) {                     /* the monitors shown by this source */
            if (src >= 0 && (i == src || D[i].clone == src) && ++k == (int)index) found = i;
            continue;
        }
        int dup = 0;                      /* the adapter outputs: every GDI name once */
        for (int j = 0; j < i; j++) dup |= strcasecmp(D[j].gdi, D[i].gdi) == 0;
        if (!dup && ++k == (int)index) found = i;
    }
    if (found >= 0) {
        const Disp *d = &D[found];
        memset(dd->DeviceName, 0, sizeof *dd - sizeof dd->cb);
        if (device) {
            snprintf(s, sizeof s, "%s\\Monitor%d", D[src].gdi, k);
            put_w(dd->DeviceName, s, 32);
            put_w(dd->DeviceString, d->desc, 128);
            dd->StateFlags = 0x1 | 0x2;   /* DISPLAY_DEVICE_ACTIVE | DISPLAY_DEVICE_ATTACHED */
            const char *pnp = strchr(d->path, '#');
            pnp = pnp ? pnp + 1 : "";
            if (flags & 1)                /* EDD_GET_DEVICE_INTERFACE_NAME */
                snprintf(s, sizeof s, "%s", d->path);
            else
                snprintf(s, sizeof s, "MONITOR\\%.*s\\{4d36e96e-e325-11ce-bfc1-08002be10318}\\%04d",
                    (int)strcspn(pnp, "#"), pnp, found);
            put_w(dd->DeviceID, s, 128);
            snprintf(s, sizeof s, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Class\\"
                "{4d36e96e-e325-11ce-bfc1-08002be10318}\\%04d", found);
        } else {
            int active = find_source(d->gdi) >= 0;
            put_w(dd->DeviceName, d->gdi, 32);
            put_w(dd->DeviceString, "MivoTec Simulated Display Adapter", 128);
            /* DISPLAY_DEVICE_ATTACHED_TO_DESKTOP, DISPLAY_DEVICE_PRIMARY_DEVICE */
            dd->StateFlags = (active ? 0x1 : 0) | (active && is_primary(d) ? 0x4 : 0);
            put_w(dd->DeviceID, "PCI\\VEN_1414&DEV_008C", 128);
            snprintf(s, sizeof s, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Video\\"
                "{%08X-0000-0000-0000-000000000000}\\%04u", d->adapter, d->source);
        }
        put_w(dd->DeviceKey, s, 128);
    }
    host_close(0);
    return found >= 0;
}

/* v: x, y, width, height, refresh, orientation, bpp. */
static void current(const Disp *d, int *v)
{
    int c[7] = { d->x, d->y, d->w, d->h, d->hz, d->orient, d->bpp };
    memcpy(v, c, sizeof c);
}

static int parse_pending(const char *s, int *v)
{
    return s && sscanf(s, "%d,%d %dx%d@%d %d %d", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6]) == 7;
}

static void apply(const Disp *d, const int *v)
{
    ini_setf(d->sec, "Position", "%d,%d", v[0], v[1]);
    ini_setf(d->sec, "Mode", "%dx%d@%d", v[2], v[3], v[4]);
    ini_setf(d->sec, "Orientation", "%d", v[5]);
    if (v[6] != 32 || ini_get(d->sec, "Bpp")) ini_setf(d->sec, "Bpp", "%d", v[6]);
    ini_set(d->sec, "Pending", NULL);
}

/* ENUM_CURRENT_SETTINGS (-1), ENUM_REGISTRY_SETTINGS (-2, includes staged changes) or mode n. */
EXPORT BOOL EnumDisplaySettingsW(const WCHAR *name, int32_t mode, DEVMODEW *dm)
{
    if (!dm || !host_open(0)) return 0;
    int s = source_named(name), v[7];
    BOOL ok = s >= 0 && mode >= -2 && mode < (s >= 0 ? D[s].nmodes : 0);
    if (ok) {
        const Disp *d = &D[s];
        current(d, v);
        if (mode == -2) parse_pending(ini_get(d->sec, "Pending"), v);
        if (mode >= 0) {
            const int *m = d->modes[mode];
            v[2] = m[v[5] & 1], v[3] = m[!(v[5] & 1)], v[4] = m[2];
        }
        put_w(dm->dmDeviceName, "MivoTec Display Host", 32);
        dm->dmSpecVersion = 0x0401;
        dm->dmDriverExtra = 0;
        dm->dmFields = DM_POSITION | DM_DISPLAYORIENTATION | DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT
            | DM_DISPLAYFLAGS | DM_DISPLAYFREQUENCY;
        dm->dmPositionX = v[0], dm->dmPositionY = v[1];
        dm->dmPelsWidth = v[2], dm->dmPelsHeight = v[3], dm->dmDisplayFrequency = v[4];
        dm->dmDisplayOrientation = v[5], dm->dmBitsPerPel = v[6];
        dm->dmDisplayFixedOutput = dm->dmDisplayFlags = 0;
    }
    host_close(0);
    return ok;
}

/*
 * A device and DEVMODE: change the flagged fields, staged in the file's Pending key with
 * CDS_NORESET, else applied at once. No DEVMODE: apply everything staged.
 */
EXPORT int32_t ChangeDisplaySettingsExW(const WCHAR *name, const DEVMODEW *dm, intptr_t hwnd, uint32_t flags, void *lparam)
{
    (void)hwnd, (void)lparam;
    int v[7];
    if (!host_open(1)) return DISP_CHANGE_FAILED;
    if (!dm) {
        for (int i = 0; i < nD; i++)
            if (parse_pending(ini_get(D[i].sec, "Pending"), v)) apply(&D[i], v);
        host_close(1);
        return 0;
    }
    int s = source_named(name);
    if (s < 0) {
        host_close(0);
        return DISP_CHANGE_BADPARAM;
    }
    const Disp *d = &D[s];
    current(d, v);
    parse_pending(ini_get(d->sec, "Pending"), v);
    uint32_t f = dm->dmFields;
    if (f & DM_POSITION) v[0] = dm->dmPositionX, v[1] = dm->dmPositionY;
    if (f & DM_PELSWIDTH) v[2] = (int)dm->dmPelsWidth;
    if (f & DM_PELSHEIGHT) v[3] = (int)dm->dmPelsHeight;
    if (f & DM_DISPLAYFREQUENCY) v[4] = (int)dm->dmDisplayFrequency;
    if (f & DM_DISPLAYORIENTATION) v[5] = (int)dm->dmDisplayOrientation;
    if (f & DM_BITSPERPEL) v[6] = (int)dm->dmBitsPerPel;
    int rc = 0;
    if (v[5] < 0 || v[5] > 3) rc = DISP_CHANGE_BADPARAM;
    /* The size must be a supported mode, given in the axes of the orientation. */
    else if (!mode_supported(d, v[2], v[3], v[4]) || (v[2] != v[3] && (v[3] > v[2]) != (v[5] & 1)))
        rc = DISP_CHANGE_BADMODE;
    if (rc == 0 && !(flags & CDS_TEST)) {
        if (flags & CDS_NORESET)
            ini_setf(d->sec, "Pending", "%d,%d %dx%d@%d %d %d", v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
        else
            apply(d, v);
    }
    host_close(rc == 0);
    return rc;
}

/* ---- CCD ---- */

static int source_by_id(LUID a, uint32_t id)
{
    for (int i = 0; i < nD; i++)
        if (D[i].clone < 0 && D[i].adapter == a.LowPart && a.HighPart == 0 && D[i].source == id) return i;
    return -1;
}

static int target_by_id(LUID a, uint32_t id)
{
    for (int i = 0; i < nD; i++)
        if (D[i].adapter == a.LowPart && a.HighPart == 0 && D[i].target == id) return i;
    return -1;
}

static int count_sources(void)
{
    int n = 0;
    for (int i = 0; i < nD; i++) n += D[i].clone < 0;
    return n;
}

static int check_flags(uint32_t flags) { return flags & (QDC_ALL_PATHS | QDC_ONLY_ACTIVE_PATHS | QDC_DATABASE_CURRENT); }

EXPORT int32_t GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *numPaths, uint32_t *numModes)
{
    if (!numPaths || !numModes || !check_flags(flags)) return ERROR_INVALID_PARAMETER;
    if (!host_open(0)) return ERROR_GEN_FAILURE;
    *numPaths = nD;
    *numModes = nD + count_sources();
    host_close(0);
    return 0;
}

/* One path per display; a source mode per source (shared by its clones) and a target mode per display. */
EXPORT int32_t QueryDisplayConfig(uint32_t flags, uint32_t *numPaths, PATH_INFO *paths,
    uint32_t *numModes, MODE_INFO *modes, void *topologyId)
{
    if (!numPaths || !numModes || !paths || !modes || !check_flags(flags)
        || (topologyId != NULL) != ((flags & QDC_DATABASE_CURRENT) != 0))
        return ERROR_INVALID_PARAMETER;
    if (!host_open(0)) return ERROR_GEN_FAILURE;
    if (*numPaths < (uint32_t)nD || *numModes < (uint32_t)(nD + count_sources())) {
        host_close(0);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    int srcMode[MAXD], m = 0;
    for (int i = 0; i < nD; i++) srcMode[i] = -1;
    for (int i = 0; i < nD; i++) {
        const Disp *d = &D[i];
        int s = d->clone >= 0 ? d->clone : i;
        LUID a = { D[s].adapter, 0 };
        if (srcMode[s] < 0) {
            srcMode[s] = m;
            memset(&modes[m], 0, sizeof modes[m]);
            modes[m].infoType = 1;
            modes[m].id = D[s].source;
            modes[m].adapterId = a;
            modes[m++].u.source = (SOURCE_MODE){ D[s].w, D[s].h, 4 /* 32BPP */, D[s].x, D[s].y };
        }
        memset(&modes[m], 0, sizeof modes[m]);
        modes[m].infoType = 2;
        modes[m].id = d->target;
        modes[m].adapterId = (LUID){ d->adapter, 0 };
        int lw = d->w > d->h ? d->w : d->h, sh = d->w > d->h ? d->h : d->w;
        modes[m].u.target = (TARGET_MODE){ (uint64_t)lw * sh * d->hz, (uint32_t)(sh * d->hz), 1, d->hz, 1,
            lw, sh, lw, sh, 255, 1 };
        paths[i] = (PATH_INFO){
            { a, D[s].source, srcMode[s], 1 },
            { { d->adapter, 0 }, d->target, m++, d->tech, d->orient + 1, 1, d->hz, 1, 1, 1, 1 },
            1 /* DISPLAYCONFIG_PATH_ACTIVE */ };
    }
    *numPaths = nD;
    *numModes = m;
    host_close(0);
    return 0;
}

/*
 * SDC_TOPOLOGY_EXTEND without arrays: every clone gets its own source, placed right of the
 * desktop. SDC_USE_SUPPLIED_DISPLAY_CONFIG: the supplied source modes' positions are applied.
 */
EXPORT int32_t SetDisplayConfig(uint32_t numPaths, const PATH_INFO *paths, uint32_t numModes, const MODE_INFO *modes, uint32_t flags)
{
    uint32_t topology = flags & SDC_TOPOLOGY_MASK;
    int supplied = (flags & SDC_USE_SUPPLIED_DISPLAY_CONFIG) != 0;
    if (supplied ? (topology || !paths || !modes || !numPaths || !numModes)
                 : (paths || modes || numPaths || numModes || !topology))
        return ERROR_INVALID_PARAMETER;
    if (!supplied && topology != SDC_TOPOLOGY_EXTEND) return ERROR_NOT_SUPPORTED;
    if (!(flags & (SDC_APPLY | SDC_VALIDATE))) return ERROR_INVALID_PARAMETER;
    if (!host_open(1)) return ERROR_GEN_FAILURE;
    int rc = 0, x[MAXD], y[MAXD], origin = 0;
    if (supplied) {
        for (int i = 0; i < nD; i++) x[i] = D[i].x, y[i] = D[i].y;
        for (uint32_t k = 0; k < numModes && rc == 0; k++) {
            if (modes[k].infoType != 1) continue;
            int s = source_by_id(modes[k].adapterId, modes[k].id);
            if (s < 0) rc = ERROR_INVALID_PARAMETER;
            else x[s] = modes[k].u.source.x, y[s] = modes[k].u.source.y;
        }
        for (int i = 0; i < nD; i++) origin |= D[i].clone < 0 && x[i] == 0 && y[i] == 0;
        if (rc == 0 && !origin) rc = ERROR_INVALID_PARAMETER;   /* some source must be primary */
        for (int i = 0; rc == 0 && (flags & SDC_APPLY) && i < nD; i++)
            if (D[i].clone < 0 && (x[i] != D[i].x || y[i] != D[i].y)) ini_setf(D[i].sec, "Position", "%d,%d", x[i], y[i]);
    } else if (flags & SDC_APPLY) {
        int right = 0;
        for (int i = 0; i < nD; i++)
            if (D[i].clone < 0 && D[i].x + D[i].w > right) right = D[i].x + D[i].w;
        for (int i = 0; i < nD; i++) {
            if (D[i].clone < 0) continue;
            const char *mode = ini_get(D[i].sec, "Mode");
            int w = D[i].w;
            if (mode) sscanf(mode, "%dx", &w);
            else ini_setf(D[i].sec, "Mode", "%dx%d@%d", D[i].w, D[i].h, D[i].hz);
            ini_setf(D[i].sec, "Position", "%d,0", right);
            ini_set(D[i].sec, "CloneOf", NULL);
            right += w;
        }
    }
    host_close(rc == 0 && (flags & SDC_APPLY));
    return rc;
}

EXPORT int32_t DisplayConfigGetDeviceInfo(HEADER *h)
{
    if (!h) return ERROR_INVALID_PARAMETER;
    if (!host_open(0)) return ERROR_GEN_FAILURE;
    int rc = ERROR_INVALID_PARAMETER, s = source_by_id(h->adapterId, h->id), t = target_by_id(h->adapterId, h->id);
    if (h->type == 1 && h->size == sizeof(SOURCE_DEVICE_NAME) && s >= 0) {
        put_w(((SOURCE_DEVICE_NAME *)h)->viewGdiDeviceName, D[s].gdi, 32);
        rc = 0;
    } else if (h->type == 2 && h->size == sizeof(TARGET_DEVICE_NAME) && t >= 0) {
        TARGET_DEVICE_NAME *n = (TARGET_DEVICE_NAME *)h;
        const Disp *d = &D[t];
        const char *pnp = strchr(d->path, '#');
        unsigned char e[3] = { 0 };
        if (pnp && strlen(pnp) > 4) memcpy(e, pnp + 1, 3);
        n->flags = d->name[0] ? 0x1 | 0x4 : 0x4;   /* friendlyNameFromEdid, edidIdsValid */
        n->outputTechnology = d->tech;
        n->edidManufactureId = (uint16_t)(((e[0] & 31) << 10) | ((e[1] & 31) << 5) | (e[2] & 31));
        n->edidProductCodeId = pnp && strlen(pnp) > 4 ? (uint16_t)strtoul(pnp + 4, NULL, 16) : 0;
        n->connectorInstance = 1;
        for (int i = 0; i < t; i++) n->connectorInstance += D[i].tech == d->tech;
        put_w(n->monitorFriendlyDeviceName, d->name, 64);
        put_w(n->monitorDevicePath, d->path, 128);
        rc = 0;
    } else if (h->type == -3 && h->size == sizeof(DPI_SCALE_GET) && s >= 0) {
        DPI_SCALE_GET *g = (DPI_SCALE_GET *)h;
        int rec = step_index(D[s].scale_rec);
        g->minScaleRel = -rec;
        g->curScaleRel = step_index(D[s].scale) - rec;
        g->maxScaleRel = step_index(D[s].scale_max) - rec;
        rc = rec < 0 || step_index(D[s].scale) < 0 || step_index(D[s].scale_max) < 0 ? ERROR_GEN_FAILURE : 0;
    } else if (h->type != 1 && h->type != 2 && h->type != -3) {
        rc = ERROR_NOT_SUPPORTED;
    }
    host_close(0);
    return rc;
}

/* Only the DPI scale (type -4): the step relative to the recommended one. */
EXPORT int32_t DisplayConfigSetDeviceInfo(HEADER *h)
{
    if (!h) return ERROR_INVALID_PARAMETER;
    if (h->type != -4) return ERROR_NOT_SUPPORTED;
    if (!host_open(1)) return ERROR_GEN_FAILURE;
    int s = source_by_id(h->adapterId, h->id), rc = ERROR_INVALID_PARAMETER;
    if (h->size == sizeof(DPI_SCALE_SET) && s >= 0) {
        int idx = step_index(D[s].scale_rec) + ((DPI_SCALE_SET *)h)->scaleRel;
        if (step_index(D[s].scale_rec) >= 0 && idx >= 0 && idx <= step_index(D[s].scale_max)) {
            ini_setf(D[s].sec, "Scale", "%d", STEPS[idx]);
            rc = 0;
        }
    }
    host_close(rc == 0);
    return rc;
}
