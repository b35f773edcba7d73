/* Image work shared by the recognition, scanner and editor image stand-ins: JPEG/BMP decoding, JPEG and BMP writing, OMR marks of a template read from a sheet. */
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
/* the characters of the filled points of an OMR info, "." for none; *unsure counts points neither clearly filled nor blank */
int omr_read(sub_model *m, unsigned short id, const image *im, char *out, int cap, int *unsure);

#endif
