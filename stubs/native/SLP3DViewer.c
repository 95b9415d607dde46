/* Stand-in for the scanner's native core, SLP3DViewer.dll (3-D reconstruction and calibration), with the
 * calls the plug-in makes. It makes the projector patterns for real (Gray-code stripes and phase-shifted
 * fringes, 24-bit BMP) and merges HDR images pixel by pixel; the solvers are not rebuilt: projector
 * image, texture, rotary and UV results are plain files made from their inputs. Built by the build with
 * gcc into libSLP3DViewer.so, reached through a Mono dllmap. */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int width, height; unsigned char *rgb; } image;

static int write_bmp(const char *name, const image *img)
{
    FILE *f = fopen(name, "wb");
    if (!f) return 0;
    int row = (img->width * 3 + 3) & ~3, size = 54 + row * img->height;
    unsigned char h[54] = {'B', 'M'};
    *(int *)(h + 2) = size; *(int *)(h + 10) = 54; *(int *)(h + 14) = 40;
    *(int *)(h + 18) = img->width; *(int *)(h + 22) = img->height;
    *(short *)(h + 26) = 1; *(short *)(h + 28) = 24; *(int *)(h + 34) = row * img->height;
    fwrite(h, 1, 54, f);
    unsigned char pad[3] = {0, 0, 0};
    for (int y = img->height - 1; y >= 0; y--) {
        fwrite(img->rgb + (size_t)y * img->width * 3, 1, img->width * 3, f);
        fwrite(pad, 1, row - img->width * 3, f);
    }
    fclose(f);
    return 1;
}

/* Reads an uncompressed 24- or 32-bit BMP; returns 0 if it is none. */
static int read_bmp(const char *name, image *img)
{
    FILE *f = fopen(name, "rb");
    if (!f) return 0;
    unsigned char h[54];
    int ok = fread(h, 1, 54, f) == 54 && h[0] == 'B' && h[1] == 'M';
    int bpp = ok ? *(short *)(h + 28) : 0, off = *(int *)(h + 10);
    img->width = *(int *)(h + 18);
    img->height = abs(*(int *)(h + 22));
    int bottomUp = *(int *)(h + 22) > 0;
    if (!ok || (bpp != 24 && bpp != 32) || img->width <= 0) { fclose(f); return 0; }
    int px = bpp / 8, row = (img->width * px + 3) & ~3;
    unsigned char *line = malloc(row);
    img->rgb = malloc((size_t)img->width * img->height * 3);
    fseek(f, off, SEEK_SET);
    for (int i = 0; i < img->height; i++) {
        int y = bottomUp ? img->height - 1 - i : i;
        if (fread(line, 1, row, f) != (size_t)row) { ok = 0; break; }
        for (int x = 0; x < img->width; x++) memcpy(img->rgb + ((size_t)y * img->width + x) * 3, line + x * px, 3);
    }
    free(line);
    fclose(f);
    if (!ok) free(img->rgb);
    return ok;
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb");
    if (!in) return 0;
    FILE *out = fopen(to, "wb");
    if (!out) { fclose(in); return 0; }
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return 1;
}

static int exists(const char *name)
{
    FILE *f = name ? fopen(name, "rb") : NULL;
    if (f) fclose(f);
    return f != NULL;
}

static int fill(int height, int width, const char *name, int vertical, double (*value)(int pos, int length, void *arg), void *arg)
{
    image img = {width, height, malloc((size_t)width * height * 3)};
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            double v = value(vertical ? x : y, vertical ? width : height, arg);
            memset(img.rgb + ((size_t)y * width + x) * 3, (int)(v * 255 + 0.5), 3);
        }
    int ok = write_bmp(name, &img);
    free(img.rgb);
    return ok;
}

typedef struct { int bit, bits; float high, low; double period, shift; } pattern;

static double gray_code(int pos, int length, void *arg)
{
    pattern *p = arg;
    int code = (int)((long)pos * (1 << p->bits) / length);
    code ^= code >> 1;
    return (code >> (p->bits - 1 - p->bit)) & 1 ? p->high : 0;
}

static double fringe(int pos, int length, void *arg)
{
    pattern *p = arg;
    return p->low + (p->high - p->low) * (0.5 + 0.5 * cos(2 * M_PI * pos / p->period + p->shift));
}

/* Gray-code stripe images, most significant bit first. */
int CC_GenerateBinaryImages(int height, int width, int nImages, float high, int vertical, char **imgsOut)
{
    for (int i = 0; i < nImages; i++) {
        pattern p = {i, nImages, high, 0, 0, 0};
        if (!imgsOut[i] || !fill(height, width, imgsOut[i], vertical, gray_code, &p)) return 0;
    }
    return 1;
}

/* Phase-shifted cosine fringes, one period per finest Gray-code stripe pair. */
int CC_GeneratePhaseImages(int height, int width, int nBinImages, int nPhaseImages, float low, float high, int vertical, char **imgsOut)
{
    int length = vertical ? width : height;
    double period = (double)length / (1 << (nBinImages > 0 ? nBinImages - 1 : 0));
    if (period < 4) period = 4;
    for (int i = 0; i < nPhaseImages; i++) {
        pattern p = {0, 0, high, low, period, 2 * M_PI * i / nPhaseImages};
        if (!imgsOut[i] || !fill(height, width, imgsOut[i], vertical, fringe, &p)) return 0;
    }
    return 1;
}

/* Merges numScans exposures of each image (input j of scan s is imageNames[s * nImagesOut + j]):
 * each pixel is the mean of its unsaturated values, or white where all saturate. */
int CC_HDRCombine(char **imageNames, int nImages, int numScans, int numBinaryImages, int numPhaseImages, int numWidePhaseImages,
                  char **imageNamesOut, int nImagesOut)
{
    if (numScans <= 0 || nImagesOut <= 0 || nImages != numScans * nImagesOut) return 0;
    for (int j = 0; j < nImagesOut; j++) {
        image out = {0, 0, NULL};
        int *sum = NULL, *count = NULL;
        for (int s = 0; s < numScans; s++) {
            image in;
            if (!read_bmp(imageNames[s * nImagesOut + j], &in)) { free(sum); free(count); free(out.rgb); return 0; }
            if (s == 0) {
                out = in;
                sum = calloc((size_t)in.width * in.height * 3, sizeof(int));
                count = calloc((size_t)in.width * in.height * 3, sizeof(int));
            } else if (in.width != out.width || in.height != out.height) {
                free(in.rgb); free(sum); free(count); free(out.rgb); return 0;
            }
            for (size_t k = 0; k < (size_t)in.width * in.height * 3; k++)
                if (in.rgb[k] < 250) { sum[k] += in.rgb[k]; count[k]++; }
            if (s > 0) free(in.rgb);
        }
        for (size_t k = 0; k < (size_t)out.width * out.height * 3; k++)
            out.rgb[k] = count[k] ? sum[k] / count[k] : 255;
        int ok = write_bmp(imageNamesOut[j], &out);
        free(sum); free(count); free(out.rgb);
        if (!ok) return 0;
    }
    return 1;
}

/* The board as the projector sees it, from the lens patterns' captures (black, white, then the stripes
 * of nBitsX columns and nBitsY rows, each with its inverse): here the lit (white) capture. 0 = success. */
int CC_GenerateProjectorImage(char **imageFiles, int nBitsX, int nBitsY, const char *imageOut)
{
    int n = 0;
    while (imageFiles[n]) n++;
    if (n != 2 + 2 * (nBitsX + nBitsY)) return -1;
    for (int i = 0; i < n; i++) if (!exists(imageFiles[i])) return -2;
    return copy_file(imageFiles[1], imageOut) ? 0 : -3;
}

/* The texture camera's calibration starts from the scanner's. */
int CC_PrepTextureCalib(const char *calibration, const char *textureCalibration)
{
    return copy_file(calibration, textureCalibration);
}

static int centroid(const char *pointsFile, double *x, double *y)
{
    FILE *f = fopen(pointsFile, "r");
    if (!f) return 0;
    double px, py;
    int n = 0;
    *x = *y = 0;
    while (fscanf(f, "%lf %lf", &px, &py) == 2) { *x += px; *y += py; n++; }
    fclose(f);
    if (n) { *x /= n; *y /= n; }
    return n;
}

/* The rotary table's axis: here, the mean of the board's centres over both sets of positions. */
int CC_RotaryAxis(const char *cameraCalib, const char *calibRotaryFile, int axis, int boardWidth, int boardHeight,
                  float scaleFX, float scaleFY, float scaleFZ, char **calFiles1, char **calFiles2, int nFiles)
{
    if (!exists(cameraCalib) || nFiles <= 0) return 0;
    double sx = 0, sy = 0, x, y;
    for (int i = 0; i < nFiles; i++) {
        if (!calFiles1[i] || !centroid(calFiles1[i], &x, &y)) return 0;
        sx += x; sy += y;
        if (!calFiles2[i] || !centroid(calFiles2[i], &x, &y)) return 0;
        sx += x; sy += y;
    }
    FILE *f = fopen(calibRotaryFile, "w");
    if (!f) return 0;
    fprintf(f, "axis %d\ncentre %g %g\npositions %d\nboard %d %d\nscale %g %g %g\n", axis, sx / (2 * nFiles), sy / (2 * nFiles),
            2 * nFiles, boardWidth, boardHeight, scaleFX, scaleFY, scaleFZ);
    fclose(f);
    return 1;
}

/* The texture of the target mesh, txtWidth x txtHeight: here the first texture, resampled. */
int CC_UVTrace(char **refIFSNames, int nRef, char **refTransGroups, char **refTransClients, const char *tarIFSName,
               const char *tarTransGroup, const char *tarTransClient, char **textures, char **camCamCalibs12, char **camCamCalibs13,
               float scaleFX, float scaleFY, float scaleFZ, int txtHeight, int txtWidth, const char *txtName)
{
    image in, out = {txtWidth, txtHeight, NULL};
    if (txtWidth <= 0 || txtHeight <= 0 || !textures || !textures[0] || !read_bmp(textures[0], &in)) return 0;
    for (int i = 0; camCamCalibs12 && camCamCalibs12[i]; i++) if (!exists(camCamCalibs12[i])) { free(in.rgb); return 0; }
    out.rgb = malloc((size_t)txtWidth * txtHeight * 3);
    for (int y = 0; y < txtHeight; y++)
        for (int x = 0; x < txtWidth; x++)
            memcpy(out.rgb + ((size_t)y * txtWidth + x) * 3, in.rgb + ((size_t)(y * in.height / txtHeight) * in.width + x * in.width / txtWidth) * 3, 3);
    int ok = write_bmp(txtName, &out);
    free(in.rgb);
    free(out.rgb);
    return ok;
}

/* The calibration kept in a folder (its calibration.txt), as text; NULL if there is none. */
const char *CC_GetCalibration(const char *dir)
{
    static char text[65536];
    char name[4096];
    snprintf(name, sizeof name, "%s/calibration.txt", dir);
    FILE *f = fopen(name, "rb");
    if (!f) return NULL;
    size_t n = fread(text, 1, sizeof text - 1, f);
    text[n] = 0;
    fclose(f);
    return text;
}
