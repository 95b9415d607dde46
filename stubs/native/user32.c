/* Stand-in for the display calls of Windows' user32.dll that the projector window makes
 * (EnumDisplayDevices, EnumDisplaySettings): a display reports no device details and a 60 Hz refresh;
 * display modes are not changed. Built by the build with gcc into libuser32.so, reached through a
 * Mono dllmap. */
#include <string.h>

int EnumDisplayDevices(const char *deviceName, unsigned int device, void *displayDevice, unsigned int flags)
{
    return 0;
}

/* DEVMODE (ANSI): dmSize is at byte 36; dmDisplayFrequency is the ninth int from its end. */
int EnumDisplaySettings(const char *deviceName, int modeNum, unsigned char *devMode)
{
    short size;
    memcpy(&size, devMode + 36, sizeof size);
    int frequency = 60;
    memcpy(devMode + size - 36, &frequency, sizeof frequency);
    return 1;
}

int ChangeDisplaySettings(void *devMode, int flags)
{
    return -1;
}

int ChangeDisplaySettingsEx(const char *deviceName, void *devMode, void *hwnd, int flags, void *lParam)
{
    return -1;
}
