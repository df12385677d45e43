/*
 * Stand-in for kernel32.dll's GetShortPathNameW, which the service P/Invokes (DllImport "kernel32.dll",
 * CharSet.Auto: UTF-16 strings on Linux). Linux has no short (8.3) names: the path is answered as given.
 * Built by 003_SELDANIX's build into kernel32.dll.so, the name .NET probes for "kernel32.dll".
 * Returns the length written, or the size needed (with the terminating zero) when the buffer is too small.
 */
#include <stdint.h>

int GetShortPathName(const uint16_t *path, uint16_t *shortPath, int shortPathLength)
{
    int longueur = 0;
    if (path == 0)
    {
        return 0;
    }
    while (path[longueur] != 0)
    {
        longueur++;
    }
    if (shortPath == 0 || longueur + 1 > shortPathLength)
    {
        return longueur + 1;
    }
    for (int i = 0; i <= longueur; i++)
    {
        shortPath[i] = path[i];
    }
    return longueur;
}
