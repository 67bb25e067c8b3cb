/* Stand-in for IxtelinEffectInterface.dll (firmware version and audio extension unit) on the
 * stand-in device of device.h. Answers 2 on success, 1 while busy (as often as the state's busy
 * count says), 3 for a VID/PID that is not present. */
#include "device.h"

static int answer(device_t *d, unsigned short vid, unsigned short pid)
{
    dev_load(d);
    if (!dev_is(d, vid, pid)) return 3;
    if (d->busy > 0) {
        d->busy--;
        dev_save(d);
        return 1;
    }
    return 2;
}

/* The unit's own version, or the left earbud's. */
int GetDeviceFWversion(unsigned short vid, unsigned short pid, unsigned char *version, int is_dongle)
{
    device_t d;
    int ret = answer(&d, vid, pid);
    if (ret != 2) return ret;
    memset(version, 0, 5);
    if (is_dongle) dev_put(version, d.case_mode ? d.chcase : d.dongle);
    else if (d.earbuds & 1) dev_put(version, d.left);
    return 2;
}

int SetAuidoExtentionUnit(unsigned short vid, unsigned short pid, unsigned char flag)
{
    device_t d;
    int ret = answer(&d, vid, pid);
    if (ret != 2) return ret;
    d.aeu = flag;
    dev_save(&d);
    return 2;
}

int GetAudioExtentionUnit(unsigned short vid, unsigned short pid, unsigned char *flag)
{
    device_t d;
    int ret = answer(&d, vid, pid);
    if (ret == 2) *flag = (unsigned char)d.aeu;
    return ret;
}
