/* Stand-in for the Windows Restart Manager (rstrtmgr.dll) on Linux, for Mono (see FileTransfer.dll.config).
   Only the four calls of FileTransfer.Utils.FileService: a session keeps the registered files, and RmGetList
   finds the processes that hold one of them open by reading the /proc/<pid>/fd links. */
#include <dirent.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_OUTOFMEMORY 14
#define ERROR_MORE_DATA 234
#define ERROR_MAX_SESSIONS_REACHED 353
#define MAX_SESSIONS 64

typedef struct { int32_t dwProcessId; uint32_t dwLowDateTime, dwHighDateTime; } RM_UNIQUE_PROCESS;

typedef struct {
    RM_UNIQUE_PROCESS Process;
    uint16_t strAppName[256];
    uint16_t strServiceShortName[64];
    int32_t ApplicationType;
    uint32_t AppStatus;
    uint32_t TSSessionId;
    int32_t bRestartable;
} RM_PROCESS_INFO;

typedef struct { int used; char **files; uint32_t count; } Session;

static Session sessions[MAX_SESSIONS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static Session *get_session(uint32_t handle)
{
    return handle < MAX_SESSIONS && sessions[handle].used ? &sessions[handle] : NULL;
}

/* UTF-16 path from the caller to UTF-8, resolved to the absolute form that /proc shows. */
static char *utf16_to_path(const uint16_t *s)
{
    size_t n = 0, o = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), resolved[PATH_MAX];
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | (c >> 12 & 0x3F); out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    if (realpath(out, resolved)) { free(out); return strdup(resolved); }
    return out;
}

static int holds_file(const char *pid, const Session *s)
{
    char dir[64], link[PATH_MAX], target[PATH_MAX];
    snprintf(dir, sizeof dir, "/proc/%s/fd", pid);
    DIR *d = opendir(dir);
    if (!d) return 0;
    int found = 0;
    struct dirent *e;
    while (!found && (e = readdir(d))) {
        if (e->d_name[0] == '.') continue;
        snprintf(link, sizeof link, "%s/%s", dir, e->d_name);
        ssize_t len = readlink(link, target, sizeof target - 1);
        if (len <= 0) continue;
        target[len] = 0;
        for (uint32_t i = 0; i < s->count && !found; i++)
            found = strcmp(target, s->files[i]) == 0;
    }
    closedir(d);
    return found;
}

static void fill_info(RM_PROCESS_INFO *info, int pid)
{
    char path[64], name[256] = "";
    memset(info, 0, sizeof *info);
    info->Process.dwProcessId = pid;
    snprintf(path, sizeof path, "/proc/%d/comm", pid);
    FILE *f = fopen(path, "r");
    if (f) {
        if (fgets(name, sizeof name, f)) name[strcspn(name, "\n")] = 0;
        fclose(f);
    }
    for (size_t i = 0; name[i] && i < 255; i++) info->strAppName[i] = (unsigned char)name[i];
}

int RmStartSession(uint32_t *pSessionHandle, int dwSessionFlags, const void *strSessionKey)
{
    pthread_mutex_lock(&lock);
    for (uint32_t i = 0; i < MAX_SESSIONS; i++)
        if (!sessions[i].used) {
            sessions[i].used = 1;
            *pSessionHandle = i;
            pthread_mutex_unlock(&lock);
            return ERROR_SUCCESS;
        }
    pthread_mutex_unlock(&lock);
    return ERROR_MAX_SESSIONS_REACHED;
}

int RmRegisterResources(uint32_t handle, uint32_t nFiles, const uint16_t **rgsFilenames, uint32_t nApplications,
                        const RM_UNIQUE_PROCESS *rgApplications, uint32_t nServices, const uint16_t **rgsServiceNames)
{
    pthread_mutex_lock(&lock);
    Session *s = get_session(handle);
    int res = ERROR_SUCCESS;
    char **files = s ? realloc(s->files, (s->count + nFiles) * sizeof(char *)) : NULL;
    if (!s) res = ERROR_INVALID_HANDLE;
    else if (!files && nFiles) res = ERROR_OUTOFMEMORY;
    else {
        s->files = files;
        for (uint32_t i = 0; i < nFiles; i++)
            if (rgsFilenames[i] && (files[s->count] = utf16_to_path(rgsFilenames[i]))) s->count++;
    }
    pthread_mutex_unlock(&lock);
    return res;
}

int RmGetList(uint32_t handle, uint32_t *pnProcInfoNeeded, uint32_t *pnProcInfo, RM_PROCESS_INFO *rgAffectedApps,
              uint32_t *lpdwRebootReasons)
{
    pthread_mutex_lock(&lock);
    Session *s = get_session(handle);
    if (!s) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
    int pids[1024];
    uint32_t count = 0;
    DIR *proc = opendir("/proc");
    struct dirent *e;
    while (proc && count < 1024 && (e = readdir(proc)))
        if (e->d_name[0] >= '1' && e->d_name[0] <= '9' && holds_file(e->d_name, s))
            pids[count++] = atoi(e->d_name);
    if (proc) closedir(proc);
    pthread_mutex_unlock(&lock);

    *pnProcInfoNeeded = count;
    *lpdwRebootReasons = 0;
    if (count > *pnProcInfo || (count && !rgAffectedApps)) {
        *pnProcInfo = 0;
        return ERROR_MORE_DATA;
    }
    for (uint32_t i = 0; i < count; i++) fill_info(&rgAffectedApps[i], pids[i]);
    *pnProcInfo = count;
    return ERROR_SUCCESS;
}

int RmEndSession(uint32_t handle)
{
    pthread_mutex_lock(&lock);
    Session *s = get_session(handle);
    if (s) {
        for (uint32_t i = 0; i < s->count; i++) free(s->files[i]);
        free(s->files);
        memset(s, 0, sizeof *s);
    }
    pthread_mutex_unlock(&lock);
    return s ? ERROR_SUCCESS : ERROR_INVALID_HANDLE;
}
