/* Stand-in for user32.dll, the Windows host's window manager API, which Mono does not provide.
   Built into libuser32.so beside Rentaro.exe. Only the calls Rentaro makes: the window is not
   moved, and the display size comes from the X display's default screen. */
#include <dlfcn.h>
#include <stddef.h>

/* HardwareInfo.DEVMODE as it is declared, up to dmPelsHeight. */
typedef struct
{
    char dmDeviceName[32];
    short dmSpecVersion;
    short dmDriverVersion;
    short dmSize;
    short dmDriverExtra;
    int dmFields;
    int dmPositionX;
    int dmPositionY;
    int dmDisplayOrientation;
    int dmDisplayFixedOutput;
    short dmColor;
    short dmDuplex;
    short dmYResolution;
    short dmTTOption;
    short dmCollate;
    char dmFormName[32];
    short dmLogPixels;
    int dmBitsPerPel;
    int dmPelsWidth;
    int dmPelsHeight;
} DEVMODE;

int ReleaseCapture(void)
{
    return 1;
}

/* The caption press that starts the Windows move loop: nothing is moved. */
int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    (void)hWnd;
    (void)msg;
    (void)wParam;
    (void)lParam;
    return 0;
}

int EnumDisplaySettings(const char *deviceName, int modeNum, DEVMODE *devMode)
{
    (void)deviceName;
    (void)modeNum;
    void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
    if (x11 == NULL)
    {
        return 0;
    }
    void *(*openDisplay)(const char *) = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
    int (*defaultScreen)(void *) = (int (*)(void *))dlsym(x11, "XDefaultScreen");
    int (*displayWidth)(void *, int) = (int (*)(void *, int))dlsym(x11, "XDisplayWidth");
    int (*displayHeight)(void *, int) = (int (*)(void *, int))dlsym(x11, "XDisplayHeight");
    int (*closeDisplay)(void *) = (int (*)(void *))dlsym(x11, "XCloseDisplay");
    void *display = openDisplay && defaultScreen && displayWidth && displayHeight && closeDisplay ? openDisplay(NULL) : NULL;
    if (display == NULL)
    {
        dlclose(x11);
        return 0;
    }
    int screen = defaultScreen(display);
    devMode->dmPelsWidth = displayWidth(display, screen);
    devMode->dmPelsHeight = displayHeight(display, screen);
    closeDisplay(display);
    dlclose(x11);
    return 1;
}
