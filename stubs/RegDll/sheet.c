/* Image work shared by the recognition, scanner and editor image stand-ins: JPEG/BMP decoding, JPEG and BMP writing, dark parts of an area, registration by the positioning marks, OMR marks of a template read from a sheet. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <setjmp.h>
#include <jpeglib.h>
#include "sheet.h"

typedef unsigned char u8;

void img_free(image *im) { free(im->rgb); memset(im, 0, sizeof *im); }

static int rd32(const u8 *p) { return p[0] | p[1] << 8 | p[2] << 16 | (unsigned)p[3] << 24; }
static void wr32(u8 *p, int v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }

typedef struct { struct jpeg_error_mgr e; jmp_buf jb; } jerr;
static void jfail(j_common_ptr c) { longjmp(((jerr *)c->err)->jb, 1); }

int img_decode(const u8 *d, long n, image *im)
{
    memset(im, 0, sizeof *im);
    if (n > 54 && d[0] == 'B' && d[1] == 'M') {
        int off = rd32(d + 10), w = rd32(d + 18), h = rd32(d + 22), bpp = d[28], x, y, flip = h > 0, stride;
        if (h < 0) h = -h;
        stride = ((w * bpp + 31) / 32) * 4;
        if (w <= 0 || (bpp != 8 && bpp != 24 && bpp != 32) || off + (long)stride * h > n) return -1;
        im->w = w; im->h = h; im->rgb = malloc((size_t)w * h * 3);
        for (y = 0; y < h; y++) {
            const u8 *row = d + off + (long)stride * (flip ? h - 1 - y : y);
            u8 *o = im->rgb + (size_t)y * w * 3;
            for (x = 0; x < w; x++, o += 3) {
                const u8 *px = bpp == 8 ? d + 14 + rd32(d + 14) + 4 * row[x] : row + x * (bpp / 8);
                o[0] = px[2]; o[1] = px[1]; o[2] = px[0];
            }
        }
        return 0;
    }
    if (n > 4 && d[0] == 0xFF && d[1] == 0xD8) {
        struct jpeg_decompress_struct c;
        jerr e;
        c.err = jpeg_std_error(&e.e);
        e.e.error_exit = jfail;
        if (setjmp(e.jb)) { jpeg_destroy_decompress(&c); img_free(im); return -1; }
        jpeg_create_decompress(&c);
        jpeg_mem_src(&c, (u8 *)d, n);
        jpeg_read_header(&c, TRUE);
        c.out_color_space = JCS_RGB;
        jpeg_start_decompress(&c);
        im->w = c.output_width; im->h = c.output_height;
        im->rgb = malloc((size_t)im->w * im->h * 3);
        while (c.output_scanline < c.output_height) {
            u8 *row = im->rgb + (size_t)c.output_scanline * im->w * 3;
            jpeg_read_scanlines(&c, &row, 1);
        }
        jpeg_finish_decompress(&c);
        jpeg_destroy_decompress(&c);
        return 0;
    }
    return -1;
}

int img_load(const char *path, image *im)
{
    char p[4096];
    FILE *f;
    long n;
    u8 *d;
    int r;
    sub_path(p, path);
    memset(im, 0, sizeof *im);
    if (!(f = fopen(p, "rb"))) return -1;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    d = malloc(n > 0 ? n : 1);
    r = fread(d, 1, n, f) == (size_t)n ? img_decode(d, n, im) : -1;
    fclose(f);
    free(d);
    return r;
}

int img_save(const image *im, const char *path)
{
    char p[4096];
    struct jpeg_compress_struct c;
    struct jpeg_error_mgr e;
    FILE *f;
    int y;
    sub_path(p, path);
    if (!im->rgb || !(f = fopen(p, "wb"))) return -1;
    c.err = jpeg_std_error(&e);
    jpeg_create_compress(&c);
    jpeg_stdio_dest(&c, f);
    c.image_width = im->w; c.image_height = im->h; c.input_components = 3; c.in_color_space = JCS_RGB;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, 90, TRUE);
    jpeg_start_compress(&c, TRUE);
    for (y = 0; y < im->h; y++) {
        u8 *row = im->rgb + (size_t)y * im->w * 3;
        jpeg_write_scanlines(&c, &row, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    return fclose(f) == 0 ? 1 : -1;
}

/* area corners in image rows (top-down), clipped */
static void area(const image *im, int x1, int y1, int x2, int y2, int *l, int *t, int *r, int *b)
{
    *l = x1 < 0 ? 0 : x1; *r = x2 > im->w ? im->w : x2;
    *t = im->h - y2 < 0 ? 0 : im->h - y2; *b = im->h - y1 > im->h ? im->h : im->h - y1;
}

int img_bmp(const image *im, int x1, int y1, int x2, int y2, u8 *out, int cap)
{
    int l, t, r, b, w, h, stride, len, x, y;
    area(im, x1, y1, x2, y2, &l, &t, &r, &b);
    w = r - l; h = b - t;
    stride = ((w * 24 + 31) / 32) * 4;
    len = 54 + stride * h;
    if (w <= 0 || h <= 0 || len > cap) return -1;
    memset(out, 0, 54);
    out[0] = 'B'; out[1] = 'M';
    wr32(out + 2, len); wr32(out + 10, 54); wr32(out + 14, 40);
    wr32(out + 18, w); wr32(out + 22, h);
    out[26] = 1; out[28] = 24;
    wr32(out + 34, stride * h);
    for (y = 0; y < h; y++) {
        const u8 *s = im->rgb + ((size_t)(b - 1 - y) * im->w + l) * 3;
        u8 *o = out + 54 + (long)stride * y;
        for (x = 0; x < w; x++, s += 3, o += 3) { o[0] = s[2]; o[1] = s[1]; o[2] = s[0]; }
        memset(o, 0, stride - w * 3);
    }
    return len;
}

void wpath(const unsigned short *w, char *dst)
{
    int i = 0;
    for (; w && *w && i < 4090; w++) {
        unsigned c = *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (w[1] - 0xDC00); w++; }
        if (c < 0x80) dst[i++] = c;
        else if (c < 0x800) { dst[i++] = 0xC0 | c >> 6; dst[i++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { dst[i++] = 0xE0 | c >> 12; dst[i++] = 0x80 | ((c >> 6) & 63); dst[i++] = 0x80 | (c & 63); }
        else { dst[i++] = 0xF0 | c >> 18; dst[i++] = 0x80 | ((c >> 12) & 63); dst[i++] = 0x80 | ((c >> 6) & 63); dst[i++] = 0x80 | (c & 63); }
    }
    dst[i] = 0;
}

/* a template box where the registration t puts it on the sheet */
void reg_box(const double *t, const sub_block *p, int *x1, int *y1, int *x2, int *y2)
{
    *x1 = t ? (int)(t[0] * p->x1 + t[1] + 0.5) : p->x1; *x2 = t ? (int)(t[0] * p->x2 + t[1] + 0.5) : p->x2;
    *y1 = t ? (int)(t[2] * p->y1 + t[3] + 0.5) : p->y1; *y2 = t ? (int)(t[2] * p->y2 + t[3] + 0.5) : p->y2;
}

/* share of dark pixels inside a bubble */
static double dark(const image *im, const sub_block *p, const double *tr)
{
    int l, t, r, b, x, y, n = 0, all = 0, x1, y1, x2, y2;
    reg_box(tr, p, &x1, &y1, &x2, &y2);
    area(im, x1, y1, x2, y2, &l, &t, &r, &b);
    for (y = t; y < b; y++)
        for (x = l; x < r; x++, all++) {
            const u8 *s = im->rgb + ((size_t)y * im->w + x) * 3;
            n += s[0] * 30 + s[1] * 59 + s[2] * 11 < 128 * 100;
        }
    return all ? (double)n / all : 0;
}

int omr_read(sub_model *m, unsigned short id, const image *im, const double *t, char *out, int cap, int *unsure)
{
    int i, n = 0;
    for (i = 0; i < m->nblock && n < cap - 1; i++) {
        sub_block *p = &m->block[i];
        double d;
        if (p->type != SUB_OMR_POINT || p->parent != id) continue;
        d = dark(im, p, t);
        if (d > 0.3 && d < 0.5) (*unsure)++;
        if (d >= 0.4) out[n++] = p->ch;
    }
    if (n == 0) out[n++] = '.';
    out[n] = 0;
    return n;
}

#define DARK(X, Y) ({ const u8 *q = im->rgb + ((size_t)(im->h - 1 - (Y)) * im->w + (X)) * 3; (q[0] * 299 + q[1] * 587 + q[2] * 114) / 1000 < 128; })

/* pixels of the box bx1..bx2, by1..by2 (area pixels) neither part k nor reached from the box's edge: the hole of an outline */
static int hole(const int *lab, int w, int k, int bx1, int by1, int bx2, int by2, int *stack)
{
    int bw = bx2 - bx1 + 1, bh = by2 - by1 + 1, x, y, sp = 0, out = 0, in = 0;
    u8 *seen = calloc((size_t)bw * bh, 1);
    for (y = 0; y < bh; y++)
        for (x = 0; x < bw; x++)
            if (lab[(by1 + y) * w + bx1 + x] == k) { seen[y * bw + x] = 1; in++; }
            else if ((x == 0 || y == 0 || x == bw - 1 || y == bh - 1) && !seen[y * bw + x]) { seen[y * bw + x] = 1; stack[sp++] = x; stack[sp++] = y; }
    while (sp) {
        int cy = stack[--sp], cx = stack[--sp], d;
        out++;
        for (d = 0; d < 4; d++) {
            int nx = cx + (d == 0) - (d == 1), ny = cy + (d == 2) - (d == 3);
            if (nx < 0 || ny < 0 || nx >= bw || ny >= bh || seen[ny * bw + nx]) continue;
            seen[ny * bw + nx] = 1;
            stack[sp++] = nx; stack[sp++] = ny;
        }
    }
    free(seen);
    return bw * bh - in - out;
}

int img_parts(const image *im, int x1, int y1, int x2, int y2, int minside, int rings, int (*r)[5], int max)
{
    int t, w, h, x, y, i, n = 0, k = 0;
    int *lab, *stack;
    if (x1 > x2) { t = x1; x1 = x2; x2 = t; }
    if (y1 > y2) { t = y1; y1 = y2; y2 = t; }
    if (x1 < 0) x1 = 0;
    if (y1 < 0) y1 = 0;
    if (x2 > im->w - 1) x2 = im->w - 1;
    if (y2 > im->h - 1) y2 = im->h - 1;
    if (x1 > x2 || y1 > y2) return 0;
    w = x2 - x1 + 1; h = y2 - y1 + 1;
    lab = calloc((size_t)w * h, sizeof(int));
    stack = malloc(sizeof(int) * 2 * (size_t)w * h);
    for (y = h - 1; y >= 0; y--)          /* top row first */
        for (x = 0; x < w; x++) {
            int sp = 0, cnt = 0, bx1 = x, bx2 = x, by1 = y, by2 = y, in = 0;
            if (lab[y * w + x] || !DARK(x1 + x, y1 + y)) continue;
            lab[y * w + x] = ++k;
            stack[sp++] = x; stack[sp++] = y;
            while (sp) {
                int cy = stack[--sp], cx = stack[--sp], dx, dy;
                cnt++;
                if (cx < bx1) bx1 = cx;
                if (cx > bx2) bx2 = cx;
                if (cy < by1) by1 = cy;
                if (cy > by2) by2 = cy;
                for (dy = -1; dy <= 1; dy++)
                    for (dx = -1; dx <= 1; dx++) {
                        int nx = cx + dx, ny = cy + dy;
                        if (nx < 0 || ny < 0 || nx >= w || ny >= h || lab[ny * w + nx]) continue;
                        if (!DARK(x1 + nx, y1 + ny)) continue;
                        lab[ny * w + nx] = k;
                        stack[sp++] = nx; stack[sp++] = ny;
                    }
            }
            if (bx2 - bx1 + 1 < minside || by2 - by1 + 1 < minside || n >= max) continue;
            if (cnt * 2 < (bx2 - bx1 + 1) * (by2 - by1 + 1) && !(rings && hole(lab, w, k, bx1, by1, bx2, by2, stack) * 3 >= (bx2 - bx1 + 1) * (by2 - by1 + 1))) continue;
            for (i = 0; rings && i < n; i++)
                in |= x1 + bx1 >= r[i][0] && x1 + bx2 <= r[i][2] && y1 + by1 >= r[i][1] && y1 + by2 <= r[i][3];
            if (in) continue;
            r[n][0] = x1 + bx1; r[n][1] = y1 + by1;
            r[n][2] = x1 + bx2; r[n][3] = y1 + by2;
            r[n][4] = 5;        /* a full rectangle */
            n++;
        }
    free(lab);
    free(stack);
    return n;
}

/* nearest part to (x, y) of about the size w, h within tol, from the parts found around it; 1 with its centre in *cx, *cy */
static int mark_at(const image *im, double x, double y, int w, int h, int tol, double *cx, double *cy)
{
    int r[64][5], i, n, best = -1;
    double bd = 0;
    n = img_parts(im, x - w - tol, y - h - tol, x + w + tol, y + h + tol, (w < h ? w : h) / 2, 0, r, 64);
    for (i = 0; i < n; i++) {
        int pw = r[i][2] - r[i][0] + 1, ph = r[i][3] - r[i][1] + 1;
        double mx = (r[i][0] + r[i][2]) / 2.0, my = (r[i][1] + r[i][3]) / 2.0, d = (mx - x) * (mx - x) + (my - y) * (my - y);
        if (pw * 2 < w || pw > w * 2 || ph * 2 < h || ph > h * 2 || d > (double)tol * tol || (best >= 0 && d >= bd)) continue;
        best = i; bd = d; *cx = mx; *cy = my;
    }
    return best >= 0;
}

/* least squares of b against a: b = s a + o, or the mean offset when the a spread less than span */
static void fit(const double *a, const double *b, int n, double span, double *s, double *o)
{
    double sa = 0, sb = 0, saa = 0, sab = 0, lo = 1e9, hi = -1e9;
    int i;
    for (i = 0; i < n; i++) {
        sa += a[i]; sb += b[i]; saa += a[i] * a[i]; sab += a[i] * b[i];
        if (a[i] < lo) lo = a[i];
        if (a[i] > hi) hi = a[i];
    }
    *s = hi - lo >= span ? (n * sab - sa * sb) / (n * saa - sa * sa) : 1;
    *o = (sb - *s * sa) / n;
}

int reg_page(sub_model *m, int page, const image *im, double *t)
{
    double ex[64], ey[64], fx[64], fy[64], mx[64], my[64], bx = 0, by = 0, cx, cy;
    sub_page *g = sub_page_find(m, page);
    int mw[64], mh[64], i, j, nm = 0, n = 0, best = 0, tol = (g && g->dpi > 0 ? g->dpi : 150) / 3;   /* about 8 mm */
    t[0] = t[2] = 1; t[1] = t[3] = 0;
    for (i = 0; i < m->nblock && nm < 64; i++) {
        sub_block *b = &m->block[i];
        if (b->type != SUB_SYN || b->page != page) continue;
        ex[nm] = (b->x1 + b->x2) / 2.0; ey[nm] = (b->y1 + b->y2) / 2.0;
        mw[nm] = abs(b->x2 - b->x1) + 1; mh[nm] = abs(b->y2 - b->y1) + 1;
        nm++;
    }
    if (nm == 0) return 0;
    /* the shift that brings most marks onto a part of their size, tried from each mark's nearest part */
    for (i = 0; i < nm; i++) {
        int votes = 0;
        if (!mark_at(im, ex[i], ey[i], mw[i], mh[i], tol, &cx, &cy)) continue;
        for (j = 0; j < nm; j++) votes += mark_at(im, ex[j] + cx - ex[i], ey[j] + cy - ey[i], mw[j], mh[j], mw[j] > mh[j] ? mw[j] : mh[j], &fx[0], &fy[0]);
        if (votes > best) { best = votes; bx = cx - ex[i]; by = cy - ey[i]; }
    }
    if (best == 0) return -1;
    for (j = 0; j < nm; j++)
        if (mark_at(im, ex[j] + bx, ey[j] + by, mw[j], mh[j], mw[j] > mh[j] ? mw[j] : mh[j], &cx, &cy)) {
            mx[n] = ex[j]; my[n] = ey[j]; fx[n] = cx; fy[n] = cy; n++;
        }
    fit(mx, fx, n, im->w / 4.0, &t[0], &t[1]);
    fit(my, fy, n, im->h / 4.0, &t[2], &t[3]);
    return n;
}
