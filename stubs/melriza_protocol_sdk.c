/* Stand-in for melriza_protocol_sdk.dll, the dongle's command protocol, on the stand-in device
 * of device.h. Commands answer 2 on success. */
#include "device.h"

static unsigned char transaction_id;

void *openDevice(unsigned short vid, unsigned short pid) { return dev_open(vid, pid); }
void closeDevice(void *handle) { (void)handle; }
void setProtocolGlobalSettings(unsigned char report_id, unsigned short length, int feature) { (void)report_id; (void)length; (void)feature; }
void setGlobalTransactionId(unsigned char id) { transaction_id = id; }

/* 0xe0 reads the unit itself into bytes 0-2; 0x60 reads the left earbud into bytes 0-2 and the
 * right into bytes 4-6, zeros for an earbud that is not connected. */
unsigned int getDeviceFirmwareVersion(void *handle, unsigned char *version, unsigned char length)
{
    device_t d;
    if (!dev_alive(handle, &d)) return 0;
    memset(version, 0, length);
    if (transaction_id == 0x60) {
        if (length < 7) return 0;
        if (d.earbuds & 1) dev_put(version, d.left);
        if (d.earbuds & 2) dev_put(version + 4, d.right);
    } else {
        if (length < 3) return 0;
        dev_put(version, d.case_mode ? d.chcase : d.dongle);
    }
    return 2;
}

unsigned int getAudioWirelessConnectionStatus(void *handle, unsigned short type, unsigned short *dongle_link, unsigned short *bt_link)
{
    device_t d;
    (void)type;
    if (!dev_alive(handle, &d)) return 0;
    *dongle_link = (unsigned short)d.earbuds;
    *bt_link = 0;
    return 2;
}

unsigned int switchEarbudsDongleToCaseMode(void *handle)
{
    device_t d;
    if (!dev_alive(handle, &d) || d.case_mode) return 0;
    d.case_mode = 1;
    dev_save(&d);
    return 2;
}
