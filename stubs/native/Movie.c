/*
 * Stand-in for the native movie library Movie.dll that 005_QuickTime calls (the movie encoder is
 * not to be had here). It writes to the named .mov file what it receives: a text header line
 * with the frame size, bits per pixel, frame rate and frame count (rewritten at close), then for
 * each frame its pixels, when the shared memory named by the bitmap name can be reached as POSIX
 * shared memory ("pixels=0" in the header when it cannot, as with Mono's in-process named maps).
 * The pixels follow a 40-byte header in that memory, rows padded to 4 bytes.
 */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

typedef struct
{
    FILE *file;
    char shm[512];
    int width, height, bitsPerPixel, frames, pixels;
    float frameRate;
} Movie;

static void WriteHeader(Movie *movie)
{
    fseek(movie->file, 0, SEEK_SET);
    fprintf(movie->file, "MOV-STANDIN width=%d height=%d bpp=%d fps=%.3f frames=%010d pixels=%d\n",
            movie->width, movie->height, movie->bitsPerPixel, movie->frameRate, movie->frames, movie->pixels);
    fseek(movie->file, 0, SEEK_END);
}

void *OpenQT(const char *fileName, const char *bitmapName, int width, int height, int bitsPerPixel, float frameRate)
{
    Movie *movie;
    if (fileName == NULL || bitmapName == NULL || width < 1 || height < 1 || bitsPerPixel < 1)
        return NULL;
    movie = calloc(1, sizeof(Movie));
    if (movie == NULL)
        return NULL;
    movie->file = fopen(fileName, "wb");
    if (movie->file == NULL)
    {
        free(movie);
        return NULL;
    }
    snprintf(movie->shm, sizeof movie->shm, "/%s", bitmapName);
    movie->width = width;
    movie->height = height;
    movie->bitsPerPixel = bitsPerPixel;
    movie->frameRate = frameRate;
    WriteHeader(movie);
    return movie;
}

int AppendFrame(void *handle)
{
    Movie *movie = handle;
    size_t size, stride;
    unsigned char *view;
    int fd;
    if (movie == NULL)
        return 1;
    stride = ((size_t)movie->width * movie->bitsPerPixel + 31) / 32 * 4;
    size = stride * movie->height;
    fd = shm_open(movie->shm, O_RDONLY, 0);
    if (fd >= 0)
    {
        view = mmap(NULL, size + 40, PROT_READ, MAP_SHARED, fd, 0);
        close(fd);
        if (view == MAP_FAILED)
            return 2;
        fwrite(view + 40, 1, size, movie->file);
        munmap(view, size + 40);
        movie->pixels = 1;
    }
    movie->frames++;
    return ferror(movie->file) ? 3 : 0;
}

void CloseQT(void *handle)
{
    Movie *movie = handle;
    if (movie == NULL)
        return;
    WriteHeader(movie);
    fclose(movie->file);
    free(movie);
}
