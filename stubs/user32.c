/* Stand-in for user32.dll RegisterDeviceNotification and UnregisterDeviceNotification on Mono's
 * X11 windows. A thread watches the stand-in device of device.h; when the unit appears, goes,
 * or shows up under another VID/PID, it posts WM_DEVICECHANGE (DBT_DEVICEREMOVECOMPLETE for
 * what went, then DBT_DEVICEARRIVAL for what came, with a DEV_BROADCAST_DEVICEINTERFACE naming
 * VID_xxxx&PID_xxxx) to every registered window, as Mono's own PostMessage does: an X11
 * ClientMessage of type "_SWF_PostMessageAtom" carrying {hwnd, msg, wParam, lParam}. */
#include <pthread.h>
#include <sys/mman.h>
#include <X11/Xlib.h>
#include "device.h"

#define WM_DEVICECHANGE 0x0219
#define DBT_DEVICEARRIVAL 0x8000
#define DBT_DEVICEREMOVECOMPLETE 0x8004
#define DBT_DEVTYP_DEVICEINTERFACE 5
#define NAME_OFFSET 28
#define NAME_CHARS 64
#define RING 64

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Window windows[256];
static int nwindows, watching;
static int last_present, last_pid;
/* A posted message is read later, so its DEV_BROADCAST_DEVICEINTERFACE must outlive the post;
 * and X carries only 32 bits of each data item, so they lie in the lowest 2 GB. */
typedef unsigned char broadcast_t[NAME_OFFSET + 2 * NAME_CHARS];
static broadcast_t *broadcasts;
static int next_broadcast;

/* Asks for the mapping at one low address after another until the kernel puts it wholly below
 * 2 GB; a hint that it moves higher is given back and the next one tried. */
static void *map_low(size_t size)
{
    for (uintptr_t hint = 0x10000000; hint < 0x80000000u; hint += 0x10000000) {
        void *p = mmap((void *)hint, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
        if (p != MAP_FAILED && (uintptr_t)p + size <= 0x80000000u) return p;
        if (p != MAP_FAILED) munmap(p, size);
    }
    return MAP_FAILED;
}

static int ignore_errors(Display *display, XErrorEvent *error) { (void)display; (void)error; return 0; }

static void post(Display *display, Atom atom, long event, int pid)
{
    char name[NAME_CHARS];
    unsigned char *b = broadcasts[next_broadcast++ % RING];
    int n = snprintf(name, sizeof name, "\\\\?\\HID#VID_%04X&PID_%04X#stand-in", DEV_VID, pid);
    uint32_t header[3] = { (uint32_t)(NAME_OFFSET + 2 * (n + 1)), DBT_DEVTYP_DEVICEINTERFACE, 0 };
    memset(b, 0, sizeof(broadcast_t));
    memcpy(b, header, sizeof header);
    for (int i = 0; i < n; i++) b[NAME_OFFSET + 2 * i] = (unsigned char)name[i];
    for (int i = 0; i < nwindows; i++) {
        XEvent e;
        memset(&e, 0, sizeof e);
        e.xclient.type = ClientMessage;
        e.xclient.window = windows[i];
        e.xclient.message_type = atom;
        e.xclient.format = 32;
        e.xclient.data.l[0] = (long)windows[i];
        e.xclient.data.l[1] = WM_DEVICECHANGE;
        e.xclient.data.l[2] = event;
        e.xclient.data.l[3] = (long)(uintptr_t)b;
        XSendEvent(display, windows[i], False, NoEventMask, &e);
    }
    XFlush(display);
}

static void *watch(void *arg)
{
    device_t d;
    (void)arg;
    Display *display = XOpenDisplay(NULL);
    broadcasts = map_low(RING * sizeof(broadcast_t));
    if (!display || broadcasts == MAP_FAILED) return NULL;
    XSetErrorHandler(ignore_errors);
    Atom atom = XInternAtom(display, "_SWF_PostMessageAtom", False);
    for (;;) {
        dev_sleep_ms(100);
        dev_load(&d);
        int pid = d.present ? dev_pid(&d) : 0;
        pthread_mutex_lock(&lock);
        if (d.present != last_present || pid != last_pid) {
            if (last_present) post(display, atom, DBT_DEVICEREMOVECOMPLETE, last_pid);
            if (d.present) post(display, atom, DBT_DEVICEARRIVAL, pid);
            last_present = d.present;
            last_pid = pid;
        }
        pthread_mutex_unlock(&lock);
    }
    return NULL;
}

/* Changes are counted from the state at registration. */
void *RegisterDeviceNotification(void *recipient, void *filter, unsigned flags)
{
    device_t d;
    pthread_t thread;
    (void)filter; (void)flags;
    pthread_mutex_lock(&lock);
    if (nwindows < 256) windows[nwindows++] = (Window)(uintptr_t)recipient;
    dev_load(&d);
    last_present = d.present;
    last_pid = d.present ? dev_pid(&d) : 0;
    if (!watching && pthread_create(&thread, NULL, watch, NULL) == 0) {
        pthread_detach(thread);
        watching = 1;
    }
    pthread_mutex_unlock(&lock);
    return recipient;
}

/* The handle is the window that was registered; it gets no more messages. */
int UnregisterDeviceNotification(void *handle)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < nwindows; i++) {
        if (windows[i] == (Window)(uintptr_t)handle) {
            windows[i] = windows[--nwindows];
            found = 1;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return found;
}
