/*
 * Stand-in for dxva2.dll on Linux: the physical monitors behind an HMONITOR (a source and the
 * displays that clone it) and DDC/CI VCP reads and writes, answered from the displays file
 * (host.c). A display without Ddc=1 answers no VCP request; a VCP code is answered when its
 * VcpXX key exists, and SetVCPFeature writes the new value back. A physical monitor handle is
 * 0x1000 plus the display's index.
 */
#include <stdio.h>
#include <string.h>
#include "host.h"

#define PHYS_BASE 0x1000

typedef struct { intptr_t hPhysicalMonitor; WCHAR szPhysicalMonitorDescription[128]; } PHYSICAL_MONITOR;

/* Displays shown by the source behind hmon, source first; returns the count. */
static int physical(intptr_t hmon, int *out)
{
    int s = (int)hmon - 1, n = 0;
    if (s < 0 || s >= nD || D[s].clone >= 0) return 0;
    for (int i = 0; i < nD; i++)
        if (i == s || D[i].clone == s) out[n++] = i;
    return n;
}

EXPORT BOOL GetNumberOfPhysicalMonitorsFromHMONITOR(intptr_t hmon, uint32_t *count)
{
    int list[MAXD];
    if (!count || !host_open(0)) return 0;
    *count = physical(hmon, list);
    host_close(0);
    return *count > 0;
}

EXPORT BOOL GetPhysicalMonitorsFromHMONITOR(intptr_t hmon, uint32_t size, PHYSICAL_MONITOR *array)
{
    int list[MAXD], n;
    if (!array || !host_open(0)) return 0;
    n = physical(hmon, list);
    BOOL ok = n > 0 && size >= (uint32_t)n;
    for (int k = 0; ok && k < n; k++) {
        array[k].hPhysicalMonitor = PHYS_BASE + list[k];
        put_w(array[k].szPhysicalMonitorDescription, D[list[k]].desc, 128);
    }
    host_close(0);
    return ok;
}

EXPORT BOOL DestroyPhysicalMonitors(uint32_t size, PHYSICAL_MONITOR *array)
{
    for (uint32_t k = 0; array && k < size; k++)
        if (array[k].hPhysicalMonitor < PHYS_BASE || array[k].hPhysicalMonitor >= PHYS_BASE + MAXD) return 0;
    return array != NULL;
}

/* The display behind a physical handle when it answers DDC, and its VcpXX value "current/max". */
static const Disp *vcp(intptr_t h, uint8_t code, char *key, uint32_t *cur, uint32_t *max)
{
    int i = (int)(h - PHYS_BASE);
    if (i < 0 || i >= nD || !D[i].ddc) return NULL;
    snprintf(key, 8, "Vcp%02X", code);
    const char *v = ini_get(D[i].sec, key);
    return v && sscanf(v, "%i/%i", (int *)cur, (int *)max) == 2 ? &D[i] : NULL;
}

EXPORT BOOL GetVCPFeatureAndVCPFeatureReply(intptr_t h, uint8_t code, uint32_t *type, uint32_t *cur, uint32_t *max)
{
    char key[8];
    uint32_t c, m;
    if (!cur || !host_open(0)) return 0;
    BOOL ok = vcp(h, code, key, &c, &m) != NULL;
    if (ok) {
        *cur = c;
        if (max) *max = m;
        if (type) *type = 0;              /* MC_SET_PARAMETER */
    }
    host_close(0);
    return ok;
}

EXPORT BOOL SetVCPFeature(intptr_t h, uint8_t code, uint32_t value)
{
    char key[8];
    uint32_t c, m;
    if (!host_open(1)) return 0;
    const Disp *d = vcp(h, code, key, &c, &m);
    BOOL ok = d && value <= m;
    if (ok) ini_setf(d->sec, key, "%u/%u", value, m);
    host_close(ok);
    return ok;
}
