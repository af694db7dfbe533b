/*
 * Stand-in for the user32.dll functions that ParallelsService P/Invokes to bring the Parallels
 * client's logon window to the front. Built with gcc as libuser32.so beside JallaTia.exe, where
 * Mono looks for "user32.dll". This machine's processes have no Windows windows: EnumWindows
 * enumerates none and returns TRUE, and the per-window functions find nothing to act on.
 */
#include <stddef.h>
#include <stdint.h>

typedef int (*EnumWindowsProc)(void *window, intptr_t parameter);

int EnumWindows(EnumWindowsProc callback, intptr_t parameter)
{
    (void)callback;
    (void)parameter;
    return 1;
}

uint32_t GetWindowThreadProcessId(void *window, uint32_t *processId)
{
    (void)window;
    if (processId != NULL)
        *processId = 0;
    return 0;
}

int GetWindowTextLength(void *window)
{
    (void)window;
    return 0;
}

int GetWindowText(void *window, uint16_t *text, int maxCount)
{
    (void)window;
    if (text != NULL && maxCount > 0)
        text[0] = 0;
    return 0;
}

int SetForegroundWindow(void *window)
{
    (void)window;
    return 0;
}

int SetWindowPos(void *window, void *insertAfter, int x, int y, int cx, int cy, unsigned int flags)
{
    (void)window; (void)insertAfter; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    return 0;
}
