/* Stands in for NewFormat_def.dll, the template store of the format editor: one in-memory template, saved and read as a .sub file. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "subfile.h"

typedef unsigned char u8;
typedef unsigned short u16;

static sub_model M = { .nextid = 1 };

void InitDll(void) { sub_clear(&M); }

/* ---- subjects and pages ---- */

int AddSub(const char *code, const char *name, u8 sheet, u8 ftype)
{
    sub_subject *s;
    if (M.nsub >= 32) return -1;
    s = &M.sub[M.nsub];
    s->id = M.nsub + 1;
    snprintf(s->code, sizeof s->code, "%s", code ? code : "");
    snprintf(s->name, sizeof s->name, "%s", name ? name : "");
    s->sheets = sheet;
    s->ftype = ftype;
    return ++M.nsub;
}

static sub_subject *subj(int id) { return id >= 1 && id <= M.nsub ? &M.sub[id - 1] : NULL; }

int GetNextSubId(int index) { return index >= 0 && index < M.nsub ? M.sub[index].id : 0; }

int GetSubKm(u8 sub, char *code, char *name)
{
    sub_subject *s = subj(sub);
    if (!s) return -1;
    strcpy(code, s->code);
    strcpy(name, s->name);
    return 1;
}

int GetSubSheetCnt(u8 sub) { sub_subject *s = subj(sub); return s ? s->sheets : -1; }

int AddPage(u8 sub, u8 sheet, u8 face, u8 number)
{
    sub_page *g;
    if (!subj(sub) || M.npage >= 255) return -1;
    g = &M.page[M.npage];
    memset(g, 0, sizeof *g);
    g->id = M.npage + 1;
    g->sub = sub; g->sheet = sheet; g->face = face; g->number = number;
    return ++M.npage;
}

int GetNextPageId(u8 sub, int index)
{
    int i;
    for (i = 0; i < M.npage; i++)
        if (M.page[i].sub == sub && index-- == 0) return M.page[i].id;
    return 0;
}

int AddImg(u8 pageid, int dpi, const u8 *buf, int len, u8 type, int h, int w)
{
    sub_page *g = sub_page_find(&M, pageid);
    if (!g || len < 0) return -1;
    free(g->img);
    g->img = malloc(len > 0 ? len : 1);
    memcpy(g->img, buf, len);
    g->imglen = len; g->dpi = dpi; g->imgtype = type; g->h = h; g->w = w;
    return 1;
}

int GetImgByPageId(u8 pageid, u8 *buf)
{
    sub_page *g = sub_page_find(&M, pageid);
    if (!g) return -1;
    memcpy(buf, g->img, g->imglen);
    return g->imglen;
}

int GetPageWH(int pageid, int *w, int *h, int *dpi)
{
    sub_page *g = sub_page_find(&M, pageid & 255);
    if (!g) return -1;
    *w = g->w; *h = g->h; *dpi = g->dpi;
    return 1;
}

int GetPageInfoByPageId(u8 pageid, u8 *sheet, u8 *face)
{
    sub_page *g = sub_page_find(&M, pageid);
    if (!g) return -1;
    *sheet = g->sheet; *face = g->face;
    return 1;
}

int GetPageNumberByPageId(u8 pageid) { sub_page *g = sub_page_find(&M, pageid); return g ? g->number : -1; }

/* ---- blocks ---- */

static sub_block *add_block(int page, u8 type, int x1, int y1, int x2, int y2)
{
    sub_block *b;
    if (!sub_page_find(&M, page) || M.nextid == 0) return NULL;
    if (M.nblock == M.cap) {
        M.cap = M.cap ? M.cap * 2 : 256;
        M.block = realloc(M.block, M.cap * sizeof(sub_block));
    }
    b = &M.block[M.nblock++];
    memset(b, 0, sizeof *b);
    b->id = M.nextid++;
    b->type = type; b->page = page;
    b->x1 = x1; b->y1 = y1; b->x2 = x2; b->y2 = y2;
    return b;
}

static sub_block *typed(u16 id, u8 type)
{
    sub_block *b = sub_find(&M, id);
    return b && b->type == type ? b : NULL;
}

/* index-th block of a type whose key (page or owner) matches, in creation order */
static int next_of(u8 type, int key, int index)
{
    int i;
    for (i = 0; i < M.nblock; i++) {
        sub_block *b = &M.block[i];
        if (b->type == type && (type == SUB_OMR_POINT ? b->parent : b->page) == key && index-- == 0) return b->id;
    }
    return 0;
}

int GetNextBlockId(int index, u8 pageid, u8 *type)
{
    int i;
    for (i = 0; i < M.nblock; i++)
        if (M.block[i].page == pageid && index-- == 0) { *type = M.block[i].type; return M.block[i].id; }
    return 0;
}

int GetBlockPos(u16 id, int *x1, int *y1, int *x2, int *y2)
{
    sub_block *b = sub_find(&M, id);
    if (!b) return -1;
    *x1 = b->x1; *y1 = b->y1; *x2 = b->x2; *y2 = b->y2;
    return 1;
}

int SetBlockPos(u16 id, int x1, int y1, int x2, int y2)
{
    sub_block *b = sub_find(&M, id);
    if (!b) return -1;
    b->x1 = x1; b->y1 = y1; b->x2 = x2; b->y2 = y2;
    return 1;
}

static void remove_at(int i)
{
    free(M.block[i].score);
    memmove(&M.block[i], &M.block[i + 1], (M.nblock - i - 1) * sizeof(sub_block));
    M.nblock--;
}

int DeletBlock(u16 id)
{
    int i, found = -1;
    for (i = M.nblock - 1; i >= 0; i--) {
        if (M.block[i].id == id) found = i;
        else if (M.block[i].type == SUB_OMR_POINT && M.block[i].parent == id) { remove_at(i); if (found > i) found--; }
    }
    if (found < 0) return -1;
    remove_at(found);
    return 1;
}

/* OMR groups and their points */
int AddOmrInfo(u8 page, u8 used, u8 sel)
{
    sub_block *b = add_block(page, SUB_OMR_INFO, 0, 0, 0, 0);
    if (!b) return -1;
    b->used = used; b->seltype = sel;
    return b->id;
}

int SetOmrInfo(u16 id, u8 used, u8 sel)
{
    sub_block *b = typed(id, SUB_OMR_INFO);
    if (!b) return -1;
    b->used = used; b->seltype = sel;
    return 1;
}

int GetUsedByOmrinfoId(u16 id) { sub_block *b = typed(id, SUB_OMR_INFO); return b ? b->used : -1; }
int GetOmrSelType(u16 id) { sub_block *b = typed(id, SUB_OMR_INFO); return b ? b->seltype : -1; }
int GetNextOmrId(u8 page, int index) { return next_of(SUB_OMR_INFO, page, index); }

int AddOmrScore(u16 id, const char *s, double mf, double bc)
{
    sub_block *b = typed(id, SUB_OMR_INFO);
    if (!b) return -1;
    free(b->score);
    b->score = strdup(s ? s : "");
    b->mf = mf; b->bc = bc;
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

int AddOmrPoint(u16 omr, u8 ch, int x, int y, int x1, int y1, int x2, int y2)
{
    sub_block *o = typed(omr, SUB_OMR_INFO), *b;
    if (!o || !(b = add_block(o->page, SUB_OMR_POINT, x1, y1, x2, y2))) return -1;
    b->parent = omr; b->ch = ch; b->cx = x; b->cy = y;
    return b->id;
}

/* ch is a C# ref char, which Mono passes as 2 bytes */
int GetOmrPointInfo(u16 id, int *x, int *y, u16 *ch)
{
    sub_block *b = typed(id, SUB_OMR_POINT);
    if (!b) return -1;
    *x = b->cx; *y = b->cy; *ch = b->ch;
    return 1;
}

int GetNextOmrPointId(u16 omr, int index) { return next_of(SUB_OMR_POINT, omr, index); }
int GetOmrinfoByOmrPoint(u16 id) { sub_block *b = typed(id, SUB_OMR_POINT); return b ? b->parent : -1; }

/* text (subjective, header, ...) areas */
int AddZgt(u8 page, int x1, int y1, int x2, int y2, u8 outid, u8 kind, u16 selectid)
{
    sub_block *b = add_block(page, SUB_TXT, x1, y1, x2, y2);
    if (!b) return -1;
    b->outid = outid; b->kind = kind; b->selectid = selectid;
    return b->id;
}

int SetTxtInfo(u16 id, u8 outid, u8 kind, u16 selectid)
{
    sub_block *b = typed(id, SUB_TXT);
    if (!b) return -1;
    b->outid = outid; b->kind = kind; b->selectid = selectid;
    return 1;
}

int GetTxtInfoById(u16 id, u8 *outid, u8 *kind, u16 *selectid)
{
    sub_block *b = typed(id, SUB_TXT);
    if (!b) return -1;
    *outid = b->outid; *kind = b->kind; *selectid = b->selectid;
    return 1;
}

int GetNextTxtId(u8 page, int index) { return next_of(SUB_TXT, page, index); }

int bTxtOutIdExist(u8 outid)
{
    int i;
    for (i = 0; i < M.nblock; i++)
        if (M.block[i].type == SUB_TXT && M.block[i].kind <= 1 && M.block[i].outid == outid) return 1;
    return 0;
}

/* OCR */
int AddOcrInfoA(u8 page, int x1, int y1, int x2, int y2, u8 regcnt, u8 used, u8 score)
{
    sub_block *b = add_block(page, SUB_OCR, x1, y1, x2, y2);
    if (!b) return -1;
    b->regcnt = regcnt; b->used = used; b->val = score;
    return b->id;
}

int SetOcrInfoA(u16 id, u8 regcnt, u8 used, u8 score)
{
    sub_block *b = typed(id, SUB_OCR);
    if (!b) return -1;
    b->regcnt = regcnt; b->used = used; b->val = score;
    return 1;
}

int GetOcrInfoA(u16 id, u8 *regcnt, u8 *used, u8 *score)
{
    sub_block *b = typed(id, SUB_OCR);
    if (!b) return -1;
    *regcnt = b->regcnt; *used = b->used; *score = b->val;
    return 1;
}

int GetNextOcrId(u8 page, int index) { return next_of(SUB_OCR, page, index); }

/* bar codes and QR codes */
int AddCodeInfo(u8 page, int x1, int y1, int x2, int y2, u8 type, u8 used, u8 begin, u8 end)
{
    sub_block *b = add_block(page, SUB_CODE, x1, y1, x2, y2);
    if (!b) return -1;
    b->seltype = type; b->used = used; b->begin = begin; b->end = end;
    return b->id;
}

int SetCodeInfo(u16 id, u8 type, u8 used, u8 begin, u8 end)
{
    sub_block *b = typed(id, SUB_CODE);
    if (!b) return -1;
    b->seltype = type; b->used = used; b->begin = begin; b->end = end;
    return 1;
}

int GetCodeInfo(u16 id, u8 *type, u8 *used, u8 *begin, u8 *end)
{
    sub_block *b = typed(id, SUB_CODE);
    if (!b) return -1;
    *type = b->seltype; *used = b->used; *begin = b->begin; *end = b->end;
    return 1;
}

int GetNextCodeId(u8 page, int index) { return next_of(SUB_CODE, page, index); }

int AddCode8Info(u8 page, int x1, int y1, int x2, int y2, u8 regcnt)
{
    sub_block *b = add_block(page, SUB_CODE8, x1, y1, x2, y2);
    if (!b) return -1;
    b->regcnt = regcnt;
    return b->id;
}

int SetCode8Info(u16 id, u8 regcnt) { sub_block *b = typed(id, SUB_CODE8); if (!b) return -1; b->regcnt = regcnt; return 1; }
int GetCode8Info(u16 id, u8 *regcnt) { sub_block *b = typed(id, SUB_CODE8); if (!b) return -1; *regcnt = b->regcnt; return 1; }
int GetNextCode8Id(u8 page, int index) { return next_of(SUB_CODE8, page, index); }

/* registration marks */
int AddSynInfo(u8 page, int x1, int y1, int x2, int y2, u8 dis)
{
    sub_block *b = add_block(page, SUB_SYN, x1, y1, x2, y2);
    if (!b) return -1;
    b->dis = dis;
    return b->id;
}

int GetSynInfo(u16 id, int *dis) { sub_block *b = typed(id, SUB_SYN); if (!b) return -1; *dis = b->dis; return 1; }
int SetMainSyn(int id) { sub_block *b = typed(id, SUB_SYN); if (!b) return -1; b->mainsyn = 1; return 1; }
int BeMainSyn(u16 id) { sub_block *b = typed(id, SUB_SYN); return b && b->mainsyn ? 1 : 0; }
int GetNextSynId(u8 page, int index) { return next_of(SUB_SYN, page, index); }

/* ---- counts and checks over one subject ---- */

static int count(int sub, u8 type, int used)
{
    int i, n = 0;
    for (i = 0; i < M.nblock; i++) {
        sub_block *b = &M.block[i];
        sub_page *g = sub_page_find(&M, b->page);
        if (g && g->sub == sub && b->type == type && (used < 0 || b->used == used)) n++;
    }
    return n;
}

int bDefQK(u8 sub) { return count(sub, SUB_OMR_INFO, 1) > 0; }
int bDefWj(u8 sub) { return count(sub, SUB_OMR_INFO, 2) > 0; }

/* ---- parameters ---- */

int GetOmrPara(int *a, int *b, int *c, int *d, int *e, int *f, int *g, int *h)
{
    *a = M.omrpara[0]; *b = M.omrpara[1]; *c = M.omrpara[2]; *d = M.omrpara[3];
    *e = M.omrpara[4]; *f = M.omrpara[5]; *g = M.omrpara[6]; *h = M.omrpara[7];
    return 1;
}

int SetOmrPara(int a, int b, int c, int d, int e, int f, int g, int h)
{
    int v[8] = { a, b, c, d, e, f, g, h };
    memcpy(M.omrpara, v, sizeof v);
    return 1;
}

/* ---- files ---- */

int SaveSubFile(const char *path) { return sub_save(&M, path); }
int ReadSubFile(const char *path) { return sub_load(&M, path); }

int Read_File(const char *path, u8 *buf)
{
    char p[4096];
    FILE *f;
    int n;
    sub_path(p, path);
    if (!(f = fopen(p, "rb"))) return -1;
    n = fread(buf, 1, 15 * 1024 * 1024, f);
    fclose(f);
    return n;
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
