/* Stand-in for ChargingCaseUpdateLib.dll, the charging case's flasher, on the stand-in device of
 * device.h. StartUpgrade answers a CC_ERROR_CODE: 0 success, 1 invalid handle, 2 file not found. */
#include <pthread.h>
#include "device.h"

typedef void (*progress_callback)(int);
static progress_callback callback;

void SetUpgradeProgressCallback(progress_callback cb) { callback = cb; }

static void report(int progress)
{
    if (callback) callback(progress);
}

/* After the flash the case reboots: it goes away for a second and comes back as the dongle. */
static void *reboot(void *arg)
{
    device_t d;
    (void)arg;
    dev_sleep_ms(1000);
    dev_load(&d);
    d.present = 0;
    dev_save(&d);
    dev_sleep_ms(1000);
    dev_load(&d);
    d.present = 1;
    d.case_mode = 0;
    dev_save(&d);
    return NULL;
}

unsigned short StartUpgrade(unsigned short vid, unsigned short pid, const char *path)
{
    device_t d;
    int ver[3];
    pthread_t thread;
    dev_load(&d);
    if (!dev_is(&d, vid, pid) || !d.case_mode) return 1;
    if (!dev_image(path, ver)) return 2;
    dev_flash_pass(report, d.flash_ms);
    dev_load(&d);
    memcpy(d.chcase, ver, sizeof ver);
    dev_save(&d);
    if (pthread_create(&thread, NULL, reboot, NULL) == 0) pthread_detach(thread);
    return 0;
}
