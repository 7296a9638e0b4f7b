/* Stand-in for the user32.dll functions that PropertySheetBase and the example host import (SetParent,
 * GetParent, SetWindowLong, SendMessage), built as libuser32.so. A small window table keeps each window's
 * parent and window longs; SendMessage calls the window procedure set with SetWindowLong(GWL_WNDPROC). */
#include <stdint.h>

#define GWL_WNDPROC (-4)
#define PARENT_SLOT (-1000) /* private slot for the parent window */
#define MAX_SLOTS 256

typedef intptr_t (*WNDPROC)(void *hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam);

static struct { void *hWnd; int index; intptr_t value; } slots[MAX_SLOTS];
static int used;

static intptr_t *slot(void *hWnd, int index, int create)
{
    for (int i = 0; i < used; i++)
        if (slots[i].hWnd == hWnd && slots[i].index == index)
            return &slots[i].value;
    if (!create || used == MAX_SLOTS)
        return 0;
    slots[used].hWnd = hWnd;
    slots[used].index = index;
    slots[used].value = 0;
    return &slots[used++].value;
}

static intptr_t set(void *hWnd, int index, intptr_t value)
{
    intptr_t *p = slot(hWnd, index, 1), old = 0;
    if (p) { old = *p; *p = value; }
    return old;
}

static intptr_t get(void *hWnd, int index)
{
    intptr_t *p = slot(hWnd, index, 0);
    return p ? *p : 0;
}

void *SetParent(void *hWndChild, void *hWndNewParent)
{
    return (void *)set(hWndChild, PARENT_SLOT, (intptr_t)hWndNewParent);
}

void *GetParent(void *hWnd)
{
    return (void *)get(hWnd, PARENT_SLOT);
}

/* A window long is 32 bits; only the window procedure keeps a whole pointer (SetWindowLongPtr's job on Win64). */
intptr_t SetWindowLong(void *hWnd, int nIndex, intptr_t dwNewLong)
{
    return set(hWnd, nIndex, nIndex == GWL_WNDPROC ? dwNewLong : (int32_t)dwNewLong);
}

intptr_t SendMessage(void *hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    WNDPROC proc = (WNDPROC)get(hWnd, GWL_WNDPROC);
    return proc ? proc(hWnd, msg, wParam, lParam) : 0;
}
