/*
 * Stand-in for user32.dll over X11 (Xlib), with only the functions BelteDexMainForm,
 * BelteDexCurWin and BelteDexProcess import. Built with gcc into libuser32.so, which Mono loads
 * from the exe's folder. Under Mono a window handle is an X11 window id, and a form's handle is
 * its client window inside its top-level window, the one that carries the title. A top-level
 * window is a child of the root, or, where a window manager frames it, the window in the frame
 * that has WM_STATE. The window list is the window manager's client list where one runs.
 *
 * A colour key (SetLayeredWindowAttributes with LWA_COLORKEY) is done with the Shape extension:
 * a thread with its own connection watches the window with the Damage extension and, after each
 * paint, shapes it to the pixels that are not the key colour.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/Xdamage.h>
#include <X11/extensions/shape.h>

#define GW_OWNER 4
#define SW_RESTORE 9
#define HWND_TOPMOST ((intptr_t)-1)
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define LWA_COLORKEY 0x00000001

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

/* The window's WM_STATE (NormalState, IconicState, ...), or -1 when it has none. */
static long wm_state(Display *d, Window w)
{
    Atom type;
    int format;
    unsigned long items, after;
    unsigned char *value = NULL;
    long state = -1;
    Atom wmState = XInternAtom(d, "WM_STATE", False);
    if (XGetWindowProperty(d, w, wmState, 0, 2, False, wmState, &type, &format, &items, &after,
                           &value) == Success && value != NULL && items > 0) {
        state = ((long *)value)[0];
    }
    if (value != NULL) {
        XFree(value);
    }
    return state;
}

static int has_wm_state(Display *d, Window w)
{
    return wm_state(d, w) != -1;
}

/* Whether the window's _NET_WM_STATE holds the state. */
static int has_net_state(Display *d, Window w, const char *state)
{
    Atom type, wanted = XInternAtom(d, state, False);
    int format;
    unsigned long items = 0, after, i;
    unsigned char *value = NULL;
    int found = 0;
    if (XGetWindowProperty(d, w, XInternAtom(d, "_NET_WM_STATE", False), 0, 64, False, XA_ATOM, &type,
                           &format, &items, &after, &value) == Success && value != NULL) {
        for (i = 0; i < items; i++) {
            found = found || ((Atom *)value)[i] == wanted;
        }
    }
    if (value != NULL) {
        XFree(value);
    }
    return found;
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

/* The top-level windows from the bottom of the stack up: the window manager's client list where
 * one runs, else the root's children as the top-level windows they hold. Freed with XFree. */
static Window *stacking(Display *d, unsigned long *count)
{
    Atom type;
    int format;
    unsigned long after;
    unsigned char *value = NULL;
    Window root, parent, *children = NULL;
    unsigned int n = 0, i;

    if (XGetWindowProperty(d, DefaultRootWindow(d), XInternAtom(d, "_NET_CLIENT_LIST_STACKING", False), 0,
                           65536, False, XA_WINDOW, &type, &format, count, &after, &value) == Success
        && value != NULL) {
        return (Window *)value;
    }
    *count = 0;
    if (!XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n)) {
        return NULL;
    }
    for (i = 0; i < n; i++) {
        children[i] = client_of(d, children[i]);
    }
    *count = n;
    return children;
}

/* The top-level windows of the display from the top of the stack down, as EnumWindows gives
 * them: the one after hWndChildAfter, or the first when it is 0. */
intptr_t FindWindowExW(intptr_t hWndParent, intptr_t hWndChildAfter, intptr_t lpszClass, intptr_t lpszWindow)
{
    Display *d = get_display();
    Window *windows;
    unsigned long count = 0;
    intptr_t found = 0;
    long i;
    (void)hWndParent;
    (void)lpszClass;
    (void)lpszWindow;

    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    windows = stacking(d, &count);
    i = (long)count - 1;
    if (hWndChildAfter != 0) {
        while (i >= 0 && windows[i] != (Window)hWndChildAfter) {
            i--;
        }
        i--;
    }
    if (i >= 0) {
        found = (intptr_t)windows[i];
    }
    if (windows != NULL) {
        XFree(windows);
    }
    ignore_errors_end(d);
    return found;
}

/* The owner is the window the window is transient for. WinForms on Windows gives a form that is
 * not shown in the taskbar a hidden owner window; Mono marks it skip-taskbar instead, and such a
 * window answers the root window as its owner. */
intptr_t GetWindow(intptr_t hwnd, unsigned int uCmd)
{
    Display *d = get_display();
    Window owner = 0, w;
    if (d == NULL || uCmd != GW_OWNER) {
        return 0;
    }
    ignore_errors_begin();
    w = top_level(d, (Window)hwnd);
    if (!XGetTransientForHint(d, w, &owner)) {
        owner = 0;
    }
    if (owner == 0 && has_net_state(d, w, "_NET_WM_STATE_SKIP_TASKBAR")) {
        owner = DefaultRootWindow(d);
    }
    ignore_errors_end(d);
    return (intptr_t)owner;
}

/* WS_VISIBLE: the window is mapped, or a window manager holds it iconic (and unmapped). */
int IsWindowVisible(intptr_t hwnd)
{
    Display *d = get_display();
    XWindowAttributes attributes;
    int visible;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    visible = XGetWindowAttributes(d, (Window)hwnd, &attributes)
              && (attributes.map_state != IsUnmapped || wm_state(d, (Window)hwnd) == IconicState);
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
    int iconic;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    iconic = wm_state(d, top_level(d, (Window)hWnd)) == IconicState;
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

/* Windows with a colour key. What lies outside a window's shape is not kept, so a window is
 * shaped only once it has been painted whole, unshaped (fresh), at the size it was last asked
 * for. The watcher follows that in the order its own connection gets the events. */
struct layered {
    Window client, top;
    unsigned long key;
    Damage damage;
    int fresh, painted, width, height;
};

static struct layered layered[16];
static int layered_count;
static pthread_mutex_t layered_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *watcher;
static int damage_event, shape_event;
static XErrorHandler host_handler;

/* A window can vanish while it is being shaped. The watcher's errors are ignored here, since its
 * thread must never call into the host's (managed) handler; the others go on to that handler. */
static int watcher_errors(Display *d, XErrorEvent *e)
{
    return d == watcher ? 0 : host_handler(d, e);
}

/* Shapes the window to the pixels of its client window that are not the key colour, one
 * rectangle for each run of them in a row. */
static void shape_to_key(struct layered *l, int width, int height)
{
    XImage *image = XGetImage(watcher, l->client, 0, 0, (unsigned int)width, (unsigned int)height, AllPlanes, ZPixmap);
    XRectangle *runs;
    int x, y, end, n = 0, ox = 0, oy = 0;
    Window child;
    if (image == NULL) {
        return;
    }
    runs = malloc(sizeof(XRectangle) * (size_t)((width / 2 + 1) * height));
    for (y = 0; y < height; y++) {
        for (x = 0; x < width; x = end) {
            for (; x < width && (XGetPixel(image, x, y) & 0xFFFFFF) == l->key; x++) {
            }
            for (end = x; end < width && (XGetPixel(image, end, y) & 0xFFFFFF) != l->key; end++) {
            }
            if (end > x) {
                runs[n].x = (short)x;
                runs[n].y = (short)y;
                runs[n].width = (unsigned short)(end - x);
                runs[n].height = 1;
                n++;
            }
        }
    }
    XTranslateCoordinates(watcher, l->client, l->top, 0, 0, &ox, &oy, &child);
    XShapeCombineRectangles(watcher, l->top, ShapeBounding, ox, oy, runs, n, ShapeSet, Unsorted);
    free(runs);
    XDestroyImage(image);
}

/* One event on the watcher's connection: a window unshaped by SetWindowPos is fresh again, a
 * fresh window that has reached the asked size is repainted whole, and a paint is noted. */
static void follow(XEvent *event)
{
    int i;
    for (i = 0; i < layered_count; i++) {
        struct layered *l = &layered[i];
        if (event->type == shape_event && ((XShapeEvent *)event)->window == l->top && !((XShapeEvent *)event)->shaped) {
            l->fresh = 1;
            l->painted = 0;
        } else if (event->type == ConfigureNotify && event->xconfigure.window == l->client && l->fresh
                   && event->xconfigure.width == l->width && event->xconfigure.height == l->height) {
            XClearArea(watcher, l->client, 0, 0, 0, 0, True);
            l->painted = 0;
        } else if (event->type == damage_event && ((XDamageNotifyEvent *)event)->damage == l->damage) {
            XDamageSubtract(watcher, l->damage, None, None);
            l->painted = l->fresh;
        } else if (event->type == DestroyNotify && event->xdestroywindow.window == l->client) {
            layered[i--] = layered[--layered_count];
        }
    }
}

/* The watcher's thread: the windows painted whole are shaped once the drawing has stopped for
 * 20 ms, since a paint comes as several drawings. */
static void *watch(void *unused)
{
    XEvent event;
    XWindowAttributes attributes;
    int i;
    (void)unused;
    for (;;) {
        XNextEvent(watcher, &event);
        for (;;) {
            pthread_mutex_lock(&layered_lock);
            follow(&event);
            pthread_mutex_unlock(&layered_lock);
            if (!XPending(watcher)) {
                usleep(20000);
                if (!XPending(watcher)) {
                    break;
                }
            }
            XNextEvent(watcher, &event);
        }
        pthread_mutex_lock(&layered_lock);
        for (i = 0; i < layered_count; i++) {
            struct layered *l = &layered[i];
            if (l->painted && XGetWindowAttributes(watcher, l->client, &attributes)
                && (l->width == 0 || (attributes.width == l->width && attributes.height == l->height))) {
                shape_to_key(l, attributes.width, attributes.height);
                l->fresh = 0;
                l->painted = 0;
            }
        }
        pthread_mutex_unlock(&layered_lock);
        XFlush(watcher);
    }
    return NULL;
}

static struct layered *find_layered(Window client)
{
    int i;
    for (i = 0; i < layered_count; i++) {
        if (layered[i].client == client) {
            return &layered[i];
        }
    }
    return NULL;
}

/* Only the colour key is done, on a 24-bit TrueColor screen: crKey is 0x00BBGGRR. */
int SetLayeredWindowAttributes(intptr_t hWnd, int crKey, unsigned char Alpha, int dwFlags)
{
    Display *d = get_display();
    pthread_t thread;
    int error_base;
    struct layered *l;
    (void)Alpha;
    if (d == NULL || !(dwFlags & LWA_COLORKEY)) {
        return d != NULL;
    }
    pthread_mutex_lock(&layered_lock);
    if (watcher == NULL && (watcher = XOpenDisplay(NULL)) != NULL) {
        host_handler = XSetErrorHandler(watcher_errors);
        XDamageQueryExtension(watcher, &damage_event, &error_base);
        XShapeQueryExtension(watcher, &shape_event, &error_base);
        damage_event += XDamageNotify;
        shape_event += ShapeNotify;
        pthread_create(&thread, NULL, watch, NULL);
        pthread_detach(thread);
    }
    l = find_layered((Window)hWnd);
    if (watcher != NULL && l == NULL && layered_count < 16) {
        l = &layered[layered_count++];
        memset(l, 0, sizeof(*l));
        l->client = (Window)hWnd;
        ignore_errors_begin();
        l->top = top_level(d, l->client);
        ignore_errors_end(d);
        l->damage = XDamageCreate(watcher, l->client, XDamageReportNonEmpty);
        l->fresh = 1;
        XSelectInput(watcher, l->client, StructureNotifyMask);
        XShapeSelectInput(watcher, l->top, ShapeNotifyMask);
    }
    if (l != NULL) {
        l->key = (unsigned long)(((crKey & 0xFF) << 16) | (crKey & 0xFF00) | ((crKey >> 16) & 0xFF));
        XFlush(watcher);
    }
    pthread_mutex_unlock(&layered_lock);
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

/* Takes the minimum and maximum size that Mono puts in WM_NORMAL_HINTS out, so that a window
 * manager gives the window the size asked for, as Windows does for a window without a caption or
 * thick frame. */
static void drop_size_limits(Display *d, Window w)
{
    XSizeHints hints;
    long supplied;
    if (XGetWMNormalHints(d, w, &hints, &supplied)) {
        hints.flags &= ~(PMinSize | PMaxSize);
        XSetWMNormalHints(d, w, &hints);
    }
}

int SetWindowPos(intptr_t hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, unsigned int uFlags)
{
    Display *d = get_display();
    Window w;
    struct layered *l;
    int i;
    if (d == NULL) {
        return 0;
    }
    ignore_errors_begin();
    w = top_level(d, (Window)hWnd);
    pthread_mutex_lock(&layered_lock);
    l = find_layered((Window)hWnd);
    if (l != NULL) {
        /* Unshaped until it has been painted again at its new place and size. */
        XShapeCombineMask(d, w, ShapeBounding, 0, 0, None, ShapeSet);
        if (!(uFlags & SWP_NOSIZE) && cx > 0 && cy > 0) {
            l->width = cx;
            l->height = cy;
        }
    }
    pthread_mutex_unlock(&layered_lock);
    if (!(uFlags & SWP_NOMOVE)) {
        XMoveWindow(d, w, X, Y);
    }
    if (!(uFlags & SWP_NOSIZE) && cx > 0 && cy > 0) {
        drop_size_limits(d, w);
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

/* bRepaint has the whole window painted again. */
int MoveWindow(intptr_t hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint)
{
    Display *d = get_display();
    int moved = SetWindowPos(hWnd, 0, X, Y, nWidth, nHeight, 0);
    if (d != NULL && bRepaint) {
        ignore_errors_begin();
        XClearArea(d, (Window)hWnd, 0, 0, 0, 0, True);
        ignore_errors_end(d);
    }
    return moved;
}
