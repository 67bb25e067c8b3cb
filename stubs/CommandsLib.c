/* Stand-in for CommandsLib.dll, the charging case's commands, on the stand-in device of
 * device.h. */
#include "device.h"

void *openDevice(unsigned short vid, unsigned short pid) { return dev_open(vid, pid); }
void *openDeviceEx(unsigned short vid, unsigned short pid, unsigned char report_id) { (void)report_id; return dev_open(vid, pid); }
void closeDevice(void *handle) { (void)handle; }

int getChargingCaseFirmwareVersion(void *handle, unsigned char *version, unsigned char length)
{
    device_t d;
    if (!dev_alive(handle, &d) || !d.case_mode || length < 3) return 0;
    memset(version, 0, length);
    dev_put(version, d.chcase);
    return 1;
}

static int switch_mode(void *handle, int from_case)
{
    device_t d;
    if (!dev_alive(handle, &d) || d.case_mode != from_case) return 0;
    d.case_mode = !from_case;
    dev_save(&d);
    return 1;
}

int switchChargingCaseToDongleMode(void *handle) { return switch_mode(handle, 1); }
int switchDongleToChargingCaseMode(void *handle) { return switch_mode(handle, 0); }
