/* Stand-in for ActHID.dll, the dongle and earbuds flasher, on the stand-in device of device.h.
 * While flashing it writes the progress as text ("0" ... "100") into the named mapping
 * ACTIONS_EXE_HID_DATA_MEMERY that the caller made with the kernel32 stand-in (POSIX shared
 * memory named after the mapping and the process). */
#include <fcntl.h>
#include <sys/mman.h>
#include "device.h"

#define PROGRESS_SIZE 128

static int hybrid_calls;
static char *progress_text;

static void report(int progress)
{
    if (progress_text) snprintf(progress_text, PROGRESS_SIZE, "%d", progress);
}

/* Answers > 0 only when the dongle is there; the next hybrid call flashes the left earbud. */
int ActHID_IniDev(unsigned short vid, unsigned short pid, unsigned char *report_ids, unsigned char *report_nums)
{
    device_t d;
    char name[64];
    (void)report_ids; (void)report_nums;
    hybrid_calls = 0;
    if (!progress_text) {
        snprintf(name, sizeof name, "/ACTIONS_EXE_HID_DATA_MEMERY.%d", (int)getpid());
        int fd = shm_open(name, O_RDWR, 0600);
        if (fd >= 0) {
            void *p = mmap(NULL, PROGRESS_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
            progress_text = p == MAP_FAILED ? NULL : p;
            close(fd);
        }
    }
    dev_load(&d);
    return dev_is(&d, vid, pid) && !d.case_mode ? 1 : 0;
}

/* Flashes the dongle; 1 on success. */
int ActHID_DownFW(const char *path, int dev_index)
{
    device_t d;
    int ver[3];
    (void)dev_index;
    dev_load(&d);
    if (!dev_is(&d, DEV_VID, DONGLE_PID)) return -1;
    if (!dev_image(path, ver)) return -2;
    dev_flash_pass(report, d.flash_ms);
    dev_load(&d);
    memcpy(d.dongle, ver, sizeof ver);
    dev_save(&d);
    return 1;
}

/* The first call after IniDev flashes the left earbud, the second the right one: a firmware
 * pass, then a voice-prompt pass. 0 on success. */
int ActHID_UpdateFirmwareHybrid(const char *path, int dev_index, unsigned int file_map, void *param)
{
    device_t d;
    int ver[3];
    int earbud = ++hybrid_calls;
    (void)dev_index; (void)file_map; (void)param;
    dev_load(&d);
    if (!dev_is(&d, DEV_VID, DONGLE_PID) || earbud > 2 || !(d.earbuds & earbud)) return -1;
    if (!dev_image(path, ver)) return -2;
    dev_flash_pass(report, d.flash_ms);
    dev_flash_pass(report, d.flash_ms);
    dev_load(&d);
    memcpy(earbud == 1 ? d.left : d.right, ver, sizeof ver);
    dev_save(&d);
    return 0;
}
