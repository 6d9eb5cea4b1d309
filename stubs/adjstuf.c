/*
 * Stand-in for the native Adjstuf.dll, which cannot be had: it is not the native program, it only
 * plays a script of the commands that the native program would send.
 *
 * The script is a text file, its path taken from ADJSTUF_SCRIPT, else adjstuf.script in the
 * current folder. Each non-empty line is sent unchanged as the text of one WM_COPYDATA message to
 * the window given at Handshake. After a ready_for_next_keystroke line, play waits for the next
 * Keystroke; every Keystroke is shown at row 24 as "key N".
 *
 * Messages go through Mono's own XplatUI.SendMessage, reached with the Mono embedding API, whose
 * symbols come from the running mono process.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/image.h>

#define WM_COPYDATA 0x004A

typedef struct
{
    void *dwData;
    int cbData;
    void *lpData;
} COPYDATASTRUCT;

static void *window;
static FILE *script;
static int sending;   /* a line is being sent */
static int keyArrived; /* a Keystroke came while it was sent */

static void send_text(const char *text, int length)
{
    static MonoMethod *sendMessage;
    if (!sendMessage)
    {
        MonoImage *image = mono_image_loaded("System.Windows.Forms");
        MonoClass *xplatUI = mono_class_from_name(image, "System.Windows.Forms", "XplatUI");
        sendMessage = mono_class_get_method_from_name(xplatUI, "SendMessage", 4);
    }

    COPYDATASTRUCT copyData = { NULL, length, (void *)text };
    void *wParam = NULL;
    void *lParam = &copyData;
    int msg = WM_COPYDATA;
    void *args[] = { &window, &msg, &wParam, &lParam };
    MonoObject *exception = NULL;
    mono_runtime_invoke(sendMessage, NULL, args, &exception);
}

static void play(void)
{
    char line[4096];
    while (script && fgets(line, sizeof line, script))
    {
        int length = strcspn(line, "\r\n");
        if (length == 0)
            continue;

        sending = 1;
        keyArrived = 0;
        send_text(line, length);
        sending = 0;

        if (strncasecmp(line, "ready_for_next_keystroke", 24) == 0
            && (line[24] == ':' || length == 24) && !keyArrived)
            return;
    }
}

void Handshake(void *hwnd)
{
    window = hwnd;
}

void Run(void)
{
    const char *path = getenv("ADJSTUF_SCRIPT");
    if (script)
        fclose(script);
    script = fopen(path ? path : "adjstuf.script", "rb");
    play();
}

void Stop(void)
{
    if (script)
        fclose(script);
    script = NULL;
}

void Keystroke(int key)
{
    char echo[64];
    int wasSending = sending;
    sending = 1;
    send_text(echo, snprintf(echo, sizeof echo, "printstring:24,0,key %-4d", key));
    sending = wasSending;

    if (wasSending)
        keyArrived = 1;
    else
        play();
}
