/* Stand-in for the native DXGI helper (uxddxgi.dll), which is not in this source. Built into
   libuxddxgi.so beside Rentaro.exe. It reports no DXGI adapter, so HardwareInfo.VideoController
   takes its WMI fallback. */
int GetAdaptersCount(void)
{
    return 0;
}

int VidMemViaDXGI(int numOfDev, void *adapterName, int *dedicatedVidMem, int *sharedSysMem)
{
    (void)numOfDev;
    (void)adapterName;
    (void)dedicatedVidMem;
    (void)sharedSysMem;
    return 1;
}
