/* Stand-in for the handheld's system libraries coredll.dll and aygshell.dll, built as
   libcoredll.so; App.config maps both names to it for Mono. */
#include <stdio.h>
#include <unistd.h>

static void *capture;

/* Capture holds the handle it is given. */
void *GetCapture(void)
{
    return capture;
}

void *SetCapture(void *hwnd)
{
    void *previous = capture;
    capture = hwnd;
    return previous;
}

/* No gesture is recognised: tap and hold comes from the program's own timers. */
unsigned int SHRecognizeGesture(void *info)
{
    return 0;
}

/* There is no browser to start: prints what it was asked to start. */
int CreateProcess(const char *image, const char *cmdline, void *process_attributes,
                  void *thread_attributes, int inherit, int flags, void *environment,
                  void *current_dir, unsigned char *startup, void *process_info)
{
    printf("CreateProcess: %s %s\n", image, cmdline);
    fflush(stdout);
    return 1;
}

/* CreateProcess above hands out no handles, so there is none to close. */
int CloseHandle(void *handle)
{
    return handle != 0;
}

/* There is no sound here: prints the file and answers whether it exists. */
int PlaySound(const char *sound, void *module, int flags)
{
    printf("PlaySound: %s\n", sound);
    fflush(stdout);
    return access(sound, F_OK) == 0;
}
