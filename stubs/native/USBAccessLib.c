/* Stand-in for USBAccessLib.dll (005 USBAccessLibrary) together with the USB printer it talks to.
 *
 * The printer named P is the plain file <dir>/P.usb, where <dir> is $USBACCESSLIB_DATA or else
 * the folder "Data" beside this library. Lines "key=value" ("#" starts a comment):
 *   MFG=<text>, CLS=<text>             the IEEE 1284 device-ID fields
 *   STSID=<n>                          the status type it reports (128, 129, 132, 133, ...)
 *   status=<text>                      its status string; status@<lcid>=<text> for a language
 *   supply=<color>,<remaining>,<supply status>      one a supply
 *   tray=<paper source name>,<current level>,<status string>   one a tray
 * PiGetPrinterStatus writes the status of the target printer to the named file as JSON:
 *   {"body":{"listStatus":[{"status_string":...}],
 *            "listSupplies":[{"color":...,"remaining":...,"supply_status":...}],
 *            "listInputInfor":[{"paper_source_name":...,"current_level":...,
 *                               "paper_source_status_string":...}]}}
 * every value a string; the supplies and trays only when detail is TRUE. */
#include "standin.h"

static char g_printer[512];
static char g_community[128] = "public";
static char g_language[32] = "0x0009";

/* The target printer's file, or NULL when none is set or it does not exist. */
static char *read_printer(void)
{
    char dir[1024], path[1600];
    if (!*g_printer)
        return NULL;
    standin_dir("USBACCESSLIB_DATA", dir, sizeof dir);
    snprintf(path, sizeof path, "%s/%s.usb", dir, g_printer);
    return read_all(path);
}

/* The value of key in text (cut to n bytes); returns whether it is there. */
static int value_of(const char *text, const char *key, char *out, size_t n)
{
    size_t k = strlen(key);
    const char *p;
    for (p = text; p && *p; p = strchr(p, '\n') ? strchr(p, '\n') + 1 : NULL)
        if (!strncmp(p, key, k) && p[k] == '=')
        {
            size_t len = strcspn(p + k + 1, "\r\n");
            snprintf(out, n, "%.*s", (int)len, p + k + 1);
            return 1;
        }
    return 0;
}

static void json_string(FILE *f, const char *s, size_t len)
{
    size_t i;
    fputc('"', f);
    for (i = 0; i < len; i++)
    {
        unsigned char c = (unsigned char)s[i];
        if (c == '"' || c == '\\')
            fprintf(f, "\\%c", c);
        else if (c < 0x20)
            fprintf(f, "\\u%04x", c);
        else
            fputc(c, f);
    }
    fputc('"', f);
}

/* Writes the rows "key=a,b,c" of text as a JSON array of objects with the given field names. */
static void json_rows(FILE *f, const char *text, const char *key, const char *const names[3])
{
    size_t k = strlen(key);
    const char *p;
    int first = 1;
    fputc('[', f);
    for (p = text; p && *p; p = strchr(p, '\n') ? strchr(p, '\n') + 1 : NULL)
    {
        const char *v = p + k + 1;
        size_t end = strcspn(v, "\r\n");
        int i;
        if (strncmp(p, key, k) || p[k] != '=')
            continue;
        fputs(first ? "{" : ",{", f);
        first = 0;
        for (i = 0; i < 3; i++)
        {
            size_t len = strcspn(v, ",\r\n");
            if (len > end)
                len = end;
            fprintf(f, "%s\"%s\":", i ? "," : "", names[i]);
            json_string(f, v, len);
            end -= len;
            v += len;
            if (end && *v == ',')
            {
                v++;
                end--;
            }
        }
        fputc('}', f);
    }
    fputc(']', f);
}

int PiSetCommunityName(const uint16_t *community)
{
    u16_to_utf8(community, g_community, sizeof g_community);
    return 1;
}

int PiSetTargetPrinter(const uint16_t *printer)
{
    char *text;
    u16_to_utf8(printer, g_printer, sizeof g_printer);
    text = read_printer();
    free(text);
    return text != NULL;
}

int PiSetLanguage(const uint16_t *language)
{
    u16_to_utf8(language, g_language, sizeof g_language);
    return *g_language != 0;
}

int PiGetPrinterStatus(const uint16_t *fileName, int detail)
{
    static const char *const supply[3] = { "color", "remaining", "supply_status" };
    static const char *const tray[3] = { "paper_source_name", "current_level", "paper_source_status_string" };
    char path[1024], key[64], status[1024] = "";
    char *text = read_printer();
    FILE *f;
    u16_to_utf8(fileName, path, sizeof path);
    if (!text || !*path || !(f = fopen(path, "w")))
    {
        free(text);
        return 0;
    }
    snprintf(key, sizeof key, "status@%s", g_language);
    if (!value_of(text, key, status, sizeof status))
        value_of(text, "status", status, sizeof status);
    fputs("{\"body\":{\"listStatus\":[{\"status_string\":", f);
    json_string(f, status, strlen(status));
    fputs("}],\"listSupplies\":", f);
    json_rows(f, detail ? text : NULL, "supply", supply);
    fputs(",\"listInputInfor\":", f);
    json_rows(f, detail ? text : NULL, "tray", tray);
    fputs("}}\n", f);
    free(text);
    return fclose(f) == 0;
}

/* STSID is the caller's int buffer: its first element gets the printer's status type. MFG
 * and CLS get the device-ID fields (at most 255 characters each). */
int PiCheckSupportPrinter(int *stsid, uint16_t *mfg, uint16_t *cls)
{
    char value[256];
    char *text = read_printer();
    if (!text)
        return 0;
    if (stsid && value_of(text, "STSID", value, sizeof value))
        stsid[0] = atoi(value);
    if (mfg && value_of(text, "MFG", value, sizeof value))
        utf8_to_u16(value, mfg, 256);
    if (cls && value_of(text, "CLS", value, sizeof value))
        utf8_to_u16(value, cls, 256);
    free(text);
    return 1;
}
