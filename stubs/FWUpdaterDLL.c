/* Stand-in for FWUpdaterDLL.dll, which asks the Windows service manager and the Bluetooth
 * radio: both answer from the stand-in device's state (device.h), the running services in
 * "services", the radio in "bt", "bton" and "ble". */
#include "device.h"

/* Stops a running service, which is then gone from the list; false when none runs by the name. */
int DoStopSvc(const char *name)
{
    device_t d;
    char rest[256] = "";
    int found = 0;
    dev_load(&d);
    for (char *s = strtok(d.services, ","); s; s = strtok(NULL, ",")) {
        if (!found && name && !strcmp(s, name)) { found = 1; continue; }
        if (rest[0]) strcat(rest, ",");
        strcat(rest, s);
    }
    if (!found) return 0;
    strcpy(d.services, rest);
    dev_save(&d);
    return 1;
}

void HaveBT(int *havebt, int *bton, int *supportble)
{
    device_t d;
    dev_load(&d);
    *havebt = d.bt;
    *bton = d.bt && d.bton;
    *supportble = d.bt && d.ble;
}
