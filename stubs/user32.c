/* Stand-in for Windows' user32.dll, which Linux does not have: the calls that Window Hider
 * declares, done over Xlib on the X display that DISPLAY names. Mono loads it as libuser32.so
 * for DllImport("user32.dll"). A window handle is an X window; each call acts on its top-level.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>

#define WM_HOTKEY 0x0312
#define MODS (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)

typedef struct
{
	Window hwnd;
	int id;
	long lparam;
	KeyCode code;
	unsigned int mask;
} HotKey;

/* dpy serves the calling thread; kdpy holds the key grabs and is used only under lock. */
static Display *dpy, *kdpy;
static Window root;
static HotKey keys[64];
static int nkeys, failed, listening;
static pthread_t listener;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*old_handler)(Display *, XErrorEvent *);

static int on_error(Display *d, XErrorEvent *e)
{
	failed = 1;
	return 0;
}

/* Errors between begin() and end(), as on a window that is gone, only make end() return 0. */
static void begin(Display **d)
{
	if(!dpy)
	{
		dpy = XOpenDisplay(NULL);
		kdpy = XOpenDisplay(NULL);
		root = DefaultRootWindow(dpy);
	}
	XSync(*d, False);
	failed = 0;
	old_handler = XSetErrorHandler(on_error);
}

static Window end(Display *d, Window result)
{
	XSync(d, False);
	XSetErrorHandler(old_handler);
	return failed ? 0 : result;
}

static Atom atom(const char *name)
{
	return XInternAtom(dpy, name, False);
}

/* The ancestor of w that is a child of the root, or 0. */
static Window top(Window w)
{
	Window r, parent, *kids;
	unsigned int n;
	while(XQueryTree(dpy, w, &r, &parent, &kids, &n))
	{
		if(kids)
			XFree(kids);
		if(parent == r)
			return w;
		w = parent;
	}
	return 0;
}

int IsWindow(Window w)
{
	begin(&dpy);
	return end(dpy, top(w) != 0);
}

int IsWindowVisible(Window w)
{
	XWindowAttributes a;
	begin(&dpy);
	Window t = top(w);
	return end(dpy, t && XGetWindowAttributes(dpy, t, &a) && a.map_state == IsViewable);
}

int ShowWindow(Window w, int cmd)
{
	begin(&dpy);
	Window t = top(w);
	if(t && cmd)
		XMapWindow(dpy, t);
	else if(t)
		XUnmapWindow(dpy, t);
	return end(dpy, t != 0);
}

int GetWindowText(Window w, char *buf, int size)
{
	Atom type;
	int format;
	unsigned long n = 0, rest;
	unsigned char *name = NULL;
	char *old = NULL;
	begin(&dpy);
	Window t = top(w);
	buf[0] = 0;
	if(t && XGetWindowProperty(dpy, t, atom("_NET_WM_NAME"), 0, 1024, False, atom("UTF8_STRING"),
		&type, &format, &n, &rest, &name) == Success && n > 0)
		snprintf(buf, size, "%s", name);
	else if(t && XFetchName(dpy, t, &old))
		snprintf(buf, size, "%s", old);
	if(name)
		XFree(name);
	if(old)
		XFree(old);
	return end(dpy, strlen(buf));
}

int SetWindowText(Window w, const char *title)
{
	begin(&dpy);
	Window t = top(w);
	if(t)
	{
		XStoreName(dpy, t, title);
		XChangeProperty(dpy, t, atom("_NET_WM_NAME"), atom("UTF8_STRING"), 8, PropModeReplace,
			(const unsigned char *)title, strlen(title));
	}
	return end(dpy, t != 0);
}

int GetClassName(Window w, char *buf, int size)
{
	XClassHint hint;
	begin(&dpy);
	Window t = top(w);
	buf[0] = 0;
	if(t && XGetClassHint(dpy, t, &hint))
	{
		snprintf(buf, size, "%s", hint.res_class);
		XFree(hint.res_name);
		XFree(hint.res_class);
	}
	return end(dpy, strlen(buf));
}

Window GetForegroundWindow(void)
{
	Window focus, r;
	int revert, x, y;
	unsigned int mask;
	begin(&dpy);
	XGetInputFocus(dpy, &focus, &revert);
	if(focus == PointerRoot)
		XQueryPointer(dpy, root, &r, &focus, &x, &y, &x, &y, &mask);
	return end(dpy, focus == None ? 0 : top(focus));
}

int SetForegroundWindow(Window w)
{
	begin(&dpy);
	Window t = top(w);
	if(t)
	{
		XRaiseWindow(dpy, t);
		XSetInputFocus(dpy, t, RevertToParent, CurrentTime);
	}
	return end(dpy, t != 0);
}

int EnumWindows(int (*callback)(Window, long), long param)
{
	Window r, parent, *kids;
	unsigned int n, i;
	begin(&dpy);
	int ok = XQueryTree(dpy, root, &r, &parent, &kids, &n);
	end(dpy, 0);
	for(i = 0; ok && i < n && callback(kids[i], param); i++);
	if(ok && kids)
		XFree(kids);
	return ok;
}

/* Waits for the grabbed keys and posts WM_HOTKEY to the registering window as the ClientMessage
 * that Mono's WinForms turns into a posted message. */
static void *listen_keys(void *unused)
{
	struct pollfd fd = { ConnectionNumber(kdpy), POLLIN };
	XEvent ev, msg;
	int i;
	for(;;)
	{
		poll(&fd, 1, 100);
		pthread_mutex_lock(&lock);
		while(XPending(kdpy))
		{
			XNextEvent(kdpy, &ev);
			for(i = 0; ev.type == KeyPress && i < nkeys; i++)
				if(keys[i].code == ev.xkey.keycode && keys[i].mask == (ev.xkey.state & MODS))
				{
					memset(&msg, 0, sizeof msg);
					msg.xclient.type = ClientMessage;
					msg.xclient.window = keys[i].hwnd;
					msg.xclient.message_type = XInternAtom(kdpy, "_SWF_PostMessageAtom", False);
					msg.xclient.format = 32;
					msg.xclient.data.l[0] = keys[i].hwnd;
					msg.xclient.data.l[1] = WM_HOTKEY;
					msg.xclient.data.l[2] = keys[i].id;
					msg.xclient.data.l[3] = keys[i].lparam;
					XSendEvent(kdpy, keys[i].hwnd, False, NoEventMask, &msg);
					/* Ends the grab at once, so the key releases reach the focused program. */
					XUngrabKeyboard(kdpy, CurrentTime);
				}
		}
		XFlush(kdpy);
		pthread_mutex_unlock(&lock);
	}
	return NULL;
}

int RegisterHotKey(Window hwnd, int id, unsigned int mods, unsigned int vk)
{
	HotKey *k = &keys[nkeys];
	int ok;
	if(nkeys == 64)
		return 0;
	pthread_mutex_lock(&lock);
	begin(&kdpy);
	k->hwnd = hwnd;
	k->id = id;
	k->lparam = mods | vk << 16;
	k->code = XKeysymToKeycode(kdpy, vk >= 0x70 ? XK_F1 + vk - 0x70 : XK_a + vk - 0x41);
	k->mask = (mods & 1 ? Mod1Mask : 0) | (mods & 2 ? ControlMask : 0)
		| (mods & 4 ? ShiftMask : 0) | (mods & 8 ? Mod4Mask : 0);
	XGrabKey(kdpy, k->code, k->mask, root, False, GrabModeAsync, GrabModeAsync);
	ok = end(kdpy, 1);
	nkeys += ok;
	pthread_mutex_unlock(&lock);
	if(ok && !listening)
		listening = !pthread_create(&listener, NULL, listen_keys, NULL);
	return ok;
}

int UnregisterHotKey(Window hwnd, int id)
{
	int i, ok = 0;
	pthread_mutex_lock(&lock);
	for(i = 0; i < nkeys; i++)
		if(keys[i].hwnd == hwnd && keys[i].id == id)
		{
			begin(&kdpy);
			XUngrabKey(kdpy, keys[i].code, keys[i].mask, root);
			keys[i] = keys[--nkeys];
			ok = end(kdpy, 1);
			break;
		}
	pthread_mutex_unlock(&lock);
	return ok;
}
