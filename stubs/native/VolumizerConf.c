/* Stand-in for the native VolumizerConf.dll (a device and plugin configuration check).
 * CheckConfigK9000 answers 0 when the plugin folder it is given exists, 1 otherwise.
 * Built as libVolumizerConf.so beside TaskQueueServer.exe, where Mono's DllImport finds it. */
#include <string.h>
#include <sys/stat.h>

int CheckConfigK9000(const char *dllPath, const char *logPath, int displayConfig)
{
    char path[4096];
    struct stat info;
    size_t i;
    (void)logPath;
    (void)displayConfig;
    if (dllPath == NULL || strlen(dllPath) >= sizeof(path))
        return 1;
    for (i = 0; dllPath[i] != '\0'; i++)
        path[i] = dllPath[i] == '\\' ? '/' : dllPath[i];
    path[i] = '\0';
    return stat(path, &info) == 0 && S_ISDIR(info.st_mode) ? 0 : 1;
}
