/*
 * Stand-in for WinINet (wininet.dll), which is part of Windows: only InternetSetOptionW and
 * InternetQueryOptionW for INTERNET_OPTION_PER_CONNECTION_OPTION. It keeps the connection flags
 * and the proxy server it is given in memory and hands them back on a query; any other option
 * fails. Strings are UTF-16, as WinINet's W functions take them; a queried string is allocated
 * with malloc and the caller frees it.
 * Build: gcc -shared -fPIC -o libwininet.so wininet.c
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define INTERNET_OPTION_PER_CONNECTION_OPTION 75
#define INTERNET_PER_CONN_FLAGS 1
#define INTERNET_PER_CONN_PROXY_SERVER 2
#define PROXY_TYPE_DIRECT 1

typedef struct {
    uint32_t dwOption;
    union {
        uint32_t dwValue;
        uint16_t *pszValue;
        struct { uint32_t dwLowDateTime, dwHighDateTime; } ftValue;
    } Value;
} INTERNET_PER_CONN_OPTIONW;

typedef struct {
    uint32_t dwSize;
    uint16_t *pszConnection;
    uint32_t dwOptionCount;
    uint32_t dwOptionError;
    INTERNET_PER_CONN_OPTIONW *pOptions;
} INTERNET_PER_CONN_OPTION_LISTW;

static uint32_t flags = PROXY_TYPE_DIRECT;
static uint16_t *proxyServer = NULL;

static uint16_t *copyString(const uint16_t *s)
{
    size_t n = 0;
    uint16_t *copy;
    if (s == NULL) return NULL;
    while (s[n] != 0) n++;
    copy = malloc((n + 1) * sizeof(uint16_t));
    if (copy != NULL) memcpy(copy, s, (n + 1) * sizeof(uint16_t));
    return copy;
}

static INTERNET_PER_CONN_OPTION_LISTW *optionList(uint32_t option, void *buffer)
{
    if (option != INTERNET_OPTION_PER_CONNECTION_OPTION || buffer == NULL) return NULL;
    return (INTERNET_PER_CONN_OPTION_LISTW *)buffer;
}

int InternetSetOptionW(void *hInternet, uint32_t dwOption, void *lpBuffer, uint32_t dwBufferLength)
{
    INTERNET_PER_CONN_OPTION_LISTW *list = optionList(dwOption, lpBuffer);
    uint32_t i;
    (void)hInternet;
    (void)dwBufferLength;
    if (list == NULL) return 0;
    for (i = 0; i < list->dwOptionCount; i++) {
        INTERNET_PER_CONN_OPTIONW *o = &list->pOptions[i];
        if (o->dwOption == INTERNET_PER_CONN_FLAGS) {
            flags = o->Value.dwValue;
        } else if (o->dwOption == INTERNET_PER_CONN_PROXY_SERVER) {
            free(proxyServer);
            proxyServer = copyString(o->Value.pszValue);
        } else {
            list->dwOptionError = i;
            return 0;
        }
    }
    return 1;
}

int InternetQueryOptionW(void *hInternet, uint32_t dwOption, void *lpBuffer, uint32_t *lpdwBufferLength)
{
    INTERNET_PER_CONN_OPTION_LISTW *list = optionList(dwOption, lpBuffer);
    uint32_t i;
    (void)hInternet;
    (void)lpdwBufferLength;
    if (list == NULL) return 0;
    for (i = 0; i < list->dwOptionCount; i++) {
        INTERNET_PER_CONN_OPTIONW *o = &list->pOptions[i];
        if (o->dwOption == INTERNET_PER_CONN_FLAGS) {
            o->Value.dwValue = flags;
        } else if (o->dwOption == INTERNET_PER_CONN_PROXY_SERVER) {
            o->Value.pszValue = copyString(proxyServer);
        } else {
            list->dwOptionError = i;
            return 0;
        }
    }
    return 1;
}
