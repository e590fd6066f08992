/*
 * Stand-in for WIA.dll, the vendor scanner host that PrintScanHub/src/Common/NativeMethods.cs
 * imports (Cdecl), together with the scanners it drives. It lists, reads and scans the simulated
 * scanners described in the plain file that the environment variable WIA_SCANNERS names, else in
 * Data/Scanners.txt beside this library (no such file: no scanners). The file is read anew by each
 * call that looks a scanner up. The variable is read with getenv: set it before the process starts
 * (Environment.SetEnvironmentVariable of .NET on Linux does not reach the native environment).
 *
 * The file: a line "[scanner]" starts a scanner; then lines "Key=Value" (keys match in any case;
 * lines starting with '#' are comments):
 *   DeviceID, ScannerIconName, Manufacturer, ModelName, DeviceManufacturer, ConnectType (NET, USB,
 *   ...), IpAddress, ScanToPCType, PortName, FriendlyName, PrinterModel: the record's 11 fields;
 *   Intents       answer to WIA_IPS_CUR_INTENT (6146), e.g. COLOR,GRAYSCALE,MONOCHROME
 *   Sources       answer to WIA_DPS_DOCUMENT_HANDLING_CAPABILITIES (3086), e.g. FLAT,FEED,DUP
 *   BedWidth, BedHeight                 WIA_DPS_HORIZONTAL/VERTICAL_BED_SIZE (3074/3075)
 *   FeederWidth, FeederHeight           WIA_DPS_HORIZONTAL/VERTICAL_SHEET_FEED_SIZE (3076/3077)
 *   FeederMinWidth, FeederMinHeight     WIA_DPS_MIN_HORIZONTAL/VERTICAL_SHEET_FEED_SIZE (3104/3105)
 *                 (sizes in thousandths of an inch, as WIA gives them)
 *   Brightness, Contrast  WIA_IPS_BRIGHTNESS/CONTRAST (6154/6155) as "min,nominal,max,step"
 *   ResolutionsFlatbed, ResolutionsFeeder  the resolution ranges, e.g. 100,200,300,600
 *   FeederPages   sheets in the feeder (a duplex scan gives two pages a sheet); 0 = empty
 *   Picture       the page picture (any format ImageMagick reads), relative to the file's folder
 *   any other key, e.g. IPAddress or IconPath, is a value that getIpAddress (by PortName) and
 *   getIconPath (by ModelName) look up by its name; a section may also describe a printer.
 *
 * EnumerateDevices writes the records separated by '*' (Constants.starSplit), each record's fields
 * separated by '|' (Constants.endSplit); in remove mode only the DeviceIDs, separated by '*'.
 * ScanDocument_V2 scans synchronously on the caller's thread: each page is the picture resized to
 * lXextent x lYextent pixels at lXres/lYres dpi (lColor 2 grayscale, 4 black and white), written as
 * "Page<n>.png" (the first free n) into OutPutPath; the image path callback gets its path, the
 * error-code callback 120 before each next page and 100 when done, or 110 (stop) instead of the
 * next page once StopScanning_V2(true) was called (e.g. from a callback). Codes it sends:
 * 0 connected (SCANERRORCODE.WIA), 1 general error, 3 paper empty (feeder empty), 21 no such device,
 * 100 done, 110 stopped, 120 next page.
 *
 * Marshalling as NativeMethods declares it: CharSet.Auto strings and StringBuilders are UTF-8 here
 * (.NET on Linux), CharSet.Unicode and LPWStr ones UTF-16 (uint16_t); bool is a 4-byte BOOL.
 * WIAScanData is passed by reference with the layout of struct wia_scan_data below
 * (LayoutKind.Sequential, CharSet.Unicode).
 */
#include "standin.h"
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <wand/MagickWand.h>

#define WIA_OK 0
#define WIA_ERROR_GENERAL_ERROR 1
#define WIA_ERROR_PAPER_EMPTY 3
#define WIA_S_NO_DEVICE_AVAILABLE 21
#define SCAN_DONE 100
#define WIA_STOP_SCANNING 110
#define SCAN_NEXT_PAGE 120
#define MAX_SCANNERS 32
#define MAX_KEYS 64

typedef void (*error_code_cb)(int code);
typedef void (*path_cb)(const uint16_t *path);
typedef void (*message_cb)(const uint16_t *message, int line);
typedef void (*hresult_cb)(const uint16_t *message);

/* The layout of the managed WIAScanData, field for field. */
struct wia_scan_data
{
    int32_t iModeInputSource, lXpos, lYpos, lOrientation, lPageSize, lXextent, lYextent;
    int32_t lBrightness, lContrast, lColor, lXres, lYres, lPageWidth, lPageHeight;
    int32_t lXresMin, lYresMin, lDocumentSize;
    int32_t iSSegmentation, iSSegmentationAgain;
    const uint16_t *DeviceID;
    const uint16_t *OutPutPath;
    int32_t iSScanAnother, lScanAnotherIndex;
};

struct scanner
{
    int count;
    char *keys[MAX_KEYS];
    char *values[MAX_KEYS];
};

static char *s_text;
static char s_folder[4096];
static struct scanner s_scanners[MAX_SCANNERS];
static int s_count;
static int s_current = -1;
static volatile int s_stop;
static error_code_cb s_error_code;
static path_cb s_path;
static message_cb s_message;
static hresult_cb s_hresult;

__attribute__((constructor)) static void start(void)
{
    MagickWandGenesis();
}

static const struct { int id; const char *key; } s_properties[] = {
    { 6146, "Intents" }, { 3086, "Sources" }, { 3074, "BedWidth" }, { 3075, "BedHeight" },
    { 3076, "FeederWidth" }, { 3077, "FeederHeight" }, { 3104, "FeederMinWidth" },
    { 3105, "FeederMinHeight" }, { 6154, "Brightness" }, { 6155, "Contrast" },
};

/* Passes a message to the registered message callback (and to the HRESULT one for an error). */
static void note(const char *text, int line)
{
    uint16_t wide[1024];
    utf8_to_u16(text, wide, 1024);
    if (s_message)
    {
        s_message(wide, line);
    }
    if (s_hresult && strstr(text, "ERROR"))
    {
        s_hresult(wide);
    }
}

static void send_code(int code)
{
    if (s_error_code)
    {
        s_error_code(code);
    }
}

/*
 * Reads the file that WIA_SCANNERS names, else Data/Scanners.txt beside this library, into
 * s_scanners; 0 when WIA_SCANNERS names a file that cannot be read.
 */
static int load(void)
{
    const char *name = getenv("WIA_SCANNERS");
    char fallback[4096];
    int named = name && *name;
    free(s_text);
    s_text = NULL;
    s_count = 0;
    if (!named)
    {
        standin_dir("WIA_SCANNERS", fallback, sizeof fallback - 16);
        strcat(fallback, "/Scanners.txt");
        name = fallback;
    }
    FILE *file = fopen(name, "rb");
    if (!file)
    {
        return !named;
    }
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    rewind(file);
    s_text = calloc(1, size + 1);
    size = (long)fread(s_text, 1, size, file);
    fclose(file);
    snprintf(s_folder, sizeof s_folder, "%s", name);
    char *slash = strrchr(s_folder, '/');
    if (slash) { slash[1] = 0; } else { s_folder[0] = 0; }

    for (char *line = strtok(s_text, "\r\n"); line; line = strtok(NULL, "\r\n"))
    {
        char *equals = strchr(line, '=');
        if (line[0] == '[' && s_count < MAX_SCANNERS)
        {
            s_scanners[s_count++].count = 0;
        }
        else if (line[0] != '#' && equals && s_count > 0 && s_scanners[s_count - 1].count < MAX_KEYS)
        {
            struct scanner *scanner = &s_scanners[s_count - 1];
            *equals = 0;
            scanner->keys[scanner->count] = line;
            scanner->values[scanner->count++] = equals + 1;
        }
    }
    return 1;
}

static const char *value(int index, const char *key)
{
    for (int i = 0; index >= 0 && index < s_count && i < s_scanners[index].count; i++)
    {
        if (strcasecmp(s_scanners[index].keys[i], key) == 0)
        {
            return s_scanners[index].values[i];
        }
    }
    return "";
}

static int find(const char *key, const char *wanted)
{
    for (int i = 0; i < s_count; i++)
    {
        if (strcmp(value(i, key), wanted) == 0)
        {
            return i;
        }
    }
    return -1;
}

/* Copies text into a StringBuilder buffer of size bytes; 1 when there was something to copy. */
static int answer(const char *text, char *out, size_t size)
{
    snprintf(out, size, "%s", text);
    return *text != 0;
}

int WiaGetNumDevices(int32_t *iDeviceNum, int32_t bOSPlatform)
{
    (void)bOSPlatform;
    int loaded = load();
    *iDeviceNum = s_count;
    return loaded;
}

int EnumerateDevices(char *arrayScannerDevice, int32_t isRemoveDevice, int32_t iDeviceNum)
{
    static const char *fields[] = { "DeviceID", "ScannerIconName", "Manufacturer", "ModelName",
        "DeviceManufacturer", "ConnectType", "IpAddress", "ScanToPCType", "PortName", "FriendlyName",
        "PrinterModel" };
    size_t size = (size_t)iDeviceNum * 1024, used = 0;
    if (!load() || size == 0)
    {
        return 0;
    }
    arrayScannerDevice[0] = 0;
    for (int i = 0; i < s_count && i < iDeviceNum; i++)
    {
        for (int f = 0; f < (isRemoveDevice ? 1 : 11); f++)
        {
            const char *separator = f > 0 ? "|" : i > 0 ? "*" : "";
            int n = snprintf(arrayScannerDevice + used, size - used, "%s%s", separator, value(i, fields[f]));
            used = used + n < size ? used + n : size - 1;
        }
    }
    return 1;
}

int CreateDeviceAndCheckConnect(const uint16_t *strDeviceId)
{
    char id[1024];
    load();
    s_current = find("DeviceID", u16_to_utf8(strDeviceId, id, sizeof id));
    return s_current >= 0 ? WIA_OK : WIA_S_NO_DEVICE_AVAILABLE;
}

void Release(void)
{
    s_current = -1;
}

int GetProperty(int32_t PropertyId, char *arrayData)
{
    for (size_t i = 0; s_current >= 0 && i < sizeof s_properties / sizeof s_properties[0]; i++)
    {
        if (s_properties[i].id == PropertyId)
        {
            return answer(value(s_current, s_properties[i].key), arrayData, 128);
        }
    }
    return 0;
}

int GetRangeResolutionForFlatbed(char *arrayData)
{
    return s_current >= 0 && answer(value(s_current, "ResolutionsFlatbed"), arrayData, 128);
}

int GetRangeResolutionForFeeder(char *arrayData)
{
    return s_current >= 0 && answer(value(s_current, "ResolutionsFeeder"), arrayData, 128);
}

/* The registry-style lookups: the value named KeyName of the device whose match field is DeviceName. */
static int lookup(const char *match, const uint16_t *DeviceName, const uint16_t *KeyName, uint16_t *out)
{
    char name[1024], key[256];
    load();
    int index = find(match, u16_to_utf8(DeviceName, name, sizeof name));
    const char *text = value(index, u16_to_utf8(KeyName, key, sizeof key));
    utf8_to_u16(text, out, 512);
    return *text != 0;
}

int getIpAddress(const uint16_t *DeviceName, const uint16_t *KeyName, uint16_t *ipAddress)
{
    return lookup("PortName", DeviceName, KeyName, ipAddress);
}

int getIconPath(const uint16_t *DeviceName, const uint16_t *KeyName, uint16_t *iconPath)
{
    return lookup("ModelName", DeviceName, KeyName, iconPath);
}

void GetErrorCode_V2(error_code_cb callbackErrorCode) { s_error_code = callbackErrorCode; }
void GetImagePath_V2(path_cb callbackImagepath) { s_path = callbackImagepath; }
void GetMessageError(message_cb callbackMessageError) { s_message = callbackMessageError; }
void GetErrorHRESULT(hresult_cb callbackMessageError) { s_hresult = callbackMessageError; }

int StopScanning_V2(int32_t stopScan)
{
    s_stop = stopScan;
    return 1;
}

/* Writes one page: the picture at the asked size, colour and resolution. */
static int write_page(const struct wia_scan_data *data, const char *picture, const char *path)
{
    MagickWand *wand = NewMagickWand();
    int ok = MagickReadImage(wand, picture)
        && MagickResizeImage(wand, data->lXextent, data->lYextent, LanczosFilter, 1.0)
        && (data->lColor != 2 || MagickSetImageType(wand, GrayscaleType))
        && (data->lColor != 4 || MagickSetImageType(wand, BilevelType))
        && MagickSetImageUnits(wand, PixelsPerInchResolution)
        && MagickSetImageResolution(wand, data->lXres, data->lYres)
        && MagickWriteImage(wand, path);
    if (!ok)
    {
        ExceptionType type;
        char *text = MagickGetException(wand, &type);
        char message[1024];
        snprintf(message, sizeof message, "ScanDocument_V2 ERROR: %s: ", text);
        note(message, __LINE__);
        MagickRelinquishMemory(text);
    }
    DestroyMagickWand(wand);
    return ok;
}

int ScanDocument_V2(const struct wia_scan_data *data)
{
    char id[1024], folder[4096], picture[8192], path[8192];
    uint16_t wide[8192];
    s_stop = 0;
    load();
    int index = find("DeviceID", u16_to_utf8(data->DeviceID, id, sizeof id));
    if (index < 0)
    {
        note("ScanDocument_V2 ERROR: no such device: ", __LINE__);
        send_code(WIA_S_NO_DEVICE_AVAILABLE);
        return 0;
    }
    const char *name = value(index, "Picture");
    snprintf(picture, sizeof picture, "%s%s", name[0] == '/' ? "" : s_folder, name);
    u16_to_utf8(data->OutPutPath, folder, sizeof folder);

    int pages = data->iModeInputSource == 0 ? 1 : atoi(value(index, "FeederPages")) * (data->iModeInputSource == 2 ? 2 : 1);
    if (pages <= 0)
    {
        send_code(WIA_ERROR_PAPER_EMPTY);
        return 1;
    }
    for (int page = 1, number = 1; page <= pages; page++)
    {
        if (s_stop)
        {
            send_code(WIA_STOP_SCANNING);
            return 1;
        }
        if (page > 1)
        {
            send_code(SCAN_NEXT_PAGE);
        }
        do
        {
            snprintf(path, sizeof path, "%s/Page%d.png", folder, number++);
        } while (access(path, F_OK) == 0);
        if (!write_page(data, picture, path))
        {
            send_code(WIA_ERROR_GENERAL_ERROR);
            return 0;
        }
        note("ScanDocument_V2: page written: ", __LINE__);
        if (s_path)
        {
            utf8_to_u16(path, wide, 8192);
            s_path(wide);
        }
    }
    send_code(SCAN_DONE);
    return 1;
}
