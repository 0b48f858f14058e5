/*
 * Stand-in for the Windows driver APIs that LorneLio calls through DllImport (kernel32,
 * srclient, wintrust, newdev, cfgmgr32), so that the driver update runs under Mono on Linux.
 * LorneLio.dll.config maps those DLLs here in the test and example outputs only. Every answer
 * is worked out from the call's input; the state lives in this process.
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;

#define MAX_DEVICES 64
#define ID_LEN 512

/* ---- helpers ---- */

/* UTF-16 (as Mono marshals LPWStr) to UTF-8. */
static void narrow(const WCHAR *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        unsigned c = *in;
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

/* A Windows path as this machine takes it: backslashes become slashes. */
static void to_path(const WCHAR *in, char *out, size_t size)
{
    narrow(in, out, size);
    for (; *out; out++)
        if (*out == '\\')
            *out = '/';
}

/* Reads a whole file; UTF-16 text (an INF often is) is folded to its low bytes. */
static unsigned char *read_file(const char *path, size_t *length)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *data = malloc(size + 1);
    *length = fread(data, 1, size, f);
    fclose(f);
    if (*length >= 2 && data[0] == 0xFF && data[1] == 0xFE) {
        size_t n = 0;
        for (size_t i = 2; i + 1 < *length; i += 2)
            data[n++] = data[i];
        *length = n;
    }
    data[*length] = 0;
    return data;
}

static int contains(const unsigned char *data, size_t length, const unsigned char *needle, size_t n, int fold)
{
    for (size_t i = 0; n && i + n <= length; i++) {
        size_t j = 0;
        while (j < n && (fold ? tolower(data[i + j]) == tolower(needle[j]) : data[i + j] == needle[j]))
            j++;
        if (j == n)
            return 1;
    }
    return 0;
}

/* ---- kernel32 ---- */

#define ES_SYSTEM_REQUIRED 0x00000001u
#define ES_DISPLAY_REQUIRED 0x00000002u
#define ES_AWAYMODE_REQUIRED 0x00000040u
#define ES_CONTINUOUS 0x80000000u

static uint32_t execution_state = ES_CONTINUOUS;

uint32_t SetThreadExecutionState(uint32_t flags)
{
    if (flags & ~(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED | ES_AWAYMODE_REQUIRED | ES_CONTINUOUS))
        return 0;
    uint32_t previous = execution_state;
    if (flags & ES_CONTINUOUS)
        execution_state = flags;
    return previous;
}

/* ---- srclient ---- */

#define BEGIN_SYSTEM_CHANGE 100
#define END_SYSTEM_CHANGE 101
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define ERROR_SERVICE_DISABLED 1058

#pragma pack(push, 1)
typedef struct {
    int32_t dwEventType;
    int32_t dwRestorePtType;
    int64_t llSequenceNumber;
    WCHAR szDescription[256];
} RESTOREPOINTINFOW;

typedef struct {
    int32_t nStatus;
    int64_t llSequenceNumber;
} STATEMGRSTATUS;
#pragma pack(pop)

static int restore_enabled;
static int64_t last_sequence;
static int64_t open_sequence;

uint32_t EnableSR(const WCHAR *drive)
{
    if (!drive || !*drive)
        return ERROR_INVALID_PARAMETER;
    restore_enabled = 1;
    return 0;
}

int32_t SRSetRestorePointW(const RESTOREPOINTINFOW *info, STATEMGRSTATUS *status)
{
    status->llSequenceNumber = 0;
    if (!restore_enabled) {
        status->nStatus = ERROR_SERVICE_DISABLED;
    } else if (info->dwEventType == BEGIN_SYSTEM_CHANGE && info->szDescription[0]) {
        open_sequence = status->llSequenceNumber = ++last_sequence;
        status->nStatus = 0;
    } else if (info->dwEventType == END_SYSTEM_CHANGE && open_sequence && info->llSequenceNumber == open_sequence) {
        status->llSequenceNumber = open_sequence;
        open_sequence = 0;
        status->nStatus = 0;
    } else {
        status->nStatus = ERROR_INVALID_DATA;
    }
    return status->nStatus == 0;
}

/* ---- wintrust ---- */

#define TRUST_E_NOSIGNATURE 0x800B0100u
#define TRUST_E_SUBJECT_FORM_UNKNOWN 0x800B0003u
#define WTD_CHOICE_FILE 1

typedef struct {
    uint32_t cbStruct;
    const WCHAR *pcwszFilePath;
    void *hFile;
    void *pgKnownSubject;
} WINTRUST_FILE_INFO;

typedef struct {
    uint32_t cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    uint32_t dwUIChoice;
    uint32_t fdwRevocationChecks;
    uint32_t dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
} WINTRUST_DATA;

/* A catalog is taken as signed when it is a DER SEQUENCE holding the PKCS #7 signedData OID. */
int32_t WinVerifyTrust(void *hwnd, const void *action, const WINTRUST_DATA *data)
{
    static const unsigned char signed_data[] = {0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02};
    char path[ID_LEN * 3];
    size_t length = 0;
    if (!data || data->dwUnionChoice != WTD_CHOICE_FILE || !data->pFile)
        return (int32_t)TRUST_E_SUBJECT_FORM_UNKNOWN;
    to_path(data->pFile->pcwszFilePath, path, sizeof path);
    unsigned char *bytes = read_file(path, &length);
    if (!bytes)
        return (int32_t)TRUST_E_SUBJECT_FORM_UNKNOWN;
    int trusted = length > 0 && bytes[0] == 0x30 && contains(bytes, length, signed_data, sizeof signed_data, 0);
    free(bytes);
    return trusted ? 0 : (int32_t)TRUST_E_NOSIGNATURE;
}

/* ---- newdev and cfgmgr32: a device table of hardware ids and their last install ---- */

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_NO_SUCH_DEVINST 0xE000020Bu
#define CR_SUCCESS 0
#define CR_INVALID_DEVNODE 0x05
#define CR_INVALID_DEVICE_ID 0x1E
#define DN_DRIVER_LOADED 0x00000002u
#define DN_STARTED 0x00000008u
#define DN_HAS_PROBLEM 0x00000400u
#define CM_PROB_FAILED_INSTALL 28

static struct { char id[ID_LEN]; int install_failed; } installs[MAX_DEVICES];
static int install_count;
static char devnodes[MAX_DEVICES][ID_LEN];
static int devnode_count = 1; /* devnode 1 is the root */

static void record_install(const char *hardware_id, int failed)
{
    int i = 0;
    while (i < install_count && strcasecmp(installs[i].id, hardware_id) != 0)
        i++;
    if (i == MAX_DEVICES)
        return;
    if (i == install_count)
        snprintf(installs[install_count++].id, ID_LEN, "%s", hardware_id);
    installs[i].install_failed = failed;
}

/* Installs when the INF names the hardware id. */
int32_t UpdateDriverForPlugAndPlayDevicesW(void *hwnd, const WCHAR *hardware_id, const WCHAR *inf_path, uint32_t flags, int32_t *reboot)
{
    char id[ID_LEN], path[ID_LEN * 3];
    size_t length = 0;
    narrow(hardware_id, id, sizeof id);
    to_path(inf_path, path, sizeof path);
    if (reboot)
        *reboot = 0;
    unsigned char *inf = read_file(path, &length);
    if (!inf) {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    int names = contains(inf, length, (const unsigned char *)id, strlen(id), 1);
    free(inf);
    record_install(id, !names);
    if (!names)
        errno = (int)ERROR_NO_SUCH_DEVINST;
    return names;
}

/* A null id is the root; a device instance id names its hardware id before the last '\'. */
uint32_t CM_Locate_DevNodeW(uint32_t *devinst, const WCHAR *device_id, uint32_t flags)
{
    char id[ID_LEN];
    *devinst = 0;
    if (!device_id || !*device_id) {
        *devinst = 1;
        return CR_SUCCESS;
    }
    narrow(device_id, id, sizeof id);
    if (!strchr(id, '\\'))
        return CR_INVALID_DEVICE_ID;
    for (int i = 1; i < devnode_count; i++)
        if (strcasecmp(devnodes[i], id) == 0) {
            *devinst = i + 1;
            return CR_SUCCESS;
        }
    if (devnode_count == MAX_DEVICES)
        return CR_INVALID_DEVICE_ID;
    snprintf(devnodes[devnode_count], ID_LEN, "%s", id);
    *devinst = ++devnode_count;
    return CR_SUCCESS;
}

uint32_t CM_Reenumerate_DevNode(uint32_t devinst, uint32_t flags)
{
    return devinst >= 1 && devinst <= (uint32_t)devnode_count ? CR_SUCCESS : CR_INVALID_DEVNODE;
}

/* A device whose last install failed reports CM_PROB_FAILED_INSTALL. */
uint32_t CM_Get_DevNode_Status(uint32_t *status, uint32_t *problem, uint32_t devinst, uint32_t flags)
{
    *status = DN_DRIVER_LOADED | DN_STARTED;
    *problem = 0;
    if (devinst < 1 || devinst > (uint32_t)devnode_count)
        return CR_INVALID_DEVNODE;
    if (devinst == 1)
        return CR_SUCCESS;
    char hardware_id[ID_LEN];
    snprintf(hardware_id, ID_LEN, "%s", devnodes[devinst - 1]);
    *strrchr(hardware_id, '\\') = 0;
    for (int i = 0; i < install_count; i++)
        if (strcasecmp(installs[i].id, hardware_id) == 0 && installs[i].install_failed) {
            *status = DN_HAS_PROBLEM;
            *problem = CM_PROB_FAILED_INSTALL;
        }
    return CR_SUCCESS;
}
