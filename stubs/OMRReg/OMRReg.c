/* Stands for OMRReg.dll, the OMR-card reader: the card's layout is a template .sub; a card image read gives one character per OMR group, in the template's order. */
#include <stdio.h>
#include <string.h>
#include "../RegDll/sheet.h"

typedef unsigned short u16;

static sub_model F = { .nextid = 1 };
static char res[4096];

int LoadFormFile(const u16 *file)
{
    char p[4096];
    wpath(file, p);
    return sub_load(&F, p);
}

/* 20299 when the card was read: each group's filled character, '.' for none, '*' for more than one */
int LoadOmrJpgFile(const u16 *file)
{
    char p[4096], s[64];
    image im;
    int i, n = 0, unsure = 0;
    wpath(file, p);
    res[0] = 0;
    if (F.npage == 0 || img_load(p, &im) < 0) return -1;
    if (im.w != F.page[0].w || im.h != F.page[0].h) { img_free(&im); return -2; }
    for (i = 0; i < F.nblock && n < (int)sizeof res - 1; i++)
        if (F.block[i].type == SUB_OMR_INFO && F.block[i].page == F.page[0].id)
            res[n++] = omr_read(&F, F.block[i].id, &im, NULL, s, sizeof s, &unsure) > 1 ? '*' : s[0];
    res[n] = 0;
    img_free(&im);
    return 20299;
}

/* the last card's characters, as UTF-16 into the caller's buffer */
int GetOmrResultA(u16 *out)
{
    int i;
    for (i = 0; res[i]; i++) out[i] = (unsigned char)res[i];
    out[i] = 0;
    return i;
}
