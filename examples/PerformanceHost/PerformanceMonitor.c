/* Stand-in for the platform's native PerformanceMonitor.dll, which hosts the utilization monitor:
   its help entry point, which here names the help topic that the window asks for. */
#include <stdio.h>

void ClientDisplayHelpURL(unsigned int mapId, int cmd)
{
    printf("Help topic %u (command %d)\n", mapId, cmd);
    fflush(stdout);
}
