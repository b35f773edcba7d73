/* Stands in for the .sub template file of NewFormat_def.dll: reads and writes the whole template (ids and order kept). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "subfile.h"

static const char MAGIC[8] = "NFSUB01";

void sub_path(char *dst, const char *src)
{
    int i;
    for (i = 0; src && src[i] && i < 4095; i++)
        dst[i] = src[i] == '\\' ? '/' : src[i];
    dst[i] = 0;
}

void sub_clear(sub_model *m)
{
    int i;
    for (i = 0; i < m->npage; i++) free(m->page[i].img);
    for (i = 0; i < m->nblock; i++) free(m->block[i].score);
    free(m->block);
    memset(m, 0, sizeof *m);
    m->nextid = 1;
}

sub_block *sub_find(sub_model *m, unsigned short id)
{
    int i;
    for (i = 0; i < m->nblock; i++)
        if (m->block[i].id == id) return &m->block[i];
    return NULL;
}

sub_page *sub_page_find(sub_model *m, int id)
{
    int i;
    for (i = 0; i < m->npage; i++)
        if (m->page[i].id == id) return &m->page[i];
    return NULL;
}

static void wb(FILE *f, const void *p, int n) { fwrite(p, 1, n, f); }
static void w8(FILE *f, unsigned char v) { wb(f, &v, 1); }
static void w16(FILE *f, unsigned short v) { w8(f, v & 255); w8(f, v >> 8); }
static void w32(FILE *f, int v) { w16(f, v & 0xffff); w16(f, (unsigned)v >> 16); }
static void wstr(FILE *f, const char *s) { int n = s ? strlen(s) : 0; w32(f, n); wb(f, s, n); }

int sub_save(const sub_model *m, const char *path)
{
    char p[4096];
    int i, j;
    FILE *f;
    sub_path(p, path);
    if (!(f = fopen(p, "wb"))) return -1;
    wb(f, MAGIC, 8);
    for (i = 0; i < 8; i++) w32(f, m->omrpara[i]);
    wb(f, m->outdpi, 16);
    w16(f, m->nextid);
    w32(f, m->nsub);
    for (i = 0; i < m->nsub; i++) {
        const sub_subject *s = &m->sub[i];
        w8(f, s->id); w8(f, s->sheets); w8(f, s->ftype);
        wstr(f, s->code); wstr(f, s->name);
    }
    w32(f, m->npage);
    for (i = 0; i < m->npage; i++) {
        const sub_page *g = &m->page[i];
        w8(f, g->id); w8(f, g->sub); w8(f, g->sheet); w8(f, g->face); w8(f, g->number); w8(f, g->imgtype);
        w32(f, g->dpi); w32(f, g->h); w32(f, g->w);
        w32(f, g->imglen); wb(f, g->img, g->imglen);
    }
    w32(f, m->nblock);
    for (i = 0; i < m->nblock; i++) {
        const sub_block *b = &m->block[i];
        unsigned char u[13] = { b->type, b->page, b->used, b->seltype, b->regcnt, b->val, b->begin, b->end,
                                b->outid, b->kind, b->dis, b->mainsyn, b->ch };
        w16(f, b->id);
        wb(f, u, 13);
        w32(f, b->x1); w32(f, b->y1); w32(f, b->x2); w32(f, b->y2);
        w16(f, b->selectid); w16(f, b->parent);
        w32(f, b->cx); w32(f, b->cy);
        wb(f, &b->mf, 8); wb(f, &b->bc, 8);
        j = b->score != NULL;
        w8(f, j);
        if (j) wstr(f, b->score);
    }
    i = ferror(f);
    if (fclose(f) != 0 || i) return -1;
    return 1;
}

/* reading: a cursor over the whole file, failing once past its end */
typedef struct { unsigned char *p; long n, at; int bad; } rd;
static const unsigned char *rb(rd *r, long n)
{
    const unsigned char *q = r->p + r->at;
    if (n < 0 || r->at + n > r->n) { r->bad = 1; return NULL; }
    r->at += n;
    return q;
}
static unsigned char r8(rd *r) { const unsigned char *q = rb(r, 1); return q ? q[0] : 0; }
static unsigned short r16(rd *r) { unsigned short lo = r8(r); return lo | (r8(r) << 8); }
static int r32(rd *r) { unsigned lo = r16(r); return (int)(lo | ((unsigned)r16(r) << 16)); }
static char *rstr(rd *r)
{
    int n = r32(r);
    const unsigned char *q = rb(r, n);
    char *s;
    if (!q) return NULL;
    s = malloc(n + 1);
    memcpy(s, q, n);
    s[n] = 0;
    return s;
}
static void rfix(rd *r, char *dst, int size)
{
    char *s = rstr(r);
    if (s) { strncpy(dst, s, size - 1); dst[size - 1] = 0; free(s); }
}

int sub_load(sub_model *out, const char *path)
{
    char p[4096];
    FILE *f;
    rd r = { 0 };
    sub_model m;
    int i, n;
    const unsigned char *q;

    sub_path(p, path);
    if (!(f = fopen(p, "rb"))) return -1;
    fseek(f, 0, SEEK_END);
    r.n = ftell(f);
    fseek(f, 0, SEEK_SET);
    r.p = malloc(r.n > 0 ? r.n : 1);
    if (fread(r.p, 1, r.n, f) != (size_t)r.n) r.bad = 1;
    fclose(f);

    memset(&m, 0, sizeof m);
    q = rb(&r, 8);
    if (!q || memcmp(q, MAGIC, 8) != 0) { free(r.p); return -1; }
    for (i = 0; i < 8; i++) m.omrpara[i] = r32(&r);
    if ((q = rb(&r, 16))) memcpy(m.outdpi, q, 16);
    m.nextid = r16(&r);
    n = r32(&r);
    if (n < 0 || n > 32) r.bad = 1;
    for (i = 0; i < n && !r.bad; i++, m.nsub++) {
        sub_subject *s = &m.sub[i];
        s->id = r8(&r); s->sheets = r8(&r); s->ftype = r8(&r);
        rfix(&r, s->code, sizeof s->code); rfix(&r, s->name, sizeof s->name);
    }
    n = r32(&r);
    if (n < 0 || n > 255) r.bad = 1;
    for (i = 0; i < n && !r.bad; i++, m.npage++) {
        sub_page *g = &m.page[i];
        g->id = r8(&r); g->sub = r8(&r); g->sheet = r8(&r); g->face = r8(&r); g->number = r8(&r); g->imgtype = r8(&r);
        g->dpi = r32(&r); g->h = r32(&r); g->w = r32(&r);
        g->imglen = r32(&r);
        if ((q = rb(&r, g->imglen)) && g->imglen > 0) { g->img = malloc(g->imglen); memcpy(g->img, q, g->imglen); }
        else g->imglen = 0;
    }
    n = r32(&r);
    if (n < 0 || n > 65535) r.bad = 1;
    if (!r.bad) { m.cap = n + 16; m.block = calloc(m.cap, sizeof(sub_block)); }
    for (i = 0; i < n && !r.bad; i++, m.nblock++) {
        sub_block *b = &m.block[i];
        b->id = r16(&r);
        if ((q = rb(&r, 13))) {
            b->type = q[0]; b->page = q[1]; b->used = q[2]; b->seltype = q[3]; b->regcnt = q[4]; b->val = q[5];
            b->begin = q[6]; b->end = q[7]; b->outid = q[8]; b->kind = q[9]; b->dis = q[10]; b->mainsyn = q[11]; b->ch = q[12];
        }
        b->x1 = r32(&r); b->y1 = r32(&r); b->x2 = r32(&r); b->y2 = r32(&r);
        b->selectid = r16(&r); b->parent = r16(&r);
        b->cx = r32(&r); b->cy = r32(&r);
        if ((q = rb(&r, 8))) memcpy(&b->mf, q, 8);
        if ((q = rb(&r, 8))) memcpy(&b->bc, q, 8);
        if (r8(&r)) b->score = rstr(&r);
    }
    free(r.p);
    if (r.bad) { sub_clear(&m); return -1; }
    sub_clear(out);
    *out = m;
    return 1;
}
