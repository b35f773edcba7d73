/* Image work shared by the recognition, scanner and editor image stand-ins: JPEG/BMP decoding, JPEG and BMP writing, dark parts of an area, registration by the positioning marks, OMR marks of a template read from a sheet. */
#ifndef SHEET_H
#define SHEET_H
#include "../NewFormat_def/subfile.h"

typedef struct { int w, h; unsigned char *rgb; } image;     /* rows top-down, 3 bytes a pixel */

int img_load(const char *path, image *im);                   /* 0, or -1 */
int img_decode(const unsigned char *d, long n, image *im);
int img_save(const image *im, const char *path);             /* JPEG; 1, or -1 */
int img_bmp(const image *im, int x1, int y1, int x2, int y2, unsigned char *out, int cap); /* area (origin bottom-left) as BMP */
void img_free(image *im);
void wpath(const unsigned short *w, char *dst);              /* UTF-16 path to UTF-8, dst of 4096 */
/* the characters of the filled points of an OMR info, "." for none; *unsure counts points neither clearly filled nor blank; t as reg_page gives, NULL for one to one */
int omr_read(sub_model *m, unsigned short id, const image *im, const double *t, char *out, int cap, int *unsure);
/* dark connected parts of the area (origin bottom-left) at least minside wide and high, filling half their box or, with rings, outlines round a hole
   (not those inside a part found before); their boxes x1, y1, x2, y2, 5 into r, at most max; their number */
int img_parts(const image *im, int x1, int y1, int x2, int y2, int minside, int rings, int (*r)[5], int max);
/* a page's positioning marks of the template found on a sheet: t maps the template's points to the sheet's, x' = t[0] x + t[1], y' = t[2] y + t[3]
   (origin bottom-left), one to one when the page has no marks; the number of marks found, or -1 when none is */
int reg_page(sub_model *m, int page, const image *im, double *t);
void reg_box(const double *t, const sub_block *p, int *x1, int *y1, int *x2, int *y2);

#endif
