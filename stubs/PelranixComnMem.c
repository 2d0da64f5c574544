/*
 * Stand-in for PelranixComnMem.dll, the native shared-memory library that WelbeVio
 * (PelranixCommonCommonMemory) imports. Built with gcc into libPelranixComnMem.so, which Mono
 * loads from the exe's folder in place of the DLL.
 *
 * An id names one duplex area in POSIX shared memory ("/PelranixComnMem.<id>"). The first process
 * (or object) that creates the id takes side 0 and the second takes side 1; a side whose owner has
 * exited is free again. Each side writes its own buffer and reads the other side's, so what one
 * side writes the other side reads, once. A process-shared robust mutex guards the area; the timed
 * calls wait at most waitTime ms for it.
 */
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define RESULT_SUCCESS 0
#define RESULT_FAILURE 1
#define RESULT_READWAIT 2

#define DEFAULT_SIZE 65536
#define MAX_HANDLES 256
#define AREA_MAGIC 0x50434d31u

typedef struct {
    volatile uint32_t magic;
    pthread_mutex_t lock;
    int32_t capacity;  /* bytes in each of the two buffers */
    pid_t owner[2];    /* process holding each side, 0 when free */
    int32_t length[2]; /* unread bytes that side s wrote into buffer s */
} area_t;

typedef struct {
    int used;
    area_t *area;
    int side;
    int readSize;
    int writeSize;
} handle_t;

static handle_t handles[MAX_HANDLES];
static int next_handle;
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;
static int initialized;

static char *buffer_of(area_t *area, int side)
{
    return (char *)(area + 1) + (size_t)side * area->capacity;
}

static handle_t *get_handle(int handler)
{
    if (handler < 0 || handler >= MAX_HANDLES || !handles[handler].used) {
        return NULL;
    }
    return &handles[handler];
}

/* waitTime < 0 waits without limit. Returns 0 once the lock is held. */
static int lock_area(area_t *area, int waitTime)
{
    int rc;
    if (waitTime < 0) {
        rc = pthread_mutex_lock(&area->lock);
    } else {
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_sec += waitTime / 1000;
        until.tv_nsec += (long)(waitTime % 1000) * 1000000L;
        if (until.tv_nsec >= 1000000000L) {
            until.tv_sec++;
            until.tv_nsec -= 1000000000L;
        }
        rc = pthread_mutex_timedlock(&area->lock, &until);
    }
    if (rc == EOWNERDEAD) {
        pthread_mutex_consistent(&area->lock);
        rc = 0;
    }
    return rc;
}

static int side_is_free(pid_t owner)
{
    return owner == 0 || (kill(owner, 0) != 0 && errno == ESRCH);
}

int PelranixMemInitCheck(void)
{
    return initialized;
}

int PelranixMemInit(void)
{
    initialized = 1;
    return 1;
}

int PelranixMemFinish(void)
{
    initialized = 0;
    return 1;
}

/* Maps the open area and closes its descriptor; NULL on failure. */
static area_t *map_area(int fd, size_t size)
{
    area_t *area = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    close(fd);
    return area == MAP_FAILED ? NULL : area;
}

static area_t *open_area(const char *id, int capacity, size_t *mapped)
{
    char name[256];
    struct stat st;
    area_t *area;
    int i;
    int fd;

    snprintf(name, sizeof(name), "/PelranixComnMem.%s", id);
    fd = shm_open(name, O_RDWR | O_CREAT | O_EXCL, 0600);
    if (fd >= 0) {
        pthread_mutexattr_t attr;
        *mapped = sizeof(area_t) + 2 * (size_t)capacity;
        if (ftruncate(fd, (off_t)*mapped) != 0) {
            close(fd);
            return NULL;
        }
        area = map_area(fd, *mapped);
        if (area == NULL) {
            return NULL;
        }
        pthread_mutexattr_init(&attr);
        pthread_mutexattr_setpshared(&attr, PTHREAD_PROCESS_SHARED);
        pthread_mutexattr_setrobust(&attr, PTHREAD_MUTEX_ROBUST);
        pthread_mutex_init(&area->lock, &attr);
        pthread_mutexattr_destroy(&attr);
        area->capacity = capacity;
        __sync_synchronize();
        area->magic = AREA_MAGIC;
        return area;
    }
    if (errno != EEXIST) {
        return NULL;
    }
    fd = shm_open(name, O_RDWR, 0600);
    if (fd < 0) {
        return NULL;
    }
    /* The creator may still be sizing the area. */
    for (i = 0; i < 100 && (fstat(fd, &st) != 0 || st.st_size < (off_t)sizeof(area_t)); i++) {
        usleep(10000);
    }
    if (st.st_size < (off_t)sizeof(area_t)) {
        close(fd);
        return NULL;
    }
    *mapped = (size_t)st.st_size;
    area = map_area(fd, *mapped);
    if (area == NULL) {
        return NULL;
    }
    for (i = 0; i < 100 && area->magic != AREA_MAGIC; i++) {
        usleep(10000);
    }
    if (area->magic != AREA_MAGIC) {
        munmap(area, *mapped);
        return NULL;
    }
    return area;
}

/* memSize1 is this side's write size and memSize2 its read size; 0 takes the default. */
int PelranixMemCreateEx(const char *id, int memSize1, int memSize2)
{
    int writeSize = memSize1 > 0 ? memSize1 : DEFAULT_SIZE;
    int readSize = memSize2 > 0 ? memSize2 : DEFAULT_SIZE;
    int capacity = DEFAULT_SIZE;
    size_t mapped = 0;
    area_t *area;
    int side = -1;
    int h;

    if (id == NULL || id[0] == '\0' || strchr(id, '/') != NULL) {
        return -1;
    }
    if (writeSize > capacity) {
        capacity = writeSize;
    }
    if (readSize > capacity) {
        capacity = readSize;
    }
    area = open_area(id, capacity, &mapped);
    if (area == NULL) {
        return -1;
    }
    if (lock_area(area, -1) == 0) {
        for (int s = 0; s < 2 && side < 0; s++) {
            if (side_is_free(area->owner[s])) {
                area->owner[s] = getpid();
                side = s;
            }
        }
        pthread_mutex_unlock(&area->lock);
    }
    if (side < 0) {
        munmap(area, mapped);
        return -1;
    }

    /* A released handle is not given out again soon, so a thread still polling it fails
     * instead of reading another channel. */
    pthread_mutex_lock(&handles_lock);
    for (h = 0; h < MAX_HANDLES && handles[(next_handle + h) % MAX_HANDLES].used; h++) {
    }
    if (h < MAX_HANDLES) {
        h = (next_handle + h) % MAX_HANDLES;
        next_handle = h + 1;
        handles[h].used = 1;
        handles[h].area = area;
        handles[h].side = side;
        handles[h].readSize = readSize;
        handles[h].writeSize = writeSize;
    } else {
        h = MAX_HANDLES;
    }
    pthread_mutex_unlock(&handles_lock);
    if (h == MAX_HANDLES) {
        lock_area(area, -1);
        area->owner[side] = 0;
        pthread_mutex_unlock(&area->lock);
        munmap(area, mapped);
        return -1;
    }
    return h;
}

int PelranixMemCreate(const char *id)
{
    return PelranixMemCreateEx(id, 0, 0);
}

int PelranixMemRelease(int handler)
{
    handle_t *handle;
    pthread_mutex_lock(&handles_lock);
    handle = get_handle(handler);
    if (handle == NULL) {
        pthread_mutex_unlock(&handles_lock);
        return 0;
    }
    if (lock_area(handle->area, -1) == 0) {
        handle->area->owner[handle->side] = 0;
        pthread_mutex_unlock(&handle->area->lock);
    }
    /* The area stays mapped: a thread may still be inside a call with this handle. */
    handle->used = 0;
    pthread_mutex_unlock(&handles_lock);
    return 1;
}

int PelranixGetMemSizeRead(int handler)
{
    handle_t *handle = get_handle(handler);
    return handle == NULL ? 0 : handle->readSize;
}

int PelranixGetMemSizeWrite(int handler)
{
    handle_t *handle = get_handle(handler);
    return handle == NULL ? 0 : handle->writeSize;
}

/* Returns the bytes read (0 when nothing is waiting), or -1 on a bad handle or lock timeout.
 * readSize counts the terminating NUL, and a longer message is cut at a UTF-8 character start. */
int PelranixMemReadEx(int handler, char *readData, int readSize, int waitTime)
{
    handle_t *handle = get_handle(handler);
    area_t *area;
    int from;
    int n;

    if (handle == NULL || readData == NULL || readSize <= 0) {
        return -1;
    }
    area = handle->area;
    if (lock_area(area, waitTime) != 0) {
        return -1;
    }
    from = 1 - handle->side;
    n = area->length[from];
    if (n > readSize - 1) {
        n = readSize - 1;
        while (n > 0 && (buffer_of(area, from)[n] & 0xC0) == 0x80) {
            n--;
        }
    }
    memcpy(readData, buffer_of(area, from), (size_t)n);
    readData[n] = '\0';
    area->length[from] = 0;
    pthread_mutex_unlock(&area->lock);
    return n;
}

int PelranixMemRead(int handler, char *readData, int readSize)
{
    return PelranixMemReadEx(handler, readData, readSize, -1);
}

int PelranixMemWriteEx(int handler, const char *writeData, int overWrite, int waitTime)
{
    handle_t *handle = get_handle(handler);
    area_t *area;
    size_t n;

    if (handle == NULL || writeData == NULL) {
        return RESULT_FAILURE;
    }
    area = handle->area;
    n = strlen(writeData);
    if (n > (size_t)area->capacity) {
        return RESULT_FAILURE;
    }
    if (lock_area(area, waitTime) != 0) {
        return RESULT_FAILURE;
    }
    if (area->length[handle->side] > 0 && !overWrite) {
        pthread_mutex_unlock(&area->lock);
        return RESULT_READWAIT;
    }
    memcpy(buffer_of(area, handle->side), writeData, n);
    area->length[handle->side] = (int32_t)n;
    pthread_mutex_unlock(&area->lock);
    return RESULT_SUCCESS;
}

int PelranixMemWrite(int handler, const char *writeData, int overWrite)
{
    return PelranixMemWriteEx(handler, writeData, overWrite, -1);
}

/* Adds to data the other side has not read yet. */
int PelranixMemAppendEx(int handler, const char *writeData, int waitTime)
{
    handle_t *handle = get_handle(handler);
    area_t *area;
    size_t n;
    int ok = 0;

    if (handle == NULL || writeData == NULL) {
        return 0;
    }
    area = handle->area;
    n = strlen(writeData);
    if (lock_area(area, waitTime) != 0) {
        return 0;
    }
    if (area->length[handle->side] + n <= (size_t)area->capacity) {
        memcpy(buffer_of(area, handle->side) + area->length[handle->side], writeData, n);
        area->length[handle->side] += (int32_t)n;
        ok = 1;
    }
    pthread_mutex_unlock(&area->lock);
    return ok;
}

int PelranixMemAppend(int handler, const char *writeData)
{
    return PelranixMemAppendEx(handler, writeData, -1);
}
