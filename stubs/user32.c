/*
 * Stand-in for USER32.dll's PostMessageA. There are no windows here: it prints the message it
 * would post, one line on standard output, and reports success.
 */
#include <stdio.h>

int PostMessageA(void *hwnd, unsigned int msg, unsigned int wparam, int lparam)
{
    printf("PostMessageA hwnd=%ld msg=%u wParam=%u lParam=%d\n", (long)hwnd, msg, wparam, lparam);
    fflush(stdout);
    return 1;
}
