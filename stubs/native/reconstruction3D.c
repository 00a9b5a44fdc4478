/* Stand-in for the native client library reconstruction3D.dll of the task queue, built as
 * libreconstruction3D.so beside the programs that use it (Mono's DllImport finds it there).
 * An XML handle holds a zero-terminated UTF-8 text; Set copies it. Each command function sends
 * the text of the handle it is given to the server's command port (localhost, port 54321) and
 * returns a new handle holding the server's reply, empty when the server
 * cannot be reached. The services need no start here, and the registered callback is kept. */
#include <netdb.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef struct { char *text; } xml_t;
typedef void (*callback_t)(const char *message);

static callback_t registered;

void *ReconstructionXMLCreate(void)
{
    xml_t *xml = calloc(1, sizeof *xml);
    xml->text = strdup("");
    return xml;
}

void ReconstructionXMLDestroy(void *handle)
{
    xml_t *xml = handle;
    if (xml == NULL) return;
    free(xml->text);
    free(xml);
}

const char *ReconstructionXMLGet(void *handle)
{
    return handle == NULL ? NULL : ((xml_t *)handle)->text;
}

void ReconstructionXMLSet(void *handle, const char *text)
{
    xml_t *xml = handle;
    char *copy = strdup(text == NULL ? "" : text);
    free(xml->text);
    xml->text = copy;
}

/* One request on its own connection: the text goes out, the reply is read to the close. */
static void *send_command(void *handle)
{
    xml_t *reply = ReconstructionXMLCreate();
    const char *text = ReconstructionXMLGet(handle);
    struct addrinfo hints = {0}, *address;
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (text == NULL || getaddrinfo("localhost", "54321", &hints, &address) != 0)
        return reply;
    int s = socket(address->ai_family, address->ai_socktype, address->ai_protocol);
    if (s >= 0 && connect(s, address->ai_addr, address->ai_addrlen) == 0)
    {
        size_t length = strlen(text), sent = 0, size = 0;
        ssize_t n;
        char *buffer = NULL, chunk[4096];
        while (sent < length && (n = send(s, text + sent, length - sent, 0)) > 0) sent += n;
        shutdown(s, SHUT_WR);
        while ((n = recv(s, chunk, sizeof chunk, 0)) > 0)
        {
            buffer = realloc(buffer, size + n + 1);
            memcpy(buffer + size, chunk, n);
            size += n;
        }
        if (buffer != NULL)
        {
            buffer[size] = '\0';
            free(reply->text);
            reply->text = buffer;
        }
    }
    if (s >= 0) close(s);
    freeaddrinfo(address);
    return reply;
}

void *QueueResume(void *xml) { return send_command(xml); }
void *QueueSuspend(void *xml) { return send_command(xml); }
void *QueueStatus(void *xml) { return send_command(xml); }
void *GetPendingTasks(void *xml) { return send_command(xml); }
void *GetTaskStatus(void *xml) { return send_command(xml); }
void *GetTaskInfo(void *xml) { return send_command(xml); }
void *GetTaskProgress(void *xml) { return send_command(xml); }
void *GetTaskOutputPath(void *xml) { return send_command(xml); }
void *TaskResume(void *xml) { return send_command(xml); }
void *TaskRemove(void *xml) { return send_command(xml); }
void *GetTaskDependentTaskList(void *xml) { return send_command(xml); }

void StartServices(void) {}
void StopServices(void) {}

void *ReconstructionCBCreate(void) { return calloc(1, 1); }
void ReconstructionCBDestroy(void *handle) { free(handle); }
void ReconstructionCBRegister(void *callback) { registered = (callback_t)callback; }
void ReconstructionCBUnregister(void *callback) { if ((callback_t)callback == registered) registered = NULL; }
