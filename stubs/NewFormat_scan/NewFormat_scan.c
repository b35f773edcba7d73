/* Stands for NewFormat_scan.dll, the scanning client's template reader: the .sub that FormatDef's template store writes, read through its reader. */
#include <stdio.h>
#include <string.h>
#include "../NewFormat_def/subfile.h"

typedef unsigned char u8;
typedef unsigned short u16;

static sub_model M = { .nextid = 1 };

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

int GetImgByPageId(u8 pageid, u8 *buf)
{
    sub_page *g = sub_page_find(&M, pageid);
    if (!g) return -1;
    memcpy(buf, g->img, g->imglen);
    return g->imglen;
}

int GetPageNumberByPageId(u8 pageid) { sub_page *g = sub_page_find(&M, pageid); return g ? g->number : -1; }
int GetSubIdByPageId(int pageid) { sub_page *g = sub_page_find(&M, pageid); return g ? g->sub : -1; }

int GetNextBlockId(int index, u8 pageid, u8 *type)
{
    int i;
    for (i = 0; i < M.nblock; i++)
        if (M.block[i].page == pageid && M.block[i].type != SUB_OMR_POINT && index-- == 0) { *type = M.block[i].type; return M.block[i].id; }
    return 0;
}

/* the other face of the same sheet */
int GetNeighborByPageId(int pageid)
{
    sub_page *g = sub_page_find(&M, pageid);
    int i;
    for (i = 0; g && i < M.npage; i++)
        if (M.page[i].sub == g->sub && M.page[i].sheet == g->sheet && M.page[i].id != g->id) return M.page[i].id;
    return -1;
}

/* 1 when the page carries the candidate number: key OMR, a code used for it, or an OCR number */
int HaveKeyInPage(int pageid)
{
    int i;
    for (i = 0; i < M.nblock; i++) {
        sub_block *b = &M.block[i];
        if (b->page == pageid && ((b->type == SUB_OMR_INFO && b->used == 3) || (b->type == SUB_CODE && b->used != 2) || (b->type == SUB_OCR && b->used == 0)))
            return 1;
    }
    return 0;
}

int GetCodeInfo(u16 id, u8 *type, u8 *used, u8 *begin, u8 *end)
{
    sub_block *b = sub_find(&M, id);
    if (!b || b->type != SUB_CODE) return -1;
    *type = b->seltype; *used = b->used; *begin = b->begin; *end = b->end;
    return 1;
}

int GetUsedByOmrinfoId(int id) { sub_block *b = sub_find(&M, id); return b && b->type == SUB_OMR_INFO ? b->used : -1; }

int GetOcrInfoA(u16 id, u8 *regcnt, u8 *used, u8 *score)
{
    sub_block *b = sub_find(&M, id);
    if (!b || b->type != SUB_OCR) return -1;
    *regcnt = b->regcnt; *used = b->used; *score = b->val;
    return 1;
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
