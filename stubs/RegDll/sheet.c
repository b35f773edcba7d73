/* Image work shared by the recognition, scanner and editor image stand-ins: JPEG/BMP decoding, JPEG and BMP writing, OMR marks of a template read from a sheet. */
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

/* share of dark pixels inside a bubble */
static double dark(const image *im, const sub_block *p)
{
    int l, t, r, b, x, y, n = 0, all = 0;
    area(im, p->x1, p->y1, p->x2, p->y2, &l, &t, &r, &b);
    for (y = t; y < b; y++)
        for (x = l; x < r; x++, all++) {
            const u8 *s = im->rgb + ((size_t)y * im->w + x) * 3;
            n += s[0] * 30 + s[1] * 59 + s[2] * 11 < 128 * 100;
        }
    return all ? (double)n / all : 0;
}

int omr_read(sub_model *m, unsigned short id, const image *im, char *out, int cap, int *unsure)
{
    int i, n = 0;
    for (i = 0; i < m->nblock && n < cap - 1; i++) {
        sub_block *p = &m->block[i];
        double d;
        if (p->type != SUB_OMR_POINT || p->parent != id) continue;
        d = dark(im, p);
        if (d > 0.3 && d < 0.5) (*unsure)++;
        if (d >= 0.4) out[n++] = p->ch;
    }
    if (n == 0) out[n++] = '.';
    out[n] = 0;
    return n;
}
