/* Stand-in for the native taskqueue.dll, built as libtaskqueue.so beside the monitor.
 * TaskQueueAddReconstruction sends the AddTaskInfo macro for the TaskInfo.xml of the given
 * projections folder to the server's command port and returns the server's reply (UTF-8, kept
 * until the next call). It shares the command sending of the reconstruction3D stand-in. */
#include <stdio.h>
#include "reconstruction3D.c"

const char *TaskQueueAddReconstruction(const char *outputDir, const char *projDir)
{
    static void *reply;
    const char *format = "<?xml version=\"1.0\" encoding=\"utf-8\"?><trophy xmlns=\"trophy\" type=\"taskqueue\" version=\"1.0\">"
        "<TaskQueueCommands><Commands><Command><TaskQueueMacro Name=\"TaskInfo\" Command=\"AddTaskInfo\">"
        "<TaskInfo FileName=\"%s/TaskInfo.xml\"/></TaskQueueMacro></Command></Commands></TaskQueueCommands></trophy>";
    (void)outputDir;
    size_t size = strlen(format) + strlen(projDir) + 1;
    char *command = malloc(size);
    snprintf(command, size, format, projDir);
    void *request = ReconstructionXMLCreate();
    ReconstructionXMLSet(request, command);
    free(command);
    ReconstructionXMLDestroy(reply);
    reply = send_command(request);
    ReconstructionXMLDestroy(request);
    return ReconstructionXMLGet(reply);
}
