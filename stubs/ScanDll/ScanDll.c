/* Stands for ScanDll.dll (scanner and ET199 dongle): the sheets come in from the folder db.ini [ScanDll] dir names, in name order, front then back; images are joined for real; no dongle is ever present. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <dlfcn.h>
#include "../RegDll/sheet.h"

static char dir[4096];
static struct dirent **files;
static int nfiles, pos = -1;

/* the scanner's folder from db.ini beside this library */
int SetTwainScaner(void)
{
    Dl_info di;
    char ini[4096], line[4096];
    FILE *f;
    int in = 0;
    dir[0] = 0;
    if (!dladdr((void *)SetTwainScaner, &di)) return -1;
    snprintf(ini, sizeof ini, "%s", di.dli_fname);
    strcpy(strrchr(ini, '/') ? strrchr(ini, '/') + 1 : ini, "db.ini");
    if (!(f = fopen(ini, "r"))) return -1;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '[') in = strcmp(line, "[ScanDll]") == 0;
        else if (in && strncmp(line, "dir=", 4) == 0) sub_path(dir, line + 4);
    }
    fclose(f);
    return dir[0] ? 1 : -1;
}

static int jpg(const struct dirent *e)
{
    size_t n = strlen(e->d_name);
    return n > 4 && strcasecmp(e->d_name + n - 4, ".jpg") == 0;
}

/* feeds the folder's sheets: their number */
int Scan(void)
{
    while (nfiles > 0) free(files[--nfiles]);
    free(files);
    files = NULL;
    pos = 0;
    nfiles = dir[0] ? scandir(dir, &files, jpg, alphasort) : -1;
    if (nfiles < 0) { nfiles = 0; return -1; }
    return nfiles / 2;
}

/* 1 while a whole sheet waits in the feeder */
int GetScanState(void) { return pos >= 0 && pos + 1 < nfiles ? 1 : 0; }

/* the waiting sheet's face into sbfilename; the folder's images are upright, so angle turns nothing */
int GetJpgFile(const char *sbfilename, char face, int angle)
{
    char src[8192], dst[4096], buf[65536];
    FILE *in, *out;
    size_t n;
    (void)angle;
    if (!GetScanState()) return -1;
    snprintf(src, sizeof src, "%s/%s", dir, files[pos + (face == 'B')]->d_name);
    sub_path(dst, sbfilename);
    if (!(in = fopen(src, "rb"))) return -1;
    if (!(out = fopen(dst, "wb"))) { fclose(in); return -1; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    if (face == 'B') pos += 2;
    return fclose(out) == 0 ? 1 : -1;
}

int CloseScanner(void)
{
    while (nfiles > 0) free(files[--nfiles]);
    free(files);
    files = NULL;
    pos = -1;
    return 1;
}

/* f2 joined below f1 into f3 */
int JpgJoinJpg(const char *f1, const char *f2, const char *f3)
{
    image a, b, c;
    int y, r = -1;
    if (img_load(f1, &a) < 0) return -1;
    if (img_load(f2, &b) == 0) {
        c.w = a.w > b.w ? a.w : b.w; c.h = a.h + b.h;
        c.rgb = malloc((size_t)c.w * c.h * 3);
        memset(c.rgb, 255, (size_t)c.w * c.h * 3);
        for (y = 0; y < a.h; y++) memcpy(c.rgb + (size_t)y * c.w * 3, a.rgb + (size_t)y * a.w * 3, (size_t)a.w * 3);
        for (y = 0; y < b.h; y++) memcpy(c.rgb + (size_t)(a.h + y) * c.w * 3, b.rgb + (size_t)y * b.w * 3, (size_t)b.w * 3);
        r = img_save(&c, f3);
        img_free(&c);
    }
    img_free(&a); img_free(&b);
    return r;
}

/* 1 = dongle found; there is none */
int CheckDog_et199(void)
{
    return 0;
}

/* serial number of the dongle: none to read */
int GetSno_et199(char *sno)
{
    if (sno) sno[0] = 0;
    return -1;
}
