/* Stands for RegDll.dll, the sheet recognition: a sheet pair read against the template (table, pages, OMR marks, code images, credibility), registered by the pages' positioning marks. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "sheet.h"

typedef unsigned char u8;
typedef unsigned short u16;

static sub_model T = { .nextid = 1 };
static image A, B;
static double ta[4], tb[4];         /* template to sheet, as reg_page gives */
static int pa, pb, nsheet, bw, bh, lswy;

int SendSubFile(const u16 *path)
{
    char p[4096];
    wpath(path, p);
    bw = bh = 0;
    return sub_load(&T, p);
}

int SetLswy(int v) { lswy = v; return 1; }   /* error correction is not done here */
int GetScanIndex(void) { return nsheet; }
int GetRegTable(char face) { return face == 'A' ? pa : face == 'B' ? pb : 0; }

/* mean gray of a cell grid, to tell the template's pages apart */
static void cells(const image *im, int *g)
{
    int i, x, y;
    long s[64] = { 0 }, c[64] = { 0 };
    for (y = 0; y < im->h; y += 2)
        for (x = 0; x < im->w; x += 2) {
            const u8 *p = im->rgb + ((size_t)y * im->w + x) * 3;
            i = (y * 8 / im->h) * 8 + x * 8 / im->w;
            s[i] += (p[0] * 30 + p[1] * 59 + p[2] * 11) / 100; c[i]++;
        }
    for (i = 0; i < 64; i++) g[i] = c[i] ? s[i] / c[i] : 255;
}

static int near(int a, int b) { return abs(a - b) * 100 <= b * 3; }

int RegFullFile(const u16 *fa, const u16 *fb, int dpi, u8 type)
{
    char p[4096];
    int i, k, ga[64], gt[64], best = -1, bestd = 1 << 30, sized = 0;
    (void)dpi; (void)type;
    pa = pb = 0;
    img_free(&A); img_free(&B);
    wpath(fa, p);
    if (img_load(p, &A) < 0) return -1;
    wpath(fb, p);
    if (img_load(p, &B) < 0) return -1;
    if (A.w != B.w || A.h != B.h) return -3;
    if (bw && (A.w != bw || A.h != bh)) return -4;
    cells(&A, ga);
    for (i = 0; i < T.npage; i++) {
        sub_page *g = &T.page[i];
        image t;
        int d = 0;
        if (g->face != 'A' || !near(A.w, g->w) || !near(A.h, g->h)) continue;
        sized = 1;
        if (img_decode(g->img, g->imglen, &t) < 0) continue;
        cells(&t, gt);
        img_free(&t);
        for (k = 0; k < 64; k++) d += abs(ga[k] - gt[k]);
        if (d < bestd) { bestd = d; best = i; }
    }
    if (!sized) return -2;
    if (best < 0 || bestd / 64 > 40) return -1;
    pa = T.page[best].id;
    for (i = 0; i < T.npage; i++)
        if (T.page[i].sub == T.page[best].sub && T.page[i].sheet == T.page[best].sheet && T.page[i].face == 'B') pb = T.page[i].id;
    if (reg_page(&T, pa, &A, ta) < 0 || reg_page(&T, pb, &B, tb) < 0) return -1;
    if (!bw) { bw = A.w; bh = A.h; }
    nsheet++;
    return 0;
}

static const image *face_of(int page) { return page == pa ? &A : page == pb ? &B : NULL; }
static const double *reg_of(int page) { return page == pa ? ta : tb; }

int GetRegResult(char *out, const char *var)
{
    sub_block *b = sub_find(&T, (u16)atoi(var));
    const image *im = b ? face_of(b->page) : NULL;
    int unsure = 0;
    out[0] = 0;
    if (!im) return -1;
    if (b->type == SUB_OMR_INFO) return omr_read(&T, b->id, im, reg_of(b->page), out, 16, &unsure);
    return 0;                           /* codes and OCR are read by the caller from GetBlockImg */
}

int GetBlockImg(u8 *buf, const char *var)
{
    sub_block *b = sub_find(&T, (u16)atoi(var));
    const image *im = b ? face_of(b->page) : NULL;
    int x1, y1, x2, y2;
    if (!im) return -1;
    reg_box(reg_of(b->page), b, &x1, &y1, &x2, &y2);
    return img_bmp(im, x1, y1, x2, y2, buf, 3 * 1024 * 1024);
}

/* 100 less 10 for each OMR group with a point neither clearly filled nor blank */
int GetCredibility(char face)
{
    int i, n = 0, page = GetRegTable(face);
    char s[64];
    const image *im = face_of(page);
    if (!im) return 0;
    for (i = 0; i < T.nblock; i++)
        if (T.block[i].type == SUB_OMR_INFO && T.block[i].page == page) {
            int unsure = 0;
            omr_read(&T, T.block[i].id, im, reg_of(page), s, sizeof s, &unsure);
            n += unsure > 0;
        }
    return n * 10 > 100 ? 0 : 100 - n * 10;
}

int SaveFullImg(char face, const u16 *path, u8 type)
{
    char p[4096];
    const image *im = face == 'A' ? &A : &B;
    (void)type;
    wpath(path, p);
    return img_save(im, p);
}
