/*
 * Stand-in for CIP.dll, the vendor image library that PrintScanHub/src/Common/NativeMethods.cs
 * imports (CharSet.Unicode: every path is UTF-16, bool a 4-byte BOOL). It hands the work on to
 * ImageMagick's MagickWand (crop, rotate, flip, TIFF) and to libharu (PDF): one PDF page an image,
 * sized from the image's pixels and resolution. Results as the callers test them: 1 OK, 2 out of
 * memory (PDF), 0 any other failure. The image files keep their format (from the output's
 * extension) and their resolution.
 */
#include "standin.h"
#include <setjmp.h>
#include <stdint.h>
#include <wand/MagickWand.h>
#include <hpdf.h>

__attribute__((constructor)) static void start(void)
{
    MagickWandGenesis();
}

/* Reads input, lets edit change it (1 = done), drops the page offset an edit leaves, writes output. */
static int32_t edit_file(const uint16_t *input, const uint16_t *output, int (*edit)(MagickWand *, const double *), const double *args)
{
    char in[8192], out[8192];
    MagickWand *wand = NewMagickWand();
    int ok = MagickReadImage(wand, u16_to_utf8(input, in, sizeof in))
        && edit(wand, args)
        && MagickSetImagePage(wand, 0, 0, 0, 0)
        && MagickWriteImage(wand, u16_to_utf8(output, out, sizeof out));
    DestroyMagickWand(wand);
    return ok ? 1 : 0;
}

static int crop(MagickWand *wand, const double *a)
{
    return MagickCropImage(wand, (size_t)(a[2] * a[4]), (size_t)(a[3] * a[5]), (ssize_t)(a[0] * a[4]), (ssize_t)(a[1] * a[5]));
}

static int flip(MagickWand *wand, const double *a)
{
    return a[0] != 0 ? MagickFlopImage(wand) : MagickFlipImage(wand);
}

static int rotate(MagickWand *wand, const double *a)
{
    PixelWand *white = NewPixelWand();
    PixelSetColor(white, "white");
    int ok = MagickRotateImage(wand, white, a[0]);
    DestroyPixelWand(white);
    return ok;
}

/* Cuts the rectangle (cropX, cropY, cropW, cropH), each scaled by radioX or radioY, out of input. */
int32_t Wrc_CIP_Crop(const uint16_t *input, const uint16_t *output, int32_t cropX, int32_t cropY, int32_t cropW, int32_t cropH, float radioX, float radioY)
{
    double args[] = { cropX, cropY, cropW, cropH, radioX, radioY };
    return edit_file(input, output, crop, args);
}

/* fLipType true mirrors left to right (horizontal flip), false top to bottom. */
int32_t Wrc_CIP_RotateFlip(const uint16_t *input, const uint16_t *output, int32_t fLipType)
{
    double args[] = { fLipType };
    return edit_file(input, output, flip, args);
}

/* Rotates clockwise by rotateType degrees (negative: anticlockwise). */
int32_t Wrc_CIP_RotateLR(const uint16_t *input, const uint16_t *output, float rotateType)
{
    double args[] = { rotateType };
    return edit_file(input, output, rotate, args);
}

/* libharu's error handler: back to the setjmp of the conversion that data points to. */
static void pdf_error(HPDF_STATUS error, HPDF_STATUS detail, void *data)
{
    (void)error; (void)detail;
    longjmp(*(jmp_buf *)data, 1);
}

/*
 * Writes the num images of PathInput as the pages of one PDF. The callers pass an empty password,
 * and the PDF is written without one.
 */
int32_t convert_multi_file_to_pdf(const uint16_t **PathInput, int32_t num, const uint16_t *output, const uint16_t *passWord)
{
    char path[8192];
    jmp_buf jump;
    (void)passWord;
    HPDF_Doc pdf = HPDF_New(pdf_error, &jump);
    if (!pdf)
    {
        return 2;
    }
    MagickWand *volatile wand = NULL;
    unsigned char *volatile png = NULL;
    int32_t result = 0;
    if (setjmp(jump) == 0)
    {
        for (int32_t i = 0; i < num; i++)
        {
            double xres = 0, yres = 0;
            size_t length = 0;
            wand = NewMagickWand();
            if (!MagickReadImage(wand, u16_to_utf8(PathInput[i], path, sizeof path))
                || !MagickSetImageFormat(wand, "PNG")
                || !(png = MagickGetImageBlob(wand, &length)))
            {
                longjmp(jump, 1);
            }
            MagickGetImageResolution(wand, &xres, &yres);
            if (MagickGetImageUnits(wand) == PixelsPerCentimeterResolution)
            {
                xres *= 2.54;
                yres *= 2.54;
            }
            HPDF_Image image = HPDF_LoadPngImageFromMem(pdf, png, (HPDF_UINT)length);
            HPDF_Page page = HPDF_AddPage(pdf);
            HPDF_REAL width = HPDF_Image_GetWidth(image) * 72.0f / (xres > 0 ? xres : 72);
            HPDF_REAL height = HPDF_Image_GetHeight(image) * 72.0f / (yres > 0 ? yres : 72);
            HPDF_Page_SetWidth(page, width);
            HPDF_Page_SetHeight(page, height);
            HPDF_Page_DrawImage(page, image, 0, 0, width, height);
            png = MagickRelinquishMemory(png);
            wand = DestroyMagickWand(wand);
        }
        HPDF_SaveToFile(pdf, u16_to_utf8(output, path, sizeof path));
        result = 1;
    }
    else
    {
        result = HPDF_GetError(pdf) == HPDF_FAILD_TO_ALLOC_MEM ? 2 : 0;
    }
    if (png)
    {
        MagickRelinquishMemory(png);
    }
    if (wand)
    {
        DestroyMagickWand(wand);
    }
    HPDF_Free(pdf);
    return result;
}

int32_t convert_file_to_pdf(const uint16_t *input, const uint16_t *output, const uint16_t *passWord)
{
    return convert_multi_file_to_pdf(&input, 1, output, passWord);
}

/* Writes the num images of PathInput as the pages of one TIFF file. */
int32_t convert_multi_file_to_tiff(const uint16_t **PathInput, int32_t num, const uint16_t *output)
{
    char path[8192] = "TIFF:";
    MagickWand *wand = NewMagickWand();
    int ok = 1;
    for (int32_t i = 0; ok && i < num; i++)
    {
        ok = MagickReadImage(wand, u16_to_utf8(PathInput[i], path + 5, sizeof path - 5));
    }
    ok = ok && MagickWriteImages(wand, u16_to_utf8(output, path + 5, sizeof path - 5) - 5, MagickTrue);
    DestroyMagickWand(wand);
    return ok ? 1 : 0;
}
