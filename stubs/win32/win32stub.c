/*
 * Plain stand-in for Windows' user32.dll and shell32.dll, which this machine lacks.
 * It exports only the functions galroTia imports, and each does the plainest harmless
 * thing: no icon is found, no message is sent, no window is found, and the window state is
 * only remembered: IsZoomed tells whether ShowWindow last maximised the window.
 * AnimateWindow animates nothing but takes its time, as Windows' does.
 * galroTia.exe.config maps both DLL names to this library for Mono.
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

/* shell32 */
void *ExtractIconEx(const void *file, int index, void **large, void **small, unsigned n)
{
    if (large) *large = 0;
    if (small) *small = 0;
    return 0;
}

/* user32: icons and windows */
int DestroyIcon(void *icon) { return 1; }
int ShowScrollBar(void *hwnd, int bar, int show) { return 1; }
void *GetForegroundWindow(void) { return 0; }
int SetForegroundWindow(void *hwnd) { return 0; }
int ShowWindowAsync(void *hwnd, int cmd) { return 0; }
int IsIconic(void *hwnd) { return 0; }

/* galroTia maximises one window: ShowWindow 3 maximises it, 1 (show normal) undoes that */
static void *zoomed;

int ShowWindow(void *hwnd, int cmd)
{
    if (cmd == 3)
    {
        zoomed = hwnd;
    }
    else if (cmd == 1 && hwnd == zoomed)
    {
        zoomed = 0;
    }
    return 0;
}

int IsZoomed(void *hwnd) { return hwnd != 0 && hwnd == zoomed; }
int AnimateWindow(void *hwnd, int time, int flags)
{
    usleep(time * 1000);
    return 1;
}
void *SetFocus(void *hwnd) { return 0; }
void *GetWindowThreadProcessId(void *hwnd, void *pid) { return 0; }
void *FindWindowEx(void *parent, void *child, const void *cls, const void *name) { return 0; }
int EnumWindows(void *proc, intptr_t lparam) { return 0; }
int GetClassName(void *hwnd, void *buf, int max) { return 0; }
int GetWindowLong(void *hwnd, int index) { return 0; }
intptr_t SetWindowLong(void *hwnd, int index, int value) { return 0; }

int GetCursorPos(POINT *pt)
{
    pt->x = 0;
    pt->y = 0;
    return 0;
}

/* user32: messages are not delivered */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(void *hwnd, int msg, intptr_t wparam, intptr_t lparam) { return 0; }

/* user32: device contexts and rectangles */
void *GetDC(void *hwnd) { return 0; }
void *GetWindowDC(void *hwnd) { return 0; }
int ReleaseDC(void *hwnd, void *hdc) { return 1; }
int AdjustWindowRectEx(RECT *rect, int style, int menu, int exstyle) { return 1; }

int GetClientRect(void *hwnd, RECT *rect)
{
    memset(rect, 0, sizeof(RECT));
    return 0;
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    memset(rect, 0, sizeof(RECT));
    return 0;
}

int OffsetRect(RECT *rect, int dx, int dy)
{
    rect->left += dx;
    rect->right += dx;
    rect->top += dy;
    rect->bottom += dy;
    return 1;
}
