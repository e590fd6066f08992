/* Stand-in for kernel32.dll's GetNativeSystemInfo, the one kernel32 call on the cloud tests' path
 * (004 BaseCloudAccess's constructor, through NativeMethods, to name the processor architecture
 * in the device id). It gives this machine's architecture, from uname; the rest of the record,
 * which the caller does not read, stays zero. */
#include <stdint.h>
#include <string.h>
#include <sys/utsname.h>

/* SYSTEM_INFO as BaseCloudAccess.SYSTEM_INFO lays it out (sequential, natural alignment). */
typedef struct
{
    uint16_t wProcessorArchitecture;
    uint16_t wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SYSTEM_INFO;

/* Windows' PROCESSOR_ARCHITECTURE_* codes. */
#define ARCH_INTEL 0
#define ARCH_ARM 5
#define ARCH_IA64 6
#define ARCH_AMD64 9
#define ARCH_ARM64 12
#define ARCH_UNKNOWN 0xffff

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    struct utsname name;
    memset(info, 0, sizeof *info);
    info->wProcessorArchitecture = ARCH_UNKNOWN;
    if (uname(&name) == 0)
    {
        if (!strcmp(name.machine, "x86_64"))
            info->wProcessorArchitecture = ARCH_AMD64;
        else if (name.machine[0] == 'i' && !strcmp(name.machine + 2, "86"))
            info->wProcessorArchitecture = ARCH_INTEL;
        else if (!strcmp(name.machine, "aarch64"))
            info->wProcessorArchitecture = ARCH_ARM64;
        else if (!strncmp(name.machine, "arm", 3))
            info->wProcessorArchitecture = ARCH_ARM;
        else if (!strcmp(name.machine, "ia64"))
            info->wProcessorArchitecture = ARCH_IA64;
    }
}
