/*
 * Stand-in for the maker's native legacy image converter library (NORLETEC.LegacyImageConverter.dll),
 * which cannot be had here. It exports the three calls NORLETECLegacyImageConverter makes:
 * IC_Initialize, IC_Finalize and IC_ConvertImage(source file, destination file), which turns a
 * legacy PCX image (1-bit, 8-bit with palette, 24-bit) into a 24-bit BMP file. 1 means success.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int IC_Initialize(void)
{
    return 1;
}

int IC_Finalize(void)
{
    return 1;
}

static unsigned char *read_file(const char *name, long *size)
{
    FILE *f = fopen(name, "rb");
    unsigned char *data;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *size = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*size > 0 ? *size : 1);
    if (data && fread(data, 1, *size, f) != (size_t)*size) {
        free(data);
        data = NULL;
    }
    fclose(f);
    return data;
}

static int u16(const unsigned char *p) { return p[0] | (p[1] << 8); }

static void put32(unsigned char *p, unsigned int v)
{
    p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24;
}

static int write_bmp(const char *name, const unsigned char *rgb, int width, int height)
{
    int stride = (width * 3 + 3) & ~3;
    unsigned char header[54];
    unsigned char *row = calloc(stride, 1);
    FILE *f;
    int x, y;
    if (!row)
        return 0;
    f = fopen(name, "wb");
    if (!f) {
        free(row);
        return 0;
    }
    memset(header, 0, sizeof header);
    header[0] = 'B'; header[1] = 'M';
    put32(header + 2, 54 + stride * height);
    put32(header + 10, 54);
    put32(header + 14, 40);
    put32(header + 18, width);
    put32(header + 22, height);
    header[26] = 1;
    header[28] = 24;
    put32(header + 34, stride * height);
    fwrite(header, 1, 54, f);
    for (y = height - 1; y >= 0; y--) {   /* BMP rows run bottom-up, pixels as B, G, R */
        for (x = 0; x < width; x++) {
            const unsigned char *p = rgb + (y * width + x) * 3;
            row[x * 3] = p[2]; row[x * 3 + 1] = p[1]; row[x * 3 + 2] = p[0];
        }
        fwrite(row, 1, stride, f);
    }
    free(row);
    return fclose(f) == 0;
}

int IC_ConvertImage(const char *sourceImageFilename, const char *destImageFilename)
{
    long size, src = 128, dst = 0, total;
    unsigned char *data, *pixels = NULL, *rgb = NULL;
    int bpp, width, height, planes, bpl, x, y, ok = 0;

    if (!sourceImageFilename || !destImageFilename)
        return 0;
    data = read_file(sourceImageFilename, &size);
    if (!data)
        return 0;
    if (size <= 128 || data[0] != 0x0A || data[2] != 1)
        goto done;
    bpp = data[3];
    width = u16(data + 8) - u16(data + 4) + 1;
    height = u16(data + 10) - u16(data + 6) + 1;
    planes = data[65];
    bpl = u16(data + 66);
    if (!((bpp == 8 && (planes == 1 || planes == 3)) || (bpp == 1 && planes == 1)) || width <= 0 || height <= 0 || bpl * 8 < width * bpp)
        goto done;

    total = (long)planes * bpl * height;
    pixels = malloc(total);
    rgb = malloc((long)width * height * 3);
    if (!pixels || !rgb)
        goto done;
    while (dst < total) {   /* run-length decoding: a byte with the two top bits set is a count */
        int value, count = 1;
        if (src >= size)
            goto done;
        value = data[src++];
        if ((value & 0xC0) == 0xC0) {
            count = value & 0x3F;
            if (src >= size)
                goto done;
            value = data[src++];
        }
        while (count-- > 0 && dst < total)
            pixels[dst++] = value;
    }
    if (bpp == 8 && planes == 1 && (size - 769 < src || data[size - 769] != 0x0C))
        goto done;

    for (y = 0; y < height; y++) {
        const unsigned char *line = pixels + (long)y * planes * bpl;
        for (x = 0; x < width; x++) {
            unsigned char *out = rgb + ((long)y * width + x) * 3;
            if (bpp == 8 && planes == 1) {
                memcpy(out, data + size - 768 + line[x] * 3, 3);
            } else if (bpp == 8) {
                out[0] = line[x]; out[1] = line[bpl + x]; out[2] = line[2 * bpl + x];
            } else {
                unsigned char v = ((line[x >> 3] >> (7 - (x & 7))) & 1) ? 255 : 0;
                out[0] = out[1] = out[2] = v;
            }
        }
    }
    ok = write_bmp(destImageFilename, rgb, width, height);

done:
    free(data);
    free(pixels);
    free(rgb);
    return ok;
}
