/* Stand-in for Windows rasapi32 (Remote Access Service) for this project, so that
 * JALNERO.Network.WinRAS (DFWinRASi.cs) runs under Mono on Linux x64 without a RAS device.
 * It exports the six entry points DFWinRASi.cs imports, with the struct layouts Mono marshals
 * there (CharSet.Auto = 1-byte chars). Nothing is dialled: the phonebook is the file named by
 * the environment variable NFC_RAS_PHONEBOOK (one entry name per line), RasDial of a listed
 * entry marks it connected (RASCS_Connected) until RasHangUp.
 * Build (run by Tests/run.sh; 002's csproj copies the library beside the assemblies):
 *   gcc -shared -fPIC -O2 -Wall -o stubs/rasapi32/librasapi32.so stubs/rasapi32/rasapi32.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RAS_MaxEntryName 256
#define MAX_CONN 256 /* also the most phonebook entries read */
#define RASCS_Connected 0x2000
#define ERROR_INVALID_HANDLE 6
#define ERROR_BUFFER_TOO_SMALL 603
#define ERROR_CANNOT_OPEN_PHONEBOOK 621
#define ERROR_CANNOT_FIND_PHONEBOOK_ENTRY 623

/* Text fields as DFWinRASi.cs sizes them: entry name, user, password 257; device type 17;
 * device name, phone numbers 129; phonebook 260; domain 16. */
typedef struct { int32_t dwSize; char szEntryName[RAS_MaxEntryName + 1]; } RASENTRYNAME;
typedef struct {
    int32_t dwSize; void *hrasconn; char szEntryName[RAS_MaxEntryName + 1];
    char szDeviceType[17], szDeviceName[129], szPhonebook[260]; int32_t dwSubEntry;
} RASCONN;
typedef struct {
    int32_t dwSize, rasconnstate, dwError; char szDeviceType[17], szDeviceName[129], szPhoneNumber[129];
} RASCONNSTATUS;
typedef struct {
    uint32_t dwSize; char szEntryName[RAS_MaxEntryName + 1];
    char szPhoneNumber[129], szCallbackNumber[129], szUserName[257], szPassword[257], szDomain[16];
    uint32_t dwSubEntry;
    void *dwCallbackId; uint32_t dwIfIndex;
} RASDIALPARAMS;
_Static_assert(sizeof(RASENTRYNAME) == 264 && sizeof(RASCONN) == 688 && sizeof(RASCONNSTATUS) == 288
               && sizeof(RASDIALPARAMS) == 1072, "sizes as Mono marshals the DFWinRASi.cs structs");

/* Connected entries (the handle of slot i is i + 1) and the phonebook as last read. */
static char conn[MAX_CONN][RAS_MaxEntryName + 1], names[MAX_CONN][RAS_MaxEntryName + 1];

/* Reads the phonebook into names; returns the count, or -1 if the file can't be read. */
static int read_phonebook(void)
{
    const char *path = getenv("NFC_RAS_PHONEBOOK");
    char line[1024]; int n = 0;
    if (!path || !*path) return 0;
    FILE *f = fopen(path, "r");
    if (!f) return -1;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        line[RAS_MaxEntryName] = 0;   /* longer names are cut to the RAS limit */
        if (*line && n < MAX_CONN) memcpy(names[n++], line, RAS_MaxEntryName + 1);
    }
    fclose(f);
    return n;
}

/* Buffer-size protocol: *lpcb gets the bytes needed; true if buf is missing or smaller. */
static int too_small(const void *buf, int32_t *lpcb, int need)
{
    int small = !buf || *lpcb < need;
    *lpcb = need;
    return small;
}

int RasEnumEntries(const void *reserved, const void *phonebook, RASENTRYNAME *buf, int32_t *lpcb, int32_t *count)
{
    int n = read_phonebook();
    if (n < 0) return ERROR_CANNOT_OPEN_PHONEBOOK;
    *count = n;
    if (too_small(buf, lpcb, n * sizeof(RASENTRYNAME))) return ERROR_BUFFER_TOO_SMALL;
    for (int i = 0; i < n; i++) {
        buf[i].dwSize = sizeof(RASENTRYNAME);
        strcpy(buf[i].szEntryName, names[i]);
    }
    return 0;
}

int RasGetErrorString(int err, char *text, int size)
{
    const char *s;
    switch (err) {
    case ERROR_INVALID_HANDLE: s = "The handle is invalid."; break;
    case ERROR_BUFFER_TOO_SMALL: s = "The buffer is too small."; break;
    case ERROR_CANNOT_OPEN_PHONEBOOK: s = "The phone book file (NFC_RAS_PHONEBOOK) could not be opened."; break;
    case ERROR_CANNOT_FIND_PHONEBOOK_ENTRY: s = "The phone book entry for this connection could not be found."; break;
    default: s = "Unknown RAS error.";
    }
    if (!text || size < 1) return ERROR_BUFFER_TOO_SMALL;
    snprintf(text, size, "%s", s);
    return 0;
}

int RasEnumConnections(RASCONN *buf, int32_t *lpcb, int32_t *count)
{
    int n = 0;
    for (int i = 0; i < MAX_CONN; i++) n += conn[i][0] != 0;
    *count = n;
    if (too_small(buf, lpcb, n * sizeof(RASCONN))) return ERROR_BUFFER_TOO_SMALL;
    for (int i = 0, k = 0; i < MAX_CONN; i++) {
        if (!conn[i][0]) continue;
        memset(&buf[k], 0, sizeof(RASCONN));
        buf[k].dwSize = sizeof(RASCONN);
        buf[k].hrasconn = (void *)(intptr_t)(i + 1);
        strcpy(buf[k].szEntryName, conn[i]);
        k++;
    }
    return 0;
}

static int slot(void *h)
{
    intptr_t i = (intptr_t)h - 1;
    return i >= 0 && i < MAX_CONN && conn[i][0] ? (int)i : -1;
}

int RasGetConnectStatus(void *h, RASCONNSTATUS *st)
{
    if (slot(h) < 0) return ERROR_INVALID_HANDLE;
    st->rasconnstate = RASCS_Connected; st->dwError = 0;
    return 0;
}

int RasDial(void *ext, const void *phonebook, RASDIALPARAMS *p, uint32_t notifierType, void *notifier, void **h)
{
    int n = read_phonebook(), i, free_i = -1;
    if (n < 0) return ERROR_CANNOT_OPEN_PHONEBOOK;
    for (i = 0; i < n && strcmp(names[i], p->szEntryName); i++) ;
    if (i == n) return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    for (i = MAX_CONN - 1; i >= 0; i--) {
        if (!strcmp(conn[i], p->szEntryName)) break;   /* already connected: same handle */
        if (!conn[i][0]) free_i = i;
    }
    if (i < 0 && (i = free_i) < 0) return ERROR_BUFFER_TOO_SMALL;
    strcpy(conn[i], p->szEntryName);
    *h = (void *)(intptr_t)(i + 1);
    return 0;
}

unsigned int RasHangUp(void *h)
{
    int i = slot(h);
    if (i < 0) return ERROR_INVALID_HANDLE;
    conn[i][0] = 0;
    return 0;
}
