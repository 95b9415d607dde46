/* Stand-in for the camera firmware updater library UpdatorClassLibrary3.dll (the camera is a device).
   Reads the firmware file named on the command line and reports its "writing" through messages
   and progress; no camera is written. Messages go to the callbacks set by SetUpdatorCallbacks,
   else (console library) to stdout. Built by stubs/native/UpdatorClassLibrary3.targets. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef void (*MessageHandler)(const char *message);
typedef void (*ProgressHandler)(const char *action, int globalPercent, int currentPercent);

static int gui;
static int progressLineOpen;
static MessageHandler onMessage;
static ProgressHandler onProgress;

static void report(const char *format, ...)
{
    char text[1024];
    va_list args;
    va_start(args, format);
    vsnprintf(text, sizeof text, format, args);
    va_end(args);
    if (onMessage)
        onMessage(text);
    else if (!gui) {
        printf(progressLineOpen ? "\n%s\n" : "%s\n", text);
        progressLineOpen = 0;
        fflush(stdout);
    }
}

static void progress(const char *action, int globalPercent, int currentPercent)
{
    if (onProgress)
        onProgress(action, globalPercent, currentPercent);
    else if (!gui) {
        printf("\r%s: %3d%% (total %3d%%)", action, currentPercent, globalPercent);
        progressLineOpen = 1;
        fflush(stdout);
    }
}

void InitialLibrary(int isGUI)
{
    gui = isGUI;
    onMessage = NULL;
    onProgress = NULL;
}

void SetUpdatorCallbacks(MessageHandler message, ProgressHandler progressHandler)
{
    onMessage = message;
    onProgress = progressHandler;
}

/* argv[0] is the program; the first argument that is no option names the firmware file. */
int SetupAndWriteFirmware(int argc, char **argv, int isLadybugHead)
{
    const char *path = NULL;
    for (int i = 1; i < argc; i++)
        if (argv[i][0] != '-') { path = argv[i]; break; }
    if (!path) {
        report("Usage: %s FIRMWARE [-O]", argc > 0 ? argv[0] : "UpdatorConsole3");
        return 1;
    }
    FILE *file = fopen(path, "rb");
    if (!file) {
        report("Cannot open firmware file %s", path);
        return 2;
    }
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    unsigned char *image = malloc(size > 0 ? size : 1);
    report("Camera type: %s", isLadybugHead ? "Ladybug head" : "standard");
    report("Reading firmware %s (%ld bytes)", path, size);

    const int steps = 20;
    long done = 0;
    for (int step = 1; step <= steps; step++) {
        long end = size * step / steps;
        done += fread(image + done, 1, end - done, file);
        progress("Reading firmware", step * 50 / steps, step * 100 / steps);
    }
    fclose(file);
    if (done != size) {
        free(image);
        report("Firmware file %s could not be read", path);
        return 3;
    }
    unsigned long sum = 0;
    for (int step = 1; step <= steps; step++) {
        for (long i = size * (step - 1) / steps; i < size * step / steps; i++)
            sum = (sum + image[i]) & 0xFFFFFFFFul;
        usleep(25000);
        progress("Writing firmware", 50 + step * 50 / steps, step * 100 / steps);
    }
    free(image);
    report("Wrote %ld bytes, checksum %08lX", size, sum);
    return 0;
}

int DestroyLibrary(void)
{
    onMessage = NULL;
    onProgress = NULL;
    return 1;
}
