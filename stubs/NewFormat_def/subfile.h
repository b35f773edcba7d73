/* Stands in for the .sub template file of NewFormat_def.dll: the template model and its reader/writer, shared by the native stand-ins. */
#ifndef SUBFILE_H
#define SUBFILE_H

/* block types, as mainFrm's DEF_* */
enum { SUB_OMR_INFO = 3, SUB_OMR_POINT = 4, SUB_TXT = 5, SUB_CODE = 6, SUB_CODE8 = 7, SUB_SYN = 9, SUB_OCR = 10 };

typedef struct {
    unsigned char id, sheets, ftype;
    char code[64], name[512];
} sub_subject;

typedef struct {
    unsigned char id, sub, sheet, face, number, imgtype; /* face 'A'/'B', number (sheet-1)*2+1|2 */
    int dpi, h, w, imglen;
    unsigned char *img;                                  /* image bytes as given to AddImg */
} sub_page;

typedef struct {
    unsigned short id;
    unsigned char type, page;
    int x1, y1, x2, y2;                 /* source pixels, origin bottom-left */
    unsigned char used, seltype;        /* OMR_INFO used/selection; CODE used/type; OCR used */
    unsigned char regcnt, val;          /* OCR and CODE8 count; OCR score */
    unsigned char begin, end;           /* CODE */
    unsigned char outid, kind;          /* TXT output area, kind 0-5 */
    unsigned short selectid;            /* TXT */
    unsigned char dis, mainsyn;         /* SYN shape, main flag */
    unsigned short parent;              /* OMR_POINT: its OMR_INFO */
    unsigned char ch;                   /* OMR_POINT option character */
    int cx, cy;                         /* OMR_POINT question / item */
    double mf, bc;                      /* OMR_INFO full mark, step */
    char *score;                        /* OMR_INFO "s1|s2|..." or NULL */
} sub_block;

typedef struct {
    int nsub, npage, nblock, cap;
    sub_subject sub[32];
    sub_page page[255];
    sub_block *block;                   /* in creation order */
    unsigned short nextid;
    int omrpara[8];
    unsigned char outdpi[16];
} sub_model;

void sub_clear(sub_model *m);                        /* frees and empties */
int sub_save(const sub_model *m, const char *path);  /* 1, or -1 */
int sub_load(sub_model *m, const char *path);        /* 1, or -1 leaving m untouched */
sub_block *sub_find(sub_model *m, unsigned short id);
sub_page *sub_page_find(sub_model *m, int id);
void sub_path(char *dst, const char *src);           /* Windows path to a Unix one, dst of 4096 */

#endif
