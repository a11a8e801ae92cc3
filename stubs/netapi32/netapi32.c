/* Stand-in for Windows' netapi32.dll network browser, which these machines lack: NetServerEnum
 * for SQL servers asks the SQL Server Browser on this machine (an SSRP broadcast request to
 * 127.0.0.1, UDP 1434) which servers there are, and NetApiBufferFree frees what it returned. */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define SV_TYPE_SQLSERVER 0x00000004
#define MAX_SERVERS 64
#define NAME_LENGTH 256

typedef struct {
    uint32_t sv101_platform_id;
    uint16_t *sv101_name;
    uint32_t sv101_version_major;
    uint32_t sv101_version_minor;
    uint32_t sv101_type;
    uint16_t *sv101_comment;
} SERVER_INFO_101;

/* Adds each "ServerName;NAME;" of an SSRP answer to names, once. */
static int add_names(const char *answer, char names[][NAME_LENGTH], int count)
{
    const char *p = answer;
    while ((p = strstr(p, "ServerName;")) != NULL && count < MAX_SERVERS) {
        p += strlen("ServerName;");
        const char *end = strchr(p, ';');
        size_t length = end ? (size_t)(end - p) : strlen(p);
        if (length >= NAME_LENGTH)
            length = NAME_LENGTH - 1;
        char name[NAME_LENGTH];
        memcpy(name, p, length);
        name[length] = '\0';
        int known = 0;
        for (int i = 0; i < count; i++)
            known |= strcmp(names[i], name) == 0;
        if (!known)
            strcpy(names[count++], name);
    }
    return count;
}

static int browse(char names[][NAME_LENGTH])
{
    int count = 0;
    int s = socket(AF_INET, SOCK_DGRAM, 0);
    if (s < 0)
        return 0;
    struct timeval timeout = { 1, 0 };
    setsockopt(s, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    struct sockaddr_in browser = { 0 };
    browser.sin_family = AF_INET;
    browser.sin_port = htons(1434);
    browser.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    unsigned char request = 0x02;
    if (sendto(s, &request, 1, 0, (struct sockaddr *)&browser, sizeof browser) == 1) {
        char answer[65536];
        ssize_t n;
        while ((n = recv(s, answer, sizeof answer - 1, 0)) > 3) {
            answer[n] = '\0';
            if ((unsigned char)answer[0] == 0x05)
                count = add_names(answer + 3, names, count);
        }
    }
    close(s);
    return count;
}

int NetServerEnum(const uint16_t *servername, int level, void **bufptr, int prefmaxlen,
                  int *entriesread, int *totalentries, uint32_t servertype,
                  const uint16_t *domain, int *resume_handle)
{
    char names[MAX_SERVERS][NAME_LENGTH];
    int count = (servertype & SV_TYPE_SQLSERVER) ? browse(names) : 0;

    /* One block: the entries, then their UTF-16 names. */
    size_t size = count * sizeof(SERVER_INFO_101);
    for (int i = 0; i < count; i++)
        size += (strlen(names[i]) + 1) * sizeof(uint16_t);
    char *block = count ? calloc(1, size) : NULL;
    SERVER_INFO_101 *info = (SERVER_INFO_101 *)block;
    uint16_t *text = (uint16_t *)(block + count * sizeof(SERVER_INFO_101));
    for (int i = 0; i < count; i++) {
        info[i].sv101_platform_id = 500;
        info[i].sv101_type = SV_TYPE_SQLSERVER;
        info[i].sv101_name = text;
        for (const char *c = names[i]; *c; c++)
            *text++ = (unsigned char)*c;
        *text++ = 0;
    }
    *bufptr = block;
    *entriesread = count;
    *totalentries = count;
    if (resume_handle)
        *resume_handle = 0;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
