/*
 * Stands in for SecureCRT, the terminal program that the add-ons start, which is not here.
 * It prints its arguments on one line, opens an X window titled "<session> - SecureCRT" (the /S
 * value without folder or extension) and runs until that window is closed or it is killed.
 */
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>

int main(int argc, char **argv)
{
    const char *session = "";
    const char *name;
    char title[512];
    char *dot;
    int i;

    for (i = 1; i < argc; i++)
    {
        printf(i > 1 ? " %s" : "%s", argv[i]);
        if (strcmp(argv[i], "/S") == 0 && i + 1 < argc)
        {
            session = argv[i + 1];
        }
    }
    printf("\n");
    fflush(stdout);

    for (name = session; *session != '\0'; session++)
    {
        if (*session == '/' || *session == '\\')
        {
            name = session + 1;
        }
    }
    snprintf(title, sizeof(title) - 16, "%s", name);
    dot = strrchr(title, '.');
    if (dot != NULL)
    {
        *dot = '\0';
    }
    strcat(title, " - SecureCRT");

    Display *display = XOpenDisplay(NULL);
    if (display == NULL)
    {
        fprintf(stderr, "SecureCRT: cannot open the X display\n");
        return 1;
    }
    Window window = XCreateSimpleWindow(display, DefaultRootWindow(display), 0, 0, 480, 240, 1,
                                        BlackPixel(display, DefaultScreen(display)),
                                        WhitePixel(display, DefaultScreen(display)));
    Atom deleteWindow = XInternAtom(display, "WM_DELETE_WINDOW", False);
    XSetWMProtocols(display, window, &deleteWindow, 1);
    XStoreName(display, window, title);
    XSelectInput(display, window, StructureNotifyMask);
    XMapWindow(display, window);
    XFlush(display);

    for (;;)
    {
        XEvent event;
        XNextEvent(display, &event);
        if ((event.type == ClientMessage && (Atom) event.xclient.data.l[0] == deleteWindow) || event.type == DestroyNotify)
        {
            break;
        }
    }
    XCloseDisplay(display);
    return 0;
}
