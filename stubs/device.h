/* Stand-in device shared by the native stand-ins in this folder (not a real library).
 *
 * One unit plugged into the PC: a dongle that sits in a charging case and shows up either as
 * the dongle (VID/PID 1532:0A64) or, in case mode, as the charging case (1532:0A66); two earbuds
 * link to the dongle. Its state lives in a small text file named by FWU_DEVICE_STATE, read on
 * every call and written back on every change, so that editing the file plugs or unplugs the
 * unit and a flash is still there on the next run. Lines are key=value:
 *   present=1          plugged in
 *   mode=dongle        dongle or case
 *   dongle=1.0.0       versions of the dongle, the left and right earbuds and the case
 *   left=1.0.0  right=1.0.0  case=1.0.0
 *   earbuds=3          connected earbuds, a bitmask: 1 left, 2 right
 *   aeu=0              audio extension unit flag
 *   busy=0             how many more calls IxtelinEffectInterface answers "busy"
 *   flash_ms=150       pause between two progress steps while flashing
 *   bt=1 bton=1 ble=1  Bluetooth radio: present, powered on, supports BLE
 *   services=A,B       services that are running
 * Convention of the stand-in: the first three bytes of a firmware image are the version it
 * carries (major, minor, patch); a flashed part reports that version.
 */
#ifndef STUB_DEVICE_H
#define STUB_DEVICE_H

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define DEV_VID 0x1532
#define DONGLE_PID 0x0A64
#define CASE_PID 0x0A66

typedef struct {
    int present, case_mode;
    int dongle[3], left[3], right[3], chcase[3];
    int earbuds, aeu, busy, flash_ms, bt, bton, ble;
    char services[256];
} device_t;

static void dev_load(device_t *d)
{
    char line[512], key[32], val[300];
    const char *path = getenv("FWU_DEVICE_STATE");
    FILE *f = path ? fopen(path, "r") : NULL;
    memset(d, 0, sizeof *d);
    d->flash_ms = 150;
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        val[0] = 0;
        if (sscanf(line, " %31[^=]=%299s", key, val) < 1) continue;
        int *v = !strcmp(key, "dongle") ? d->dongle : !strcmp(key, "left") ? d->left
               : !strcmp(key, "right") ? d->right : !strcmp(key, "case") ? d->chcase : NULL;
        if (v) sscanf(val, "%d.%d.%d", &v[0], &v[1], &v[2]);
        else if (!strcmp(key, "present")) d->present = atoi(val);
        else if (!strcmp(key, "mode")) d->case_mode = !strcmp(val, "case");
        else if (!strcmp(key, "earbuds")) d->earbuds = atoi(val);
        else if (!strcmp(key, "aeu")) d->aeu = atoi(val);
        else if (!strcmp(key, "busy")) d->busy = atoi(val);
        else if (!strcmp(key, "flash_ms")) d->flash_ms = atoi(val);
        else if (!strcmp(key, "bt")) d->bt = atoi(val);
        else if (!strcmp(key, "bton")) d->bton = atoi(val);
        else if (!strcmp(key, "ble")) d->ble = atoi(val);
        else if (!strcmp(key, "services")) snprintf(d->services, sizeof d->services, "%s", val);
    }
    fclose(f);
}

/* Written to a temporary file and renamed, so a reader never sees half a file. */
static void dev_save(const device_t *d)
{
    char tmp[4096];
    const char *path = getenv("FWU_DEVICE_STATE");
    if (!path) return;
    snprintf(tmp, sizeof tmp, "%s.%d.tmp", path, (int)getpid());
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    fprintf(f, "present=%d\nmode=%s\ndongle=%d.%d.%d\nleft=%d.%d.%d\nright=%d.%d.%d\ncase=%d.%d.%d\n"
               "earbuds=%d\naeu=%d\nbusy=%d\nflash_ms=%d\nbt=%d\nbton=%d\nble=%d\nservices=%s\n",
            d->present, d->case_mode ? "case" : "dongle", d->dongle[0], d->dongle[1], d->dongle[2],
            d->left[0], d->left[1], d->left[2], d->right[0], d->right[1], d->right[2],
            d->chcase[0], d->chcase[1], d->chcase[2], d->earbuds, d->aeu, d->busy, d->flash_ms,
            d->bt, d->bton, d->ble, d->services);
    fclose(f);
    rename(tmp, path);
}

static int dev_pid(const device_t *d)
{
    return d->case_mode ? CASE_PID : DONGLE_PID;
}

/* True when the unit is plugged in and shows up under this VID/PID now. */
static int dev_is(const device_t *d, unsigned vid, unsigned pid)
{
    return d->present && vid == DEV_VID && pid == (unsigned)dev_pid(d);
}

/* A handle names the VID/PID it was opened for; it works while the unit still shows up so. */
static void *dev_open(unsigned vid, unsigned pid)
{
    device_t d;
    dev_load(&d);
    return dev_is(&d, vid, pid) ? (void *)(uintptr_t)((vid << 16) | pid) : NULL;
}

static int dev_alive(void *handle, device_t *d)
{
    uintptr_t h = (uintptr_t)handle;
    dev_load(d);
    return dev_is(d, (unsigned)(h >> 16), (unsigned)(h & 0xFFFF));
}

/* The caller's Windows path, '\' turned into '/'; the version in the image's first 3 bytes. */
static int dev_image(const char *win_path, int ver[3])
{
    char path[4096];
    unsigned char b[3];
    snprintf(path, sizeof path, "%s", win_path ? win_path : "");
    for (char *p = path; *p; p++) if (*p == '\\') *p = '/';
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    size_t n = fread(b, 1, 3, f);
    fclose(f);
    if (n < 3) return 0;
    for (int i = 0; i < 3; i++) ver[i] = b[i];
    return 1;
}

static void dev_put(unsigned char *buf, const int ver[3])
{
    for (int i = 0; i < 3; i++) buf[i] = (unsigned char)ver[i];
}

/* Sleeps on when a signal (Mono's garbage collector sends some) cuts the sleep short. */
static void dev_sleep_ms(int ms)
{
    struct timespec left = { ms / 1000, (long)(ms % 1000) * 1000000L };
    while (ms > 0 && nanosleep(&left, &left) != 0) { }
}

/* One flashing pass: progress 0 to 100 in steps of 10, flash_ms apart; 0 and 100 are held
 * five steps long, so that a reader polling twice a second sees both. */
static void dev_flash_pass(void (*report)(int), int flash_ms)
{
    for (int p = 0; p <= 100; p += 10) {
        report(p);
        dev_sleep_ms(p == 0 || p == 100 ? 5 * flash_ms : flash_ms);
    }
}

#endif
