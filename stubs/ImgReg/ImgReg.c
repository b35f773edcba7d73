/* Stands in for ImgReg.dll, the editor's image work: JPEG/BMP decoding, area cuts, dark marks and bubbles found in an area; deskew is one to one, registration maps by the positioning marks. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <jpeglib.h>
#include "../RegDll/sheet.h"

typedef unsigned char u8;

static void wr32(u8 *p, int v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }

/* 24-bit bottom-up BMP file of the part x0..x0+w, y0..y0+h (top-down rows) into out; returns its length */
static int bmp_encode(const image *im, int x0, int y0, int w, int h, u8 *out)
{
    int stride = ((w * 24 + 31) / 32) * 4, x, y, len = 54 + stride * h;
    memset(out, 0, 54);
    out[0] = 'B'; out[1] = 'M';
    wr32(out + 2, len); wr32(out + 10, 54); wr32(out + 14, 40);
    wr32(out + 18, w); wr32(out + 22, h);
    out[26] = 1; out[28] = 24;
    wr32(out + 34, stride * h);
    wr32(out + 38, 5906); wr32(out + 42, 5906);
    for (y = 0; y < h; y++) {
        const u8 *s = im->rgb + ((size_t)(y0 + h - 1 - y) * im->w + x0) * 3;
        u8 *o = out + 54 + (long)stride * y;
        for (x = 0; x < w; x++, s += 3, o += 3) { o[0] = s[2]; o[1] = s[1]; o[2] = s[0]; }
        memset(o, 0, stride - w * 3);
    }
    return len;
}

/* gray JPEG of a gray image */
static int jpg_write(const image *im, const char *path)
{
    char p[4096];
    struct jpeg_compress_struct c;
    struct jpeg_error_mgr e;
    FILE *f;
    sub_path(p, path);
    if (!(f = fopen(p, "wb"))) return -1;
    c.err = jpeg_std_error(&e);
    jpeg_create_compress(&c);
    jpeg_stdio_dest(&c, f);
    c.image_width = im->w; c.image_height = im->h; c.input_components = 1; c.in_color_space = JCS_GRAYSCALE;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, 90, TRUE);
    jpeg_start_compress(&c, TRUE);
    while (c.next_scanline < c.image_height) {
        const u8 *s = im->rgb + (size_t)c.next_scanline * im->w * 3;
        u8 row[im->w], *rp = row;
        int x;
        for (x = 0; x < im->w; x++) row[x] = s[x * 3];
        jpeg_write_scanlines(&c, &rp, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    return fclose(f) == 0 ? 0 : -1;
}

/* MyJpg2Bmp: the image file as a whole 24-bit BMP file */
int MyJpg2Bmp(const char *filename, u8 *buf)
{
    image im;
    int n;
    if (img_load(filename, &im) < 0) return 0;
    n = bmp_encode(&im, 0, 0, im.w, im.h, buf);
    free(im.rgb);
    return n;
}

/* new_ComputeAngle: the deskewed copy, here the page unturned as a gray JPEG (type 3) or BMP (type 1) */
int new_ComputeAngle(const char *in, u8 typein, const char *out, u8 typeout)
{
    image im;
    int r;
    size_t i;
    if (img_load(in, &im) < 0) return -1;
    for (i = 0; i < (size_t)im.w * im.h; i++) {
        u8 *q = im.rgb + i * 3;
        q[0] = q[1] = q[2] = (q[0] * 299 + q[1] * 587 + q[2] * 114) / 1000;
    }
    if (typeout == 1) {
        u8 *b = malloc(54 + (size_t)(im.w * 3 + 3) * im.h);
        char p[4096];
        FILE *f;
        int n = bmp_encode(&im, 0, 0, im.w, im.h, b);
        sub_path(p, out);
        r = (f = fopen(p, "wb")) && fwrite(b, 1, n, f) == (size_t)n ? 0 : -1;
        if (f) fclose(f);
        free(b);
    } else
        r = jpg_write(&im, out);
    free(im.rgb);
    (void)typein;
    return r;
}

/* ---- dark regions in an area ---- */

#define MAXREG 1024
static int regn;
static int reg[MAXREG][5];   /* x1, y1, x2, y2 bottom-up, type */

/* area x1..x2, y1..y2 in bottom-up pixels; dark connected parts filling at least half their box, with rings also outlined boxes */
static int find_dark(const image *im, int x1, int y1, int x2, int y2, int dpi, int rings)
{
    return regn = img_parts(im, x1, y1, x2, y2, dpi > 0 ? dpi / 15 : 10, rings, reg, MAXREG);
}

int RegMark(const u8 *bmp, int len, int x1, int y1, int x2, int y2, int dpi)
{
    image im;
    int n;
    if (img_decode(bmp, len, &im) < 0) return 0;
    n = find_dark(&im, x1, y1, x2, y2, dpi, 0);
    free(im.rgb);
    return n;
}

static int regat(int i, int k) { return i >= 0 && i < regn ? reg[i][k] : -1; }
int GetMarkType(int i) { return regat(i, 4); }
int GetRegOmrPointPosX1(int i) { return regat(i, 0); }
int GetRegOmrPointPosY1(int i) { return regat(i, 1); }
int GetRegOmrPointPosX2(int i) { return regat(i, 2); }
int GetRegOmrPointPosY2(int i) { return regat(i, 3); }

/* GetOmrArea: the area as a whole BMP file in omrbuf, and its bubbles, filled or outlined, as the found regions */
int GetOmrArea(int bmplen, int dpi, int x1, int y1, int x2, int y2, int xcnt, int ycnt, const u8 *img, u8 *omrbuf, int *omrlen)
{
    image im;
    int t, n;
    if (img_decode(img, bmplen, &im) < 0) { *omrlen = 0; return -1; }
    n = find_dark(&im, x1, y1, x2, y2, dpi, 1);
    if (x1 > x2) { t = x1; x1 = x2; x2 = t; }
    if (y1 > y2) { t = y1; y1 = y2; y2 = t; }
    if (x1 < 0) x1 = 0;
    if (y1 < 0) y1 = 0;
    if (x2 > im.w - 1) x2 = im.w - 1;
    if (y2 > im.h - 1) y2 = im.h - 1;
    *omrlen = x1 <= x2 && y1 <= y2 ? bmp_encode(&im, x1, im.h - 1 - y2, x2 - x1 + 1, y2 - y1 + 1, omrbuf) : 0;
    free(im.rgb);
    (void)xcnt; (void)ycnt;
    return n;
}

/* ---- registration of a filled sheet against the template: by the positioning marks of its pages ---- */

static sub_model tmpl = { .nextid = 1 };
static int regdef;
static double regt[256][4];     /* template page id: x' = [0] x + [1], y' = [2] y + [3] */

int new_LoadSubFile(const char *file)
{
    int i;
    for (i = 0; i < 256; i++) { regt[i][0] = regt[i][2] = 1; regt[i][1] = regt[i][3] = 0; }
    return sub_load(&tmpl, file);
}
int new_setdef(int idef) { regdef = idef; return 1; }

/* the sheet's faces A and B on the template's pages of that sheet; -1 when a page's marks are not found */
int new_RegFullFileA(const char *filea, const char *fileb, int dpi, u8 type, int sheet)
{
    const char *file[2] = { filea, fileb };
    image im;
    int i, k, r = 1;
    for (k = 0; k < 2 && file[k] && file[k][0]; k++) {
        if (img_load(file[k], &im) < 0) return -1;
        for (i = 0; i < tmpl.npage; i++)
            if (tmpl.page[i].sheet == sheet && tmpl.page[i].face == "AB"[k] && reg_page(&tmpl, tmpl.page[i].id, &im, regt[tmpl.page[i].id]) < 0) r = -1;
        free(im.rgb);
    }
    (void)dpi; (void)type;
    return r;
}

int new_GetX(int x, int y, int pageid) { (void)y; return (int)(regt[pageid & 255][0] * x + regt[pageid & 255][1] + 0.5); }
int new_GetY(int x, int y, int pageid) { (void)x; return (int)(regt[pageid & 255][2] * y + regt[pageid & 255][3] + 0.5); }
