/*
 * Stand-in for user32.dll over X11 (Xlib), with only the functions BelteDexMainForm,
 * BelteDexCurWin and BelteDexProcess import. Built with gcc into libuser32.so, which Mono loads
 * from the exe's folder. Under Mono a window handle is an X11 window id, and a form's handle is
 * its client window inside its top-level window, the one that carries the title. A top-level
 * window is a child of the root, or, where a window manager frames it, the window in the frame
 * that has WM_STATE.
 *
 * SetLayeredWindowAttributes only reports success: colour-key transparency needs a compositor,
 * which X11 does not have here.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define GW_OWNER 4
#define SW_RESTORE 9
#define HWND_TOPMOST ((intptr_t)-1)
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002

static Display *display;

static Display *get_display(void)
{
    if (display == NULL) {
        display = XOpenDisplay(NULL);
    }
    return display;
}

static XErrorHandler previous_handler;

static int ignore_errors(Display *d, XErrorEvent *e)
{
    (void)d;
    (void)e;
    return 0;
}

/* A window can vanish between two calls; its errors are ignored, and the host's own error
 * handler is put back afterwards. */
static void ignore_errors_begin(void)
{
    previous_handler = XSetErrorHandler(ignore_errors);
}

static void ignore_errors_end(Display *d)
{
    XSync(d, False);
    XSetErrorHandler(previous_handler);
}

/* Sends a window manager, if one runs, an EWMH request about the window. */
static void ask_window_manager(Display *d, Window w, const char *request, long l0, long l1, long l3)
{
    XEvent event;
    memset(&event, 0, sizeof(event));
    event.xclient.type = ClientMessage;
    event.xclient.window = w;
    event.xclient.message_type = XInternAtom(d, request, False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = l0;
    event.xclient.data.l[1] = l1;
    event.xclient.data.l[3] = l3;
    XSendEvent(d, DefaultRootWindow(d), False, SubstructureRedirectMask | SubstructureNotifyMask, &event);
}

static int has_wm_state(Display *d, Window w)
{
    Atom type;
    int format;
    unsigned long items, after;
    unsigned char *value = NULL;
    Atom wmState = XInternAtom(d, "WM_STATE", False);
    XGetWindowProperty(d, w, wmState, 0, 0, False, AnyPropertyType, &type, &format, &items, &after, &value);
    if (value != NULL) {
        XFree(value);
    }
    return type == wmState;
}

/* The top-level window that holds the window. */
static Window top_level(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned int count;
    while (!has_wm_state(d, w) && XQueryTree(d, w, &root, &parent, &children, &count)) {
        if (children != NULL) {
            XFree(children);
        }
        if (parent == root || parent == 0) {
            return w;
        }
        w = parent;
    }
    return w;
}

/* The top-level window in a child of the root: the child itself, or the framed window in it. */
static Window client_of(Display *d, Window w)
{
    Window root, parent, *children = NULL;
    unsigned int count = 0;
    Window found = 0;
    unsigned int i;
    if (has_wm_state(d, w)) {
        return w;
    }
    if (XQueryTree(d, w, &root, &parent, &children, &count)) {
        for (i = 0; i < count && found == 0; i++) {
            found = has_wm_state(d, children[i]) ? children[i] : 0;
        }
        for (i = 0; i < count && found == 0; i++) {
            Window inner = client_of(d, children[i]);
            found = has_wm_state(d, inner) ? inner : 0;
        }
    }
    if (children != NULL) {
        XFree(children);
    }
    return found != 0 ? found : w;
}

/* The window's title in UTF-8 (_NET_WM_NAME, else WM_NAME), to be freed with free(); NULL if none. */
static char *window_title(Display *d, Window w)
{
    Atom type;
    int format;
    unsigned long items, after;
    unsigned char *value = NULL;
    XTextProperty text;
    char **list = NULL;
    int count = 0;
    char *title = NULL;

    if (XGetWindowProperty(d, w, XInternAtom(d, "_NET_WM_NAME", False), 0, 4096, False,
                           XInternAtom(d, "UTF8_STRING", False), &type, &format, &items, &after,
                           &value) == Success && value != NULL && items > 0) {
        title = strdup((char *)value);
        XFree(value);
        return title;
    }
    if (value != NULL) {
        XFree(value);
    }
    if (XGetWMName(d, w, &text) && text.value != NULL) {
        if (Xutf8TextPropertyToTextList(d, &text, &list, &count) >= 0 && count > 0) {
            size_t n = strlen(list[0]);
            title = malloc(n + 1);
            memcpy(title, list[0], n + 1);
            XFreeStringList(list);
        }
        XFree(text.value);
    }
    return title;
}

static long utf8_length(const char *s)
{
    long n = 0;
    for (; *s; s++) {
        if ((*s & 0xC0) != 0x80) {
            n++;
        }
    }
    return n;
}

/* Copies s into buffer (size counts the NUL) without cutting a UTF-8 character. */
static int copy_utf8(char *buffer, int size, const char *s)
{
    int n = (int)strlen(s);
    if (buffer == NULL || size <= 0) {
        return 0;
    }
    if (n > size - 1) {
        n = size - 1;
        while (n > 0 && (s[n] & 0xC0) == 0x80) {
            n--;
        }
    }
    memcpy(buffer, s, (size_t)n);
    buffer[n] = '\0';
    return n;
}

/* The top-level windows of the display from the top of the stack down, as EnumWindows gives
 * them: the one after hWndChildAfter, or the first when it is 0. */
intptr_t FindWindowExW(intptr_t hWndParent, intptr_t hWndChildAfter, intptr_t lpszClass, intptr_t lpszWindow)
{
    Display *d = get_display();
    Window root, parent, *children = NULL;
    unsigned int count = 0;
    intptr_t found = 0;
    int i;
    (void)lpszClass;
    (void)lpszWindow;

    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    if (XQueryTree(d, hWndParent != 0 ? (Window)hWndParent : DefaultRootWindow(d), &root, &parent,
                   &children, &count)) {
        /* XQueryTree lists the children from the bottom of the stack up. */
        i = (int)count - 1;
        if (hWndChildAfter != 0) {
            while (i >= 0 && client_of(d, children[i]) != (Window)hWndChildAfter) {
                i--;
            }
            i--;
        }
        if (i >= 0) {
            found = (intptr_t)client_of(d, children[i]);
        }
    }
    if (children != NULL) {
        XFree(children);
    }
    ignore_errors_end(d);
    return found;
}

intptr_t GetWindow(intptr_t hwnd, unsigned int uCmd)
{
    Display *d = get_display();
    Window owner = 0;
    if (d == NULL || uCmd != GW_OWNER) {
        return 0;
    }
    ignore_errors_begin();
    if (!XGetTransientForHint(d, top_level(d, (Window)hwnd), &owner)) {
        owner = 0;
    }
    ignore_errors_end(d);
    return (intptr_t)owner;
}

int IsWindowVisible(intptr_t hwnd)
{
    Display *d = get_display();
    XWindowAttributes attributes;
    int visible;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    visible = XGetWindowAttributes(d, (Window)hwnd, &attributes) && attributes.map_state == IsViewable;
    ignore_errors_end(d);
    return visible;
}

int GetWindowTextLength(intptr_t hwnd)
{
    Display *d = get_display();
    char *title;
    long n = 0;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    title = window_title(d, top_level(d, (Window)hwnd));
    if (title != NULL) {
        n = utf8_length(title);
        free(title);
    }
    ignore_errors_end(d);
    return (int)n;
}

int GetWindowText(intptr_t hWnd, char *lpStr, int nMaxCount)
{
    Display *d = get_display();
    char *title;
    int n;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    title = window_title(d, top_level(d, (Window)hWnd));
    n = copy_utf8(lpStr, nMaxCount, title != NULL ? title : "");
    free(title);
    ignore_errors_end(d);
    return n;
}

/* WM_CLASS (its class part) of the window's top-level window. */
intptr_t GetClassName(intptr_t hwnd, char *str, int size)
{
    Display *d = get_display();
    XClassHint hint;
    int n;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    if (XGetClassHint(d, top_level(d, (Window)hwnd), &hint)) {
        n = copy_utf8(str, size, hint.res_class != NULL ? hint.res_class : "");
        XFree(hint.res_name);
        XFree(hint.res_class);
    } else {
        n = copy_utf8(str, size, "");
    }
    ignore_errors_end(d);
    return n;
}

int IsIconic(intptr_t hWnd)
{
    Display *d = get_display();
    Atom wmState, type;
    int format;
    unsigned long items, after;
    unsigned char *value = NULL;
    int iconic = 0;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    wmState = XInternAtom(d, "WM_STATE", False);
    if (XGetWindowProperty(d, top_level(d, (Window)hWnd), wmState, 0, 2, False, wmState, &type, &format,
                           &items, &after, &value) == Success && value != NULL) {
        iconic = items > 0 && ((long *)value)[0] == IconicState;
    }
    if (value != NULL) {
        XFree(value);
    }
    ignore_errors_end(d);
    return iconic;
}

int ShowWindow(intptr_t hWnd, int nCmdShow)
{
    Display *d = get_display();
    int wasVisible;
    if (d == NULL) {
        return 0;
    }
    wasVisible = IsWindowVisible(hWnd);
    if (nCmdShow == SW_RESTORE) {
        ignore_errors_begin();
        XMapRaised(d, top_level(d, (Window)hWnd));
        ignore_errors_end(d);
    }
    return wasVisible;
}

int BringWindowToTop(intptr_t hwnd)
{
    Display *d = get_display();
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    XRaiseWindow(d, top_level(d, (Window)hwnd));
    ignore_errors_end(d);
    return 1;
}

/* Raises the window, gives it the input focus and asks a window manager, if one runs, to
 * activate it. */
int SetForegroundWindow(intptr_t hwnd)
{
    Display *d = get_display();
    Window w;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    w = top_level(d, (Window)hwnd);
    ask_window_manager(d, w, "_NET_ACTIVE_WINDOW", 1, CurrentTime, 0);
    XRaiseWindow(d, w);
    XSetInputFocus(d, w, RevertToParent, CurrentTime);
    ignore_errors_end(d);
    return 1;
}

int SetLayeredWindowAttributes(intptr_t hWnd, int crKey, unsigned char Alpha, int dwFlags)
{
    (void)hWnd;
    (void)crKey;
    (void)Alpha;
    (void)dwFlags;
    return 1;
}

/* Windows made topmost; the request is sent again on each move, since a window manager only
 * takes it once the window is mapped. */
static Window topmost[16];
static int topmost_count;

/* Asks a window manager to keep the window above the others (_NET_WM_STATE_ABOVE), and raises it. */
static void keep_above(Display *d, Window w)
{
    ask_window_manager(d, w, "_NET_WM_STATE", 1, (long)XInternAtom(d, "_NET_WM_STATE_ABOVE", False), 1);
    XRaiseWindow(d, w);
}

int SetWindowPos(intptr_t hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, unsigned int uFlags)
{
    Display *d = get_display();
    Window w;
    int i;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    w = top_level(d, (Window)hWnd);
    if (!(uFlags & SWP_NOMOVE)) {
        XMoveWindow(d, w, X, Y);
    }
    if (!(uFlags & SWP_NOSIZE) && cx > 0 && cy > 0) {
        XResizeWindow(d, w, (unsigned int)cx, (unsigned int)cy);
    }
    for (i = 0; i < topmost_count && topmost[i] != w; i++) {
    }
    if (hWndInsertAfter == HWND_TOPMOST && i == topmost_count && topmost_count < 16) {
        topmost[topmost_count++] = w;
    }
    if (i < topmost_count) {
        keep_above(d, w);
    }
    ignore_errors_end(d);
    return 1;
}

int MoveWindow(intptr_t hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint)
{
    (void)bRepaint;
    return SetWindowPos(hWnd, 0, X, Y, nWidth, nHeight, 0);
}
