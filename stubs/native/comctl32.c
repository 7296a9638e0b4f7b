/* Stand-in for comctl32.dll's CreatePropertySheetPageW, built as libcomctl32.so. Like the real one it copies
 * the PROPSHEETPAGEW (dwSize bytes) and its title string; the copy is the page handle that the host reads. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define PSP_USETITLE 0x00000008

typedef struct
{
    uint32_t dwSize;
    uint32_t dwFlags;
    void *hInstance;
    void *pResource;
    void *hIcon;
    const uint16_t *pszTitle;
    void *pfnDlgProc;
    intptr_t lParam;
    void *pfnCallback;
} PROPSHEETPAGEW;

void *CreatePropertySheetPageW(const PROPSHEETPAGEW *psp)
{
    PROPSHEETPAGEW *page = malloc(psp->dwSize);
    if (!page)
        return 0;
    memcpy(page, psp, psp->dwSize);
    if ((psp->dwFlags & PSP_USETITLE) && psp->pszTitle)
    {
        size_t n = 0;
        while (psp->pszTitle[n])
            n++;
        uint16_t *title = malloc((n + 1) * sizeof(uint16_t));
        memcpy(title, psp->pszTitle, (n + 1) * sizeof(uint16_t));
        page->pszTitle = title;
    }
    return page;
}
