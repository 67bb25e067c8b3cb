/* Stand-in for the kernel32.dll calls CreateFileMapping, MapViewOfFile, UnmapViewOfFile and
 * CloseHandle: a named mapping is POSIX shared memory named "/<name>.<pid>", so that another
 * library of the same process can open it by its name. Loaded with LD_PRELOAD, since Mono maps
 * kernel32.dll to the process itself. */
#include <fcntl.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

typedef struct { int fd; size_t size; } mapping_t;

static char created[8][128];
static int ncreated;
/* The views still mapped, with their sizes, for UnmapViewOfFile. */
static struct { void *p; size_t size; } views[16];

static void unlink_created(void)
{
    for (int i = 0; i < ncreated; i++) shm_unlink(created[i]);
}

void *CreateFileMapping(int file, void *attributes, unsigned protect, unsigned size_high, unsigned size_low, const char *name)
{
    char shm[128];
    (void)file; (void)attributes; (void)protect; (void)size_high;
    if (!name) return NULL;
    snprintf(shm, sizeof shm, "/%s.%d", name, (int)getpid());
    int fd = shm_open(shm, O_RDWR | O_CREAT, 0600);
    if (fd < 0) return NULL;
    if (ftruncate(fd, size_low) != 0) { close(fd); return NULL; }
    if (ncreated < 8) {
        if (ncreated == 0) atexit(unlink_created);
        snprintf(created[ncreated++], sizeof created[0], "%s", shm);
    }
    mapping_t *m = malloc(sizeof *m);
    m->fd = fd;
    m->size = size_low;
    return m;
}

void *MapViewOfFile(void *mapping, unsigned access, unsigned offset_high, unsigned offset_low, unsigned bytes)
{
    mapping_t *m = mapping;
    (void)access; (void)offset_high;
    if (!m) return NULL;
    size_t size = bytes ? bytes : m->size;
    void *p = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, m->fd, offset_low);
    if (p == MAP_FAILED) return NULL;
    for (int i = 0; i < 16; i++) {
        if (!views[i].p) { views[i].p = p; views[i].size = size; break; }
    }
    return p;
}

int UnmapViewOfFile(void *view)
{
    for (int i = 0; i < 16; i++) {
        if (view && views[i].p == view) {
            munmap(view, views[i].size);
            views[i].p = NULL;
            return 1;
        }
    }
    return 0;
}

int CloseHandle(void *mapping)
{
    mapping_t *m = mapping;
    if (!m) return 0;
    close(m->fd);
    free(m);
    return 1;
}
