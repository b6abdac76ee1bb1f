/* Stand-in for the Windows user32.dll entry points the project calls via DllImport
 * (PostMessage, SendMessage, SendMessageTimeout, RegisterWindowMessage). There are no
 * native windows here, so messages are accepted and dropped; registered message ids
 * are derived from a hash of the name, stable within and across processes. */
#include <stdint.h>
#include <stddef.h>

/* BOOL PostMessage(HWND, UINT, WPARAM, LPARAM): nothing to deliver to; report success. */
int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 1;
}

/* LRESULT SendMessage(HWND, UINT, WPARAM, LPARAM): no receiver, result 0. */
void *SendMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return NULL;
}

/* LRESULT SendMessageTimeout(...): broadcast accepted, reply 0, nonzero return = success. */
void *SendMessageTimeout(void *hwnd, uint32_t msg, uintptr_t wparam, void *lparam,
                         uint32_t flags, uint32_t timeout, uintptr_t *result)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam; (void)flags; (void)timeout;
    if (result) *result = 0;
    return (void *)(uintptr_t)1;
}

/* UINT RegisterWindowMessage(LPCSTR): 0xC000 + FNV-1a(name) mod 0x4000; 0 for no name.
 * Windows compares names case-insensitively, so ASCII letters are folded first. */
int RegisterWindowMessage(const char *name)
{
    uint32_t h = 2166136261u;
    if (!name || !*name) return 0;
    for (const unsigned char *p = (const unsigned char *)name; *p; p++) {
        unsigned c = *p;
        if (c >= 'a' && c <= 'z') c -= 32;
        h = (h ^ c) * 16777619u;
    }
    return (int)(0xC000 + (h % 0x4000));
}
