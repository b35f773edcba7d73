/* Stands for NewFormat_zsysb.dll, the template reader behind ReadSubFormatForJson: the .sub that FormatDef's template store writes, read through its reader. */
#include <stdio.h>
#include <string.h>
#include "../NewFormat_def/subfile.h"

typedef unsigned char u8;
typedef unsigned short u16;

static sub_model M = { .nextid = 1 };

static sub_block *typed(u16 id, u8 type)
{
    sub_block *b = sub_find(&M, id);
    return b && b->type == type ? b : NULL;
}

void InitDll(void) { sub_clear(&M); }
int ReadSubFile(const char *path) { return sub_load(&M, path); }
int GetNextSubId(int index) { return index >= 0 && index < M.nsub ? M.sub[index].id : 0; }
int GetSubSheetCnt(u8 sub) { return sub >= 1 && sub <= M.nsub ? M.sub[sub - 1].sheets : -1; }

int GetNextPageId(u8 sub, int index)
{
    int i;
    for (i = 0; i < M.npage; i++)
        if (M.page[i].sub == sub && index-- == 0) return M.page[i].id;
    return 0;
}

int GetPageWH(int pageid, int *w, int *h, int *dpi)
{
    sub_page *g = sub_page_find(&M, pageid & 255);
    if (!g) return -1;
    *w = g->w; *h = g->h; *dpi = g->dpi;
    return 1;
}

int GetPageNumberByPageId(u8 pageid) { sub_page *g = sub_page_find(&M, pageid); return g ? g->number : -1; }

int GetImgByPageId(u8 pageid, u8 *buf)
{
    sub_page *g = sub_page_find(&M, pageid);
    if (!g) return -1;
    memcpy(buf, g->img, g->imglen);
    return g->imglen;
}

/* the page's blocks in creation order, OMR points left out (they belong to their OMR block) */
int GetNextBlockId(int index, u8 pageid, u8 *type)
{
    int i;
    for (i = 0; i < M.nblock; i++)
        if (M.block[i].page == pageid && M.block[i].type != SUB_OMR_POINT && index-- == 0) { *type = M.block[i].type; return M.block[i].id; }
    return 0;
}

int GetUsedByOmrinfoId(int id) { sub_block *b = typed(id, SUB_OMR_INFO); return b ? b->used : -1; }
int GetOmrSelType(u16 id) { sub_block *b = typed(id, SUB_OMR_INFO); return b ? b->seltype : -1; }

int GetNextOmrPointId(u16 omr, int index)
{
    int i;
    for (i = 0; i < M.nblock; i++)
        if (M.block[i].type == SUB_OMR_POINT && M.block[i].parent == omr && index-- == 0) return M.block[i].id;
    return 0;
}

/* ch is a C# ref char, which Mono passes as 2 bytes */
int GetOmrPointInfo(u16 id, int *x, int *y, u16 *ch)
{
    sub_block *b = typed(id, SUB_OMR_POINT);
    if (!b) return -1;
    *x = b->cx; *y = b->cy; *ch = b->ch;
    return 1;
}

int GetBlockPos(u16 id, int *x1, int *y1, int *x2, int *y2)
{
    sub_block *b = sub_find(&M, id);
    if (!b) return -1;
    *x1 = b->x1; *y1 = b->y1; *x2 = b->x2; *y2 = b->y2;
    return 1;
}

int GetOmrScore(u16 id, char *s, double *mf, double *bc)
{
    sub_block *b = typed(id, SUB_OMR_INFO);
    s[0] = 0;
    if (!b || !b->score) return -1;
    strcpy(s, b->score);
    *mf = b->mf; *bc = b->bc;
    return strlen(s);
}

int Save_File(const char *path, const u8 *buf, int len)
{
    char p[4096];
    FILE *f;
    sub_path(p, path);
    if (len < 0 || !(f = fopen(p, "wb"))) return -1;
    len = fwrite(buf, 1, len, f);
    return fclose(f) == 0 ? len : -1;
}
