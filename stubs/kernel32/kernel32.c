/* Stands for Windows kernel32.dll: GetPrivateProfileString/WritePrivateProfileString on UTF-8 INI files. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static void fixpath(const char *in, char *out, size_t n)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < n; i++) out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
}

static char *trim(char *s)
{
    char *e;
    while (*s && isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* reads the whole file; returns malloc'd text or NULL */
static char *readall(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *buf;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END); n = ftell(f); fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    if ((unsigned char)buf[0] == 0xEF && (unsigned char)buf[1] == 0xBB && (unsigned char)buf[2] == 0xBF)
        memmove(buf, buf + 3, n - 2);
    return buf;
}

/* is line a section header named sec (sec NULL: any header) */
static int issection(const char *line, const char *sec)
{
    char tmp[1024], *t, *e;
    strncpy(tmp, line, sizeof tmp - 1); tmp[sizeof tmp - 1] = 0;
    t = trim(tmp);
    if (*t != '[' || !(e = strchr(t, ']'))) return 0;
    *e = 0;
    return sec == NULL || strcasecmp(trim(t + 1), sec) == 0;
}

/* does line hold key; sets *val to the value text */
static int iskey(const char *line, const char *key, char *val, size_t n)
{
    char tmp[4096], *t, *eq;
    strncpy(tmp, line, sizeof tmp - 1); tmp[sizeof tmp - 1] = 0;
    if (!(eq = strchr(tmp, '='))) return 0;
    *eq = 0;
    t = trim(tmp);
    if (*t == ';' || strcasecmp(t, key) != 0) return 0;
    if (val) { strncpy(val, trim(eq + 1), n - 1); val[n - 1] = 0; }
    return 1;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def,
                             char *ret, int size, const char *file)
{
    char path[4096], val[4096];
    char *text, *line, *save = NULL;
    int insec = 0, found = 0;
    size_t len;
    if (size <= 0) return 0;
    strncpy(val, def ? def : "", sizeof val - 1); val[sizeof val - 1] = 0;
    fixpath(file, path, sizeof path);
    text = readall(path);
    if (text && section && key)
    {
        for (line = strtok_r(text, "\r\n", &save); line && !found; line = strtok_r(NULL, "\r\n", &save))
        {
            if (issection(line, NULL)) insec = issection(line, section);
            else if (insec && iskey(line, key, val, sizeof val)) found = 1;
        }
    }
    free(text);
    len = strlen(val);
    if (len > (size_t)size - 1) len = size - 1;
    memcpy(ret, val, len);
    ret[len] = 0;
    return (long)len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *file)
{
    char path[4096];
    char *text, *line, *next;
    int insec = 0, done = 0, seenSec = 0;
    FILE *f;
    if (!section) return 0;
    fixpath(file, path, sizeof path);
    text = readall(path);
    if (!(f = fopen(path, "wb"))) { free(text); return 0; }
    for (line = text; line && *line; line = next)
    {
        next = strchr(line, '\n');
        if (next) *next++ = 0;
        if (*line && line[strlen(line) - 1] == '\r') line[strlen(line) - 1] = 0;
        if (issection(line, NULL))
        {
            if (insec && !done && key && val) { fprintf(f, "%s=%s\n", key, val); done = 1; }
            insec = issection(line, section);
            if (insec) seenSec = 1;
            if (insec && !key) continue;          /* key NULL: delete the section */
        }
        else if (insec)
        {
            if (!key) continue;
            if (iskey(line, key, NULL, 0))
            {
                if (val && !done) fprintf(f, "%s=%s\n", key, val);
                done = 1;                         /* val NULL: delete the key */
                continue;
            }
        }
        fprintf(f, "%s\n", line);
    }
    if (key && val && !done)
    {
        if (!seenSec) fprintf(f, "[%s]\n", section);
        fprintf(f, "%s=%s\n", key, val);
    }
    fclose(f);
    free(text);
    return 1;
}
