/*
 * A plain stand-in for the handheld scanner device and its native library btScanLib.dll,
 * which can't be had here: the device, its decoder and its OCR engine are not rebuilt.
 * What lies in front of the scanner is the text file named by the environment variable
 * BTSCAN_INPUT, one code a line: its symbology number, a space, its data.
 * Built with gcc into libbtScanLib.dll.so, which DllImport("btScanLib.dll") loads on Linux
 * (stubs/btScanLib.targets). Strings come as UTF-16 (CharSet.Unicode), structs are laid out
 * as LibDef, and each call returns 0 for success and non-zero for a failure.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define VERSION "1.0.0-stand-in"
#define MAX_LINE 1024
#define MAX_RESULTS 64
#define MAX_ENTRIES 256
#define OCR_TEXT 256            /* SizeConst of each OCR report's text in LibDef */
#define NO_IMAGE 0xF5F5F5F5u    /* what the wrapper writes where the caller passed no image */
#define FRAME_WIDTH 320
#define FRAME_HEIGHT 240

/* BT_SCAN_OCR_REPORT, _REPORT2, _REPORT_MULTI_STR and _REPORT_DATE_CHOICE */
typedef struct { uint16_t ocrData[OCR_TEXT]; } ocr_report;
/* BT_SCAN_OCR_REPORT_IMAGE and _IMAGE2 */
typedef struct { uint32_t count, ImageRotate; } ocr_image;
/* BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR */
typedef struct { uint32_t ImageRotate; } ocr_image_multi_str;
/* BT_SCAN_OCR_REPORT_PASSPORT */
typedef struct { uint8_t discretionOfIssuingState; int32_t sex; } ocr_passport;

static struct { uint16_t symbol; char data[MAX_LINE]; } results[MAX_RESULTS];
static struct { uint32_t id; int32_t value; } properties[MAX_ENTRIES];
static struct { uint16_t number, valid, LMargin, RMargin; char target[MAX_LINE]; } formats[MAX_ENTRIES];
static int result_count, property_count, format_count, enabled, marker, led, service_enabled;
static uint8_t frame[FRAME_WIDTH * FRAME_HEIGHT];   /* a blank grey-scale frame */

/* Strings and files */

static size_t convert(const char *to, const char *from, const void *in, size_t in_size, void *out, size_t out_size)
{
    iconv_t cd = iconv_open(to, from);
    char *source = (char *)in, *target = out;

    if (cd == (iconv_t)-1)
        return 0;
    iconv(cd, &source, &in_size, &target, &out_size);
    iconv_close(cd);
    return target - (char *)out;
}

/* a string of the wrapper's as UTF-8; fails on a null string */
static int from_wide(const uint16_t *text, char *out, size_t size)
{
    size_t length = 0;

    if (!text)
        return 0;
    while (text[length])
        length++;
    out[convert("UTF-8", "UTF-16LE", text, length * 2, out, size - 1)] = 0;
    return 1;
}

/* UTF-8 text into a fixed UTF-16 field of count characters, cut to fit */
static void to_wide(const char *text, uint16_t *out, size_t count)
{
    out[convert("UTF-16LE", "UTF-8", text, strlen(text), out, (count - 1) * 2) / 2] = 0;
}

static FILE *open_file(const uint16_t *filename, const char *mode)
{
    char path[MAX_LINE];

    return from_wide(filename, path, sizeof path) ? fopen(path, mode) : NULL;
}

/* a save onto an existing file fails unless overwrite is set */
static FILE *open_for_save(const uint16_t *filename, int overwrite)
{
    return open_file(filename, overwrite ? "w" : "wx");
}

/* Setting */

static int set_property(uint32_t id, int32_t value)
{
    int i = 0;

    while (i < property_count && properties[i].id != id)
        i++;
    if (i == MAX_ENTRIES)
        return 1;
    if (i == property_count)
        property_count++;
    properties[i].id = id;
    properties[i].value = value;
    return 0;
}

int btScanSetProperty(uint32_t id, const int32_t *prop)
{
    return prop ? set_property(id, *prop) : 1;
}

int btScanGetProperty(uint32_t id, int32_t *prop)
{
    for (int i = 0; prop && i < property_count; i++)
        if (properties[i].id == id) {
            *prop = properties[i].value;
            return 0;
        }
    return 1;
}

int btScanSaveConfig(const uint16_t *filename, int overwrite)
{
    FILE *file = open_for_save(filename, overwrite);

    if (!file)
        return 1;
    for (int i = 0; i < property_count; i++)
        fprintf(file, "%u %d\n", properties[i].id, properties[i].value);
    return fclose(file) != 0;
}

int btScanLoadConfig(const uint16_t *filename)
{
    FILE *file = open_file(filename, "r");
    uint32_t id;
    int32_t value;

    if (!file)
        return 1;
    while (fscanf(file, "%u %d", &id, &value) == 2)
        set_property(id, value);
    fclose(file);
    return 0;
}

static int register_format(uint16_t number, uint16_t valid, const char *target, uint16_t LMargin, uint16_t RMargin)
{
    int i = 0;

    while (i < format_count && formats[i].number != number)
        i++;
    if (i == MAX_ENTRIES)
        return 1;
    if (i == format_count)
        format_count++;
    formats[i].number = number;
    formats[i].valid = valid;
    formats[i].LMargin = LMargin;
    formats[i].RMargin = RMargin;
    snprintf(formats[i].target, sizeof formats[i].target, "%s", target);
    return 0;
}

int btScanRegisterFormat(uint16_t FormatNumber, uint16_t valid, const uint16_t *target, uint16_t LMargin, uint16_t RMargin)
{
    char text[MAX_LINE];

    return from_wide(target, text, sizeof text) ? register_format(FormatNumber, valid, text, LMargin, RMargin) : 1;
}

int btScanSaveOCRConfig(const uint16_t *filename, int overwrite)
{
    FILE *file = open_for_save(filename, overwrite);

    if (!file)
        return 1;
    for (int i = 0; i < format_count; i++)
        fprintf(file, "%hu %hu %hu %hu %s\n", formats[i].number, formats[i].valid,
                formats[i].LMargin, formats[i].RMargin, formats[i].target);
    return fclose(file) != 0;
}

int btScanLoadOCRConfig(const uint16_t *filename)
{
    FILE *file = open_file(filename, "r");
    char line[MAX_LINE * 2], target[MAX_LINE];
    uint16_t number, valid, LMargin, RMargin;

    if (!file)
        return 1;
    while (fgets(line, sizeof line, file)) {
        target[0] = 0;
        if (sscanf(line, "%hu %hu %hu %hu %1023[^\n]", &number, &valid, &LMargin, &RMargin, target) >= 4)
            register_format(number, valid, target, LMargin, RMargin);
    }
    fclose(file);
    return 0;
}

/* Control */

int btScanEnable(void)
{
    enabled = 1;
    return 0;
}

int btScanDisable(void)
{
    enabled = 0;
    return 0;
}

int btScanMarker(int on, int light)
{
    marker = on;
    led = light;
    return 0;
}

/* trigger 1 reads every code in front of the scanner; any other value lets go */
int btScanSoftTrigger(int trigger)
{
    const char *input = getenv("BTSCAN_INPUT");
    char line[MAX_LINE];
    FILE *file;
    int at;

    if (trigger != 1)
        return 0;
    result_count = 0;
    if (!enabled || !input || !(file = fopen(input, "r")))
        return 1;
    while (result_count < MAX_RESULTS && fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = 0;
        at = 0;
        if (sscanf(line, "%hu %n", &results[result_count].symbol, &at) == 1 && line[at])
            strcpy(results[result_count++].data, line + at);
    }
    fclose(file);
    return result_count == 0;
}

int btScanGetResultCount(void)
{
    return result_count;
}

int btScanGetDataSize(uint32_t index)
{
    return index < (uint32_t)result_count ? (int)strlen(results[index].data) : -1;
}

/* BT_SCAN_REPORT and BT_SCAN_QR_REPORT hold nothing: the code comes back in codeData */
int btScanGetData(uint32_t index, uint8_t *codeData, void *report, void *qr_report)
{
    if (index >= (uint32_t)result_count || !codeData)
        return 1;
    memcpy(codeData, results[index].data, strlen(results[index].data));
    return 0;
}

int btScanGetStringSize(void)
{
    return btScanGetDataSize(0);
}

int btScanGetString(uint8_t *codeData, uint16_t *symbol)
{
    if (btScanGetData(0, codeData, NULL, NULL) != 0)
        return 1;
    *symbol = results[0].symbol;
    return 0;
}

/* the text of the first code read */
static int read_ocr(ocr_report *report)
{
    if (!result_count)
        return 1;
    to_wide(results[0].data, report->ocrData, OCR_TEXT);
    return 0;
}

int btScanGetOCRData(ocr_report *report, ocr_image *image)
{
    if (read_ocr(report) != 0)
        return 1;
    if (image->ImageRotate != NO_IMAGE)
        image->count = image->ImageRotate = 0;
    return 0;
}

int btScanGetOCRData2(ocr_report *report, ocr_image *image, ocr_passport *passport)
{
    if (btScanGetOCRData(report, image) != 0)
        return 1;
    if (passport->discretionOfIssuingState != 245 || passport->sex != -1)
        passport->discretionOfIssuingState = passport->sex = 0;
    return 0;
}

/* the text of every code read, one a line */
int btScanGetOCRDataMultiStr(ocr_report *report, ocr_image_multi_str *image)
{
    char text[OCR_TEXT * 4];
    size_t length = 0;

    if (!result_count)
        return 1;
    for (int i = 0; i < result_count && length < sizeof text; i++)
        length += snprintf(text + length, sizeof text - length, i ? "\n%s" : "%s", results[i].data);
    to_wide(text, report->ocrData, OCR_TEXT);
    if (image->ImageRotate != NO_IMAGE)
        image->ImageRotate = 0;
    return 0;
}

int btScanGetOCRDateChoice(ocr_report *report)
{
    return read_ocr(report);
}

/* Utility */

int btGetScanLibCoreVersion(uint16_t *libVersion)
{
    if (!libVersion)
        return 1;
    to_wide(VERSION, libVersion, sizeof VERSION);
    return 0;
}

/* accepts a non-empty code, zero-terminated */
int btScanCheckCode(uint32_t symbol, const uint8_t *codeData)
{
    return !codeData || !codeData[0];
}

/* keystrokes and clipboard alike go to standard output */
int btScanPrintString(const uint16_t *strPrint, uint32_t addKey, int clipboard)
{
    char text[MAX_LINE * 4];

    if (!from_wide(strPrint, text, sizeof text))
        return 1;
    fputs(text, stdout);
    if (addKey)
        putchar((int)addKey);
    fflush(stdout);
    return 0;
}

/* a blank picture, as a binary PGM, whatever the format and light */
int btImageShot(const uint16_t *filename, int overwrite, uint32_t format, int light)
{
    FILE *file = open_for_save(filename, overwrite);

    if (!file)
        return 1;
    fprintf(file, "P5\n%d %d\n255\n", FRAME_WIDTH, FRAME_HEIGHT);
    fwrite(frame, 1, sizeof frame, file);
    return fclose(file) != 0;
}

int btImageLive(void **bitmap, void *screen)
{
    *bitmap = frame;
    return 0;
}

int btScanSetServiceEnable(int enable)
{
    service_enabled = enable;
    return 0;
}

int btScanGetServiceEnable(int *enable)
{
    *enable = service_enabled;
    return 0;
}

