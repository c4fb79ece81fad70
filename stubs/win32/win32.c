/*
 * STAND-IN for the Windows desktop: not Windows, and not part of the product.
 *
 * A small library over Xlib and the X-Resource and Composite extensions that exports, under their Win32
 * names, the user32, gdi32, kernel32, shell32 and dwmapi entry points that the project's
 * P/Invoke declarations bind to, so the programs run on Mono under an X display. It is built
 * once and installed as libuser32.so, libgdi32.so, libkernel32.so, libshell32.so and
 * libdwmapi.so (see stubs/Makefile and ../shared/DESIGN.md, "Stand-in 1").
 *
 * A window handle is an X window id; top-level windows are the root window's children.
 * A `...W` entry takes UTF-16 strings, any other takes UTF-8. Values that some declarations
 * pass as int and others as IntPtr are read as 32-bit numbers.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/extensions/XRes.h>
#include <X11/extensions/Xcomposite.h>
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/select.h>
#include <unistd.h>

typedef int BOOL;
typedef uint16_t WCHAR;

#define WM_COPYDATA 0x004A
#define WM_GETICON 0x007F
#define WM_SYSCOMMAND 0x0112
#define SC_MINIMIZE 0xF020
#define SC_MAXIMIZE 0xF030
#define SC_CLOSE 0xF060
#define SC_RESTORE 0xF120
#define WS_VISIBLE 0x10000000u
#define WS_CHILD 0x40000000u
#define WS_CAPTION 0x00C00000u
#define WS_SYSMENU 0x00080000u
#define WS_EX_TOPMOST 0x8u
#define WS_EX_TOOLWINDOW 0x80u
#define SWP_NOSIZE 0x1
#define SWP_NOMOVE 0x2
#define SWP_NOZORDER 0x4
#define SWP_SHOWWINDOW 0x40
#define SWP_HIDEWINDOW 0x80
#define AC_SRC_ALPHA 1

/* ---- the X connection ------------------------------------------------------------------ */

static Display *dpy;
static pthread_mutex_t lock;
static int x_error;
static XErrorHandler previous_handler;

static int on_error(Display *d, XErrorEvent *e)
{
	(void)d; (void)e;
	x_error = 1;
	return 0;
}

static void init_lock(void)
{
	pthread_mutexattr_t attr;
	pthread_mutexattr_init(&attr);
	pthread_mutexattr_settype(&attr, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&lock, &attr);
}

/* Locks the stand-in and opens the display; 0 when there is no display. */
static int begin(void)
{
	static pthread_once_t once = PTHREAD_ONCE_INIT;
	pthread_once(&once, init_lock);
	pthread_mutex_lock(&lock);
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	if (!dpy) {
		pthread_mutex_unlock(&lock);
		return 0;
	}
	/* An X error (a window that is gone) makes the call fail; it never ends the process. */
	previous_handler = XSetErrorHandler(on_error);
	x_error = 0;
	return 1;
}

static void end(void)
{
	XSync(dpy, False);
	XSetErrorHandler(previous_handler);
	pthread_mutex_unlock(&lock);
}

/* True when an X request since begin() failed. */
static int failed(void)
{
	XSync(dpy, False);
	return x_error;
}

static Atom atom(const char *name)
{
	return XInternAtom(dpy, name, False);
}

static Window root(void)
{
	return DefaultRootWindow(dpy);
}

static int get_card(Window w, Atom prop, long *value)
{
	Atom type;
	int format;
	unsigned long n, after;
	unsigned char *data = NULL;
	int ok = 0;
	if (XGetWindowProperty(dpy, w, prop, 0, 1, False, AnyPropertyType, &type, &format, &n, &after, &data) == Success
	    && data && n == 1 && format == 32) {
		*value = ((long *)data)[0];
		ok = 1;
	}
	if (data)
		XFree(data);
	return ok;
}

static void set_card(Window w, Atom prop, long value)
{
	XChangeProperty(dpy, w, prop, XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&value, 1);
}

/* The root's child that holds w. */
static Window toplevel(Window w)
{
	Window r, parent, *kids;
	unsigned n;
	for (;;) {
		if (!XQueryTree(dpy, w, &r, &parent, &kids, &n))
			return w;
		if (kids)
			XFree(kids);
		if (parent == r || parent == 0)
			return w;
		w = parent;
	}
}

/* The children of parent, top of the stacking order first; the caller frees the list. */
static unsigned children(Window parent, Window **list)
{
	Window r, p, *kids = NULL;
	unsigned n = 0, i;
	*list = NULL;
	if (!XQueryTree(dpy, parent, &r, &p, &kids, &n))
		return 0;
	*list = malloc(sizeof(Window) * (n + 1));
	for (i = 0; i < n; i++)
		(*list)[i] = kids[n - 1 - i];
	if (kids)
		XFree(kids);
	return n;
}

/* Whether w's _NET_WM_STATE holds the named state. */
static int has_state(Window w, const char *name)
{
	Atom type, wanted = atom(name);
	int format, found = 0;
	unsigned long n, after, i;
	unsigned char *data = NULL;
	if (XGetWindowProperty(dpy, w, atom("_NET_WM_STATE"), 0, 64, False, XA_ATOM, &type, &format, &n, &after, &data) == Success && data)
		for (i = 0; i < n; i++)
			if (((Atom *)data)[i] == wanted)
				found = 1;
	if (data)
		XFree(data);
	return found;
}

static void set_state(Window w, const char *name, int on)
{
	Atom type, state = atom(name), kept[64];
	int format, count = 0;
	unsigned long n = 0, after, i;
	unsigned char *data = NULL;
	if (XGetWindowProperty(dpy, w, atom("_NET_WM_STATE"), 0, 63, False, XA_ATOM, &type, &format, &n, &after, &data) == Success && data)
		for (i = 0; i < n; i++)
			if (((Atom *)data)[i] != state)
				kept[count++] = ((Atom *)data)[i];
	if (data)
		XFree(data);
	if (on)
		kept[count++] = state;
	XChangeProperty(dpy, w, atom("_NET_WM_STATE"), XA_ATOM, 32, PropModeReplace, (unsigned char *)kept, count);
}

/* _NET_WM_NAME or WM_NAME, from malloc; NULL when the window has neither. */
static char *window_text(Window w)
{
	Atom type;
	int format;
	unsigned long n, after;
	unsigned char *data = NULL;
	char *name = NULL;
	if (XGetWindowProperty(dpy, w, atom("_NET_WM_NAME"), 0, 4096, False, atom("UTF8_STRING"), &type, &format, &n, &after, &data) == Success
	    && data && n > 0)
		name = strdup((char *)data);
	if (data)
		XFree(data);
	if (!name && XFetchName(dpy, w, (char **)&data) && data) {
		name = strdup((char *)data);
		XFree(data);
	}
	return name;
}

static int class_is(Window w, const char *cls)
{
	XClassHint hint = { NULL, NULL };
	int same = 0;
	if (XGetClassHint(dpy, w, &hint)) {
		same = hint.res_class && strcmp(hint.res_class, cls) == 0;
		XFree(hint.res_name);
		XFree(hint.res_class);
	}
	return same;
}

/* ---- UTF-16 <-> UTF-8 ------------------------------------------------------------------- */

static char *utf8_from16(const WCHAR *s)
{
	size_t n = 0, o = 0;
	char *out;
	if (!s)
		return NULL;
	while (s[n])
		n++;
	out = malloc(n * 3 + 1);
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) {
			c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80)
			out[o++] = c;
		else if (c < 0x800) {
			out[o++] = 0xC0 | (c >> 6);
			out[o++] = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			out[o++] = 0xE0 | (c >> 12);
			out[o++] = 0x80 | ((c >> 6) & 0x3F);
			out[o++] = 0x80 | (c & 0x3F);
		} else {
			out[o++] = 0xF0 | (c >> 18);
			out[o++] = 0x80 | ((c >> 12) & 0x3F);
			out[o++] = 0x80 | ((c >> 6) & 0x3F);
			out[o++] = 0x80 | (c & 0x3F);
		}
	}
	out[o] = 0;
	return out;
}

/* Writes s as UTF-16 into out (size units, terminated); returns the units written. */
static int utf16_from8(const char *s, WCHAR *out, int size)
{
	int o = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p && o < size - 1) {
		uint32_t c = *p++;
		if (c >= 0xF0) {
			c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
			p += 3;
		} else if (c >= 0xE0) {
			c = ((c & 0xF) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
			p += 2;
		} else if (c >= 0xC0) {
			c = ((c & 0x1F) << 6) | (p[0] & 0x3F);
			p += 1;
		}
		if (c >= 0x10000) {
			if (o + 2 >= size)
				break;
			c -= 0x10000;
			out[o++] = 0xD800 + (c >> 10);
			out[o++] = 0xDC00 + (c & 0x3FF);
		} else
			out[o++] = c;
	}
	if (size > 0)
		out[o] = 0;
	return o;
}

/* ---- windows ---------------------------------------------------------------------------- */

typedef BOOL (*WNDENUMPROC)(intptr_t hwnd, intptr_t lparam);

BOOL EnumWindows(WNDENUMPROC callback, intptr_t lparam)
{
	Window *list;
	unsigned n, i;
	if (!begin())
		return 0;
	n = children(root(), &list);
	end();
	/* Called without the lock: the callback calls back into the stand-in. */
	for (i = 0; i < n; i++)
		if (!callback((intptr_t)list[i], lparam))
			break;
	free(list);
	return 1;
}

static intptr_t find_child(Window parent, Window after, const char *cls, const char *title)
{
	Window *list, found = 0;
	unsigned n, i = 0;
	n = children(parent, &list);
	if (after)
		while (i < n && list[i++] != after)
			;
	for (; i < n && !found; i++) {
		char *text;
		if (cls && !class_is(list[i], cls))
			continue;
		text = title ? window_text(list[i]) : NULL;
		if (!title || (text && strcmp(text, title) == 0))
			found = list[i];
		free(text);
	}
	free(list);
	return found;
}

intptr_t FindWindow(const char *cls, const char *title)
{
	intptr_t found;
	if (!begin())
		return 0;
	found = find_child(root(), 0, cls, title);
	end();
	return found;
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, const char *title)
{
	intptr_t found;
	if (!begin())
		return 0;
	found = find_child(parent ? (Window)parent : root(), (Window)after, cls, title);
	end();
	return found;
}

int GetWindowText(intptr_t hwnd, char *buffer, int size)
{
	char *text;
	int n = 0;
	if (size <= 0 || !begin())
		return 0;
	text = window_text(hwnd);
	if (text) {
		n = strlen(text);
		if (n > size - 1)
			n = size - 1;
		memcpy(buffer, text, n);
		free(text);
	}
	buffer[n] = 0;
	end();
	return n;
}

BOOL SetWindowText(intptr_t hwnd, const char *text)
{
	int ok;
	if (!begin())
		return 0;
	XStoreName(dpy, hwnd, text);
	XChangeProperty(dpy, hwnd, atom("_NET_WM_NAME"), atom("UTF8_STRING"), 8, PropModeReplace, (const unsigned char *)text, strlen(text));
	ok = !failed();
	end();
	return ok;
}

BOOL IsWindow(intptr_t hwnd)
{
	XWindowAttributes a;
	int ok;
	if (!hwnd || !begin())
		return 0;
	ok = XGetWindowAttributes(dpy, hwnd, &a) && !failed();
	end();
	return ok;
}

BOOL IsWindowVisible(intptr_t hwnd)
{
	XWindowAttributes a;
	int ok;
	if (!hwnd || !begin())
		return 0;
	ok = XGetWindowAttributes(dpy, hwnd, &a) && !failed() && a.map_state == IsViewable;
	end();
	return ok;
}

uint32_t GetWindowLong(intptr_t hwnd, int index)
{
	XWindowAttributes a;
	uint32_t value = 0;
	int top;
	if (!begin())
		return 0;
	if (XGetWindowAttributes(dpy, hwnd, &a) && !failed()) {
		top = toplevel(hwnd) == (Window)hwnd;
		if (index == -16) {
			if (a.map_state == IsViewable)
				value |= WS_VISIBLE;
			if (top && !a.override_redirect)
				value |= WS_CAPTION | WS_SYSMENU;
			if (!top)
				value |= WS_CHILD;
		} else if (index == -20) {
			if (a.override_redirect || has_state(hwnd, "_NET_WM_STATE_SKIP_TASKBAR"))
				value |= WS_EX_TOOLWINDOW;
			if (has_state(hwnd, "_NET_WM_STATE_ABOVE"))
				value |= WS_EX_TOPMOST;
		}
	}
	end();
	return value;
}

/* Only WS_EX_TOPMOST can change on an X window; returns the previous value. */
int SetWindowLong(intptr_t hwnd, int index, int value)
{
	uint32_t previous = GetWindowLong(hwnd, index);
	if (index == -20 && begin()) {
		set_state(hwnd, "_NET_WM_STATE_ABOVE", (value & WS_EX_TOPMOST) != 0);
		end();
	}
	return previous;
}

/* X windows carry no class icons. */
int GetClassLong(intptr_t hwnd, int index)
{
	(void)hwnd; (void)index;
	return 0;
}

intptr_t GetParent(intptr_t hwnd)
{
	Window r, parent = 0, *kids;
	unsigned n;
	if (!begin())
		return 0;
	if (XQueryTree(dpy, hwnd, &r, &parent, &kids, &n)) {
		if (kids)
			XFree(kids);
		if (parent == r)
			parent = 0;
	}
	end();
	return parent;
}

/* GW_HWNDFIRST 0, GW_HWNDLAST 1, GW_HWNDNEXT 2, GW_HWNDPREV 3, GW_OWNER 4, GW_CHILD 5. */
intptr_t GetWindow(intptr_t hwnd, int cmd)
{
	Window result = 0, *list, r, parent, *kids;
	unsigned n = 0, i, k;
	if (!hwnd || !begin())
		return 0;
	if (cmd == 4) {
		if (!XGetTransientForHint(dpy, hwnd, &result) || failed())
			result = 0;
	} else if (cmd == 5) {
		n = children(hwnd, &list);
		result = n ? list[0] : 0;
		free(list);
	} else if (XQueryTree(dpy, hwnd, &r, &parent, &kids, &k)) {
		if (kids)
			XFree(kids);
		n = children(parent, &list);
		for (i = 0; i < n && list[i] != (Window)hwnd; i++)
			;
		if (cmd == 0 && n)
			result = list[0];
		else if (cmd == 1 && n)
			result = list[n - 1];
		else if (cmd == 2 && i + 1 < n)
			result = list[i + 1];
		else if (cmd == 3 && i > 0 && i < n)
			result = list[i - 1];
		free(list);
	}
	end();
	return result;
}

/* X has no threads per window: the id returned is the owning client's process id. */
uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *process)
{
	XResClientIdSpec spec;
	XResClientIdValue *ids = NULL;
	long count = 0, i;
	uint32_t pid = 0;
	if (!hwnd || !begin())
		return 0;
	spec.client = toplevel(hwnd);
	spec.mask = XRES_CLIENT_ID_PID_MASK;
	if (XResQueryClientIds(dpy, 1, &spec, &count, &ids) == Success) {
		for (i = 0; i < count; i++)
			if (XResGetClientPid(&ids[i]) > 0)
				pid = XResGetClientPid(&ids[i]);
		XResClientIdsDestroy(count, ids);
	}
	end();
	if (process)
		*process = pid;
	return pid;
}

BOOL GetWindowRect(intptr_t hwnd, int *rect)
{
	XWindowAttributes a;
	Window child;
	int x, y, ok;
	if (!hwnd || !begin())
		return 0;
	ok = XGetWindowAttributes(dpy, hwnd, &a) && XTranslateCoordinates(dpy, hwnd, a.root, 0, 0, &x, &y, &child) && !failed();
	if (ok) {
		rect[0] = x - a.border_width;
		rect[1] = y - a.border_width;
		rect[2] = x + a.width + a.border_width;
		rect[3] = y + a.height + a.border_width;
	}
	end();
	return ok;
}

static void set_wm_state(Window w, long state)
{
	long data[2] = { state, 0 };
	XChangeProperty(dpy, w, atom("WM_STATE"), atom("WM_STATE"), 32, PropModeReplace, (unsigned char *)data, 2);
}

static long wm_state(Window w)
{
	long state = 0;
	get_card(w, atom("WM_STATE"), &state);
	return state;
}

/* The window's geometry before it was maximized, kept in a property of its own. */
static void restore_from_maximized(Window w)
{
	Atom type;
	int format;
	unsigned long n, after;
	unsigned char *data = NULL;
	if (XGetWindowProperty(dpy, w, atom("_WIN32_RESTORE"), 0, 4, True, XA_CARDINAL, &type, &format, &n, &after, &data) == Success
	    && data && n == 4) {
		long *g = (long *)data;
		XMoveResizeWindow(dpy, w, g[0], g[1], g[2], g[3]);
	}
	if (data)
		XFree(data);
	set_state(w, "_NET_WM_STATE_MAXIMIZED_VERT", 0);
	set_state(w, "_NET_WM_STATE_MAXIMIZED_HORZ", 0);
}

static void syscommand(Window w, uint32_t cmd)
{
	XWindowAttributes a;
	Window top = toplevel(w);
	switch (cmd & 0xFFF0) {
	case SC_CLOSE: {
		Atom *protocols = NULL, delete_window = atom("WM_DELETE_WINDOW");
		int n = 0, i, polite = 0;
		if (XGetWMProtocols(dpy, w, &protocols, &n)) {
			for (i = 0; i < n; i++)
				polite |= protocols[i] == delete_window;
			XFree(protocols);
		}
		if (polite) {
			XEvent ev;
			memset(&ev, 0, sizeof ev);
			ev.xclient.type = ClientMessage;
			ev.xclient.window = w;
			ev.xclient.message_type = atom("WM_PROTOCOLS");
			ev.xclient.format = 32;
			ev.xclient.data.l[0] = delete_window;
			ev.xclient.data.l[1] = CurrentTime;
			XSendEvent(dpy, w, False, NoEventMask, &ev);
		} else
			XKillClient(dpy, w);
		break;
	}
	case SC_MINIMIZE:
		XUnmapWindow(dpy, top);
		set_wm_state(w, 3);
		break;
	case SC_MAXIMIZE:
		if (XGetWindowAttributes(dpy, top, &a) && !has_state(w, "_NET_WM_STATE_MAXIMIZED_VERT")) {
			Window child;
			int x, y;
			long g[4];
			XTranslateCoordinates(dpy, top, a.root, 0, 0, &x, &y, &child);
			g[0] = x; g[1] = y; g[2] = a.width; g[3] = a.height;
			XChangeProperty(dpy, w, atom("_WIN32_RESTORE"), XA_CARDINAL, 32, PropModeReplace, (unsigned char *)g, 4);
		}
		XMapRaised(dpy, top);
		XMoveResizeWindow(dpy, top, 0, 0, DisplayWidth(dpy, DefaultScreen(dpy)), DisplayHeight(dpy, DefaultScreen(dpy)));
		set_wm_state(w, 1);
		set_state(w, "_NET_WM_STATE_MAXIMIZED_VERT", 1);
		set_state(w, "_NET_WM_STATE_MAXIMIZED_HORZ", 1);
		break;
	case SC_RESTORE:
		if (wm_state(w) != 3)
			restore_from_maximized(top);
		XMapRaised(dpy, top);
		set_wm_state(w, 1);
		break;
	}
}

BOOL IsIconic(intptr_t hwnd)
{
	int iconic;
	if (!hwnd || !begin())
		return 0;
	iconic = wm_state(hwnd) == 3;
	end();
	return iconic;
}

BOOL IsZoomed(intptr_t hwnd)
{
	int zoomed;
	if (!hwnd || !begin())
		return 0;
	zoomed = has_state(hwnd, "_NET_WM_STATE_MAXIMIZED_VERT");
	end();
	return zoomed;
}

/* SW_HIDE 0, SW_SHOWMINIMIZED 2, SW_SHOWMAXIMIZED 3, SW_RESTORE 9; the rest show the window. */
BOOL ShowWindowAsync(intptr_t hwnd, int cmd)
{
	int ok;
	if (!hwnd || !begin())
		return 0;
	if (cmd == 0)
		XUnmapWindow(dpy, toplevel(hwnd));
	else if (cmd == 2)
		syscommand(hwnd, SC_MINIMIZE);
	else if (cmd == 3)
		syscommand(hwnd, SC_MAXIMIZE);
	else if (cmd == 9)
		syscommand(hwnd, SC_RESTORE);
	else
		XMapRaised(dpy, toplevel(hwnd));
	ok = !failed();
	end();
	return ok;
}

static BOOL bring_forward(intptr_t hwnd)
{
	Window top;
	int ok;
	if (!hwnd || !begin())
		return 0;
	top = toplevel(hwnd);
	if (wm_state(hwnd) == 3)
		syscommand(hwnd, SC_RESTORE);
	XMapRaised(dpy, top);
	XSync(dpy, False);
	XSetInputFocus(dpy, top, RevertToPointerRoot, CurrentTime);
	ok = !failed();
	end();
	return ok;
}

void SwitchToThisWindow(intptr_t hwnd, BOOL alt_tab)
{
	(void)alt_tab;
	bring_forward(hwnd);
}

BOOL SetForegroundWindow(intptr_t hwnd)
{
	return bring_forward(hwnd);
}

intptr_t GetForegroundWindow(void)
{
	Window focus = 0;
	int revert;
	if (!begin())
		return 0;
	XGetInputFocus(dpy, &focus, &revert);
	if (focus == PointerRoot || focus == None)
		focus = 0;
	else
		focus = toplevel(focus);
	end();
	return focus;
}

/* X has no input queues per thread, so there is nothing to attach. */
BOOL AttachThreadInput(uint32_t attach, uint32_t attach_to, BOOL on)
{
	(void)attach; (void)attach_to; (void)on;
	return 1;
}

BOOL SetWindowPos(intptr_t hwnd, intptr_t insert_after, int x, int y, int cx, int cy, uint32_t flags)
{
	Window top;
	int after = (int32_t)insert_after, ok;
	if (!hwnd || !begin())
		return 0;
	top = toplevel(hwnd);
	if (!(flags & SWP_NOSIZE) && cx > 0 && cy > 0)
		XResizeWindow(dpy, top, cx, cy);
	if (!(flags & SWP_NOMOVE))
		XMoveWindow(dpy, top, x, y);
	if (!(flags & SWP_NOZORDER)) {
		if (after == -1) {
			set_state(top, "_NET_WM_STATE_ABOVE", 1);
			XRaiseWindow(dpy, top);
		} else if (after == -2)
			set_state(top, "_NET_WM_STATE_ABOVE", 0);
		else if (after == 0)
			XRaiseWindow(dpy, top);
		else if (after == 1)
			XLowerWindow(dpy, top);
		else {
			XWindowChanges change;
			change.sibling = toplevel(after);
			change.stack_mode = Below;
			XConfigureWindow(dpy, top, CWSibling | CWStackMode, &change);
		}
	}
	if (flags & SWP_SHOWWINDOW)
		XMapWindow(dpy, top);
	if (flags & SWP_HIDEWINDOW)
		XUnmapWindow(dpy, top);
	ok = !failed();
	end();
	return ok;
}

BOOL MoveWindow(intptr_t hwnd, int x, int y, int width, int height, BOOL repaint)
{
	int ok;
	(void)repaint;
	if (!hwnd || !begin())
		return 0;
	XMoveResizeWindow(dpy, toplevel(hwnd), x, y, width > 0 ? width : 1, height > 0 ? height : 1);
	ok = !failed();
	end();
	return ok;
}

BOOL SetProp(intptr_t hwnd, const char *name, intptr_t value)
{
	int ok;
	if (!hwnd || !begin())
		return 0;
	set_card(hwnd, atom(name), (long)value);
	ok = !failed();
	end();
	return ok;
}

intptr_t GetProp(intptr_t hwnd, const char *name)
{
	long value = 0;
	Atom a;
	if (!hwnd || !begin())
		return 0;
	a = XInternAtom(dpy, name, True);
	if (!a || !get_card(hwnd, a, &value) || failed())
		value = 0;
	end();
	return value;
}

/* ---- messages --------------------------------------------------------------------------- */

typedef struct {
	uintptr_t dwData;
	uint32_t cbData;
	void *lpData;
} COPYDATASTRUCT;

static Window reply_window;
static long last_serial;

/*
 * WM_SYSCOMMAND acts on the window itself. Any other message reaches only a window that
 * carries _WIN32_MESSAGES, as a ClientMessage _WIN32_MESSAGE (msg, wParam, lParam, reply
 * window, serial); WM_COPYDATA bytes go first into its _WIN32_COPYDATA property (8 bytes of
 * dwData, then the data), and lParam carries their count. With wait set, the answer comes
 * back as the ClientMessage _WIN32_REPLY (serial, result).
 */
static intptr_t deliver(intptr_t hwnd, uint32_t msg, uintptr_t wparam, uintptr_t lparam, int wait)
{
	XEvent ev;
	long mark, serial;
	intptr_t result = 0;
	int tries;
	if (!hwnd || !begin())
		return 0;
	if (msg == WM_SYSCOMMAND) {
		syscommand(hwnd, (uint32_t)wparam);
		result = !failed();
		end();
		return result;
	}
	if (msg == WM_GETICON || !get_card(hwnd, atom("_WIN32_MESSAGES"), &mark)) {
		end();
		return 0;
	}
	if (wait && !reply_window)
		reply_window = XCreateWindow(dpy, root(), -10, -10, 1, 1, 0, 0, InputOnly, CopyFromParent, 0, NULL);
	memset(&ev, 0, sizeof ev);
	ev.xclient.type = ClientMessage;
	ev.xclient.window = hwnd;
	ev.xclient.message_type = atom("_WIN32_MESSAGE");
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = msg;
	ev.xclient.data.l[1] = (uint32_t)wparam;
	ev.xclient.data.l[2] = (uint32_t)lparam;
	if (msg == WM_COPYDATA && lparam) {
		COPYDATASTRUCT *cds = (COPYDATASTRUCT *)lparam;
		unsigned char *bytes = malloc(8 + cds->cbData);
		uint64_t data = cds->dwData;
		memcpy(bytes, &data, 8);
		if (cds->cbData)
			memcpy(bytes + 8, cds->lpData, cds->cbData);
		XChangeProperty(dpy, hwnd, atom("_WIN32_COPYDATA"), XA_INTEGER, 8, PropModeReplace, bytes, 8 + cds->cbData);
		free(bytes);
		ev.xclient.data.l[2] = cds->cbData;
	}
	ev.xclient.data.l[3] = wait ? reply_window : 0;
	ev.xclient.data.l[4] = serial = ++last_serial;
	XSendEvent(dpy, hwnd, False, NoEventMask, &ev);
	if (failed() || !wait) {
		result = !x_error && !wait;
		end();
		return result;
	}
	/* Waits a few seconds at most for the answer. */
	for (tries = 0; tries < 300; tries++) {
		XEvent reply;
		fd_set fds;
		struct timeval tv = { 0, 10000 };
		while (XCheckTypedWindowEvent(dpy, reply_window, ClientMessage, &reply))
			if (reply.xclient.message_type == atom("_WIN32_REPLY") && reply.xclient.data.l[0] == serial) {
				end();
				return (intptr_t)reply.xclient.data.l[1];
			}
		FD_ZERO(&fds);
		FD_SET(ConnectionNumber(dpy), &fds);
		select(ConnectionNumber(dpy) + 1, &fds, NULL, NULL, &tv);
	}
	end();
	return 0;
}

intptr_t SendMessage(intptr_t hwnd, uint32_t msg, uintptr_t wparam, uintptr_t lparam)
{
	return deliver(hwnd, msg, wparam, lparam, 1);
}

BOOL PostMessage(intptr_t hwnd, uint32_t msg, uintptr_t wparam, uintptr_t lparam)
{
	return deliver(hwnd, msg, wparam, lparam, 0);
}

/* ---- global atoms: X atoms with a reference count kept on the root window --------------- */

uint16_t GlobalAddAtom(const char *name)
{
	Atom a;
	long count = 0;
	if (!name || !begin())
		return 0;
	XGrabServer(dpy);
	a = atom(name);
	get_card(root(), a, &count);
	set_card(root(), a, count + 1);
	XUngrabServer(dpy);
	end();
	return a;
}

uint16_t GlobalFindAtom(const char *name)
{
	Atom a;
	long count = 0;
	if (!name || !begin())
		return 0;
	a = XInternAtom(dpy, name, True);
	if (!a || !get_card(root(), a, &count) || count <= 0)
		a = 0;
	end();
	return a;
}

uint16_t GlobalDeleteAtom(uint16_t a)
{
	long count = 0;
	if (!a || !begin())
		return a;
	XGrabServer(dpy);
	if (get_card(root(), a, &count) && count > 1)
		set_card(root(), a, count - 1);
	else
		XDeleteProperty(dpy, root(), a);
	XUngrabServer(dpy);
	end();
	return 0;
}

uint32_t GlobalGetAtomName(uint16_t a, char *buffer, int size)
{
	char *name;
	uint32_t n = 0;
	if (size <= 0 || !a || !begin())
		return 0;
	name = XGetAtomName(dpy, a);
	if (name && !failed()) {
		n = strlen(name);
		if (n > (uint32_t)size - 1)
			n = size - 1;
		memcpy(buffer, name, n);
	}
	if (name)
		XFree(name);
	buffer[n] = 0;
	end();
	return n;
}

/* SPI_GETANIMATION and SPI_SETANIMATION: the minimize animation flag, kept on the root. */
BOOL SystemParametersInfo(uint32_t action, uint32_t param, int *info, uint32_t ini)
{
	long value = 1;
	(void)param; (void)ini;
	if ((action != 0x48 && action != 0x49) || !info || !begin())
		return 0;
	if (action == 0x48) {
		get_card(root(), atom("_WIN32_MINANIMATE"), &value);
		info[1] = value;
	} else
		set_card(root(), atom("_WIN32_MINANIMATE"), info[1]);
	end();
	return 1;
}

/* ---- GDI: DIB sections in memory, memory DCs holding one bitmap ------------------------- */

enum { KIND_DC = 0x44430000, KIND_BITMAP = 0x424D0000 };

typedef struct {
	int kind, width, height, bpp, stride;
	unsigned char *bits;
} Bitmap;

typedef struct {
	int kind, memory;
	Bitmap *selected;
	Window window;
} DC;

typedef struct {
	uint32_t biSize;
	int32_t biWidth, biHeight;
	int16_t biPlanes, biBitCount;
	uint32_t biCompression, biSizeImage;
	int32_t biXPelsPerMeter, biYPelsPerMeter;
	uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;

typedef struct {
	unsigned char BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat;
} BLENDFUNCTION;

/* Row y counted from the top; a positive height is stored bottom-up. */
static unsigned char *row(Bitmap *b, int y)
{
	int h = b->height < 0 ? -b->height : b->height;
	return b->bits + (size_t)(b->height > 0 ? h - 1 - y : y) * b->stride;
}

static int bitmap_height(Bitmap *b)
{
	return b->height < 0 ? -b->height : b->height;
}

intptr_t CreateDIBSection(intptr_t hdc, const BITMAPINFOHEADER *info, uint32_t usage, void **bits, intptr_t section, uint32_t offset)
{
	Bitmap *b;
	int h;
	(void)hdc; (void)usage; (void)section; (void)offset;
	if (!info || info->biWidth <= 0 || info->biHeight == 0 || (info->biBitCount != 24 && info->biBitCount != 32))
		return 0;
	b = calloc(1, sizeof(Bitmap));
	b->kind = KIND_BITMAP;
	b->width = info->biWidth;
	b->height = info->biHeight;
	b->bpp = info->biBitCount;
	b->stride = ((b->width * b->bpp + 31) / 32) * 4;
	h = bitmap_height(b);
	b->bits = calloc((size_t)b->stride * h, 1);
	if (bits)
		*bits = b->bits;
	return (intptr_t)b;
}

static DC *new_dc(int memory, Window w)
{
	DC *dc = calloc(1, sizeof(DC));
	dc->kind = KIND_DC;
	dc->memory = memory;
	dc->window = w;
	return dc;
}

intptr_t GetDC(intptr_t hwnd)
{
	return (intptr_t)new_dc(0, hwnd);
}

intptr_t GetWindowDC(intptr_t hwnd)
{
	return (intptr_t)new_dc(0, hwnd);
}

int ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
	DC *dc = (DC *)hdc;
	(void)hwnd;
	if (!dc || dc->kind != KIND_DC || dc->memory)
		return 0;
	dc->kind = 0;
	free(dc);
	return 1;
}

intptr_t CreateCompatibleDC(intptr_t hdc)
{
	(void)hdc;
	return (intptr_t)new_dc(1, 0);
}

BOOL DeleteDC(intptr_t hdc)
{
	DC *dc = (DC *)hdc;
	if (!dc || dc->kind != KIND_DC)
		return 0;
	dc->kind = 0;
	free(dc);
	return 1;
}

/* Selects a bitmap into a memory DC and returns the one it held (0 deselects). */
intptr_t SelectObject(intptr_t hdc, intptr_t object)
{
	DC *dc = (DC *)hdc;
	Bitmap *previous, *b = (Bitmap *)object;
	if (!dc || dc->kind != KIND_DC || !dc->memory || (b && b->kind != KIND_BITMAP))
		return 0;
	previous = dc->selected;
	dc->selected = b;
	return (intptr_t)previous;
}

BOOL DeleteObject(intptr_t object)
{
	Bitmap *b = (Bitmap *)object;
	if (!b || b->kind != KIND_BITMAP)
		return 0;
	b->kind = 0;
	free(b->bits);
	free(b);
	return 1;
}

static Bitmap *dc_bitmap(intptr_t hdc)
{
	DC *dc = (DC *)hdc;
	if (!dc || dc->kind != KIND_DC || !dc->memory || !dc->selected)
		return NULL;
	return dc->selected;
}

/*
 * Blends the source rectangle (stretched to the destination's size) over the destination.
 * With AC_SRC_ALPHA the source is premultiplied BGRA: dst = src * k + dst * (1 - srcA * k),
 * k being the constant alpha; without it, dst = src * k + dst * (1 - k).
 */
BOOL GdiAlphaBlend(intptr_t hdc_dst, int xd, int yd, int wd, int hd, intptr_t hdc_src, int xs, int ys, int ws, int hs, BLENDFUNCTION blend)
{
	Bitmap *dst = dc_bitmap(hdc_dst), *src = dc_bitmap(hdc_src);
	int x, y, k = blend.SourceConstantAlpha;
	if (!dst || !src || src->bpp != 32 || wd <= 0 || hd <= 0 || ws <= 0 || hs <= 0)
		return 0;
	for (y = 0; y < hd; y++) {
		int dy = yd + y, sy = ys + y * hs / hd;
		if (dy < 0 || dy >= bitmap_height(dst) || sy < 0 || sy >= bitmap_height(src))
			continue;
		for (x = 0; x < wd; x++) {
			int dx = xd + x, sx = xs + x * ws / wd, c, keep;
			unsigned char *s, *d, scaled[4];
			if (dx < 0 || dx >= dst->width || sx < 0 || sx >= src->width)
				continue;
			s = row(src, sy) + sx * 4;
			d = row(dst, dy) + dx * (dst->bpp / 8);
			for (c = 0; c < 4; c++)
				scaled[c] = s[c] * k / 255;
			keep = (blend.AlphaFormat & AC_SRC_ALPHA) ? 255 - scaled[3] : 255 - k;
			for (c = 0; c < dst->bpp / 8; c++) {
				int v = scaled[c] + d[c] * keep / 255;
				d[c] = v > 255 ? 255 : v;
			}
		}
	}
	return 1;
}

/* Copies the window's own contents into the bitmap selected in hdc, covered parts included:
 * the window is redirected off screen (automatic redirection still shows it as before), and
 * its off-screen pixmap, which holds the border too, is read. */
BOOL PrintWindow(intptr_t hwnd, intptr_t hdc, uint32_t flags)
{
	Bitmap *b = dc_bitmap(hdc);
	XWindowAttributes a;
	XImage *image = NULL;
	Pixmap pixmap = 0;
	int x, y, w, h, ok = 0;
	(void)flags;
	if (!b || !hwnd || !begin())
		return 0;
	if (XGetWindowAttributes(dpy, hwnd, &a) && !failed() && a.map_state == IsViewable) {
		w = a.width < b->width ? a.width : b->width;
		h = a.height < bitmap_height(b) ? a.height : bitmap_height(b);
		XCompositeRedirectWindow(dpy, hwnd, CompositeRedirectAutomatic);
		pixmap = XCompositeNameWindowPixmap(dpy, hwnd);
		if (!failed())
			image = XGetImage(dpy, pixmap, a.border_width, a.border_width, w, h, AllPlanes, ZPixmap);
	}
	if (image && !failed()) {
		for (y = 0; y < h; y++)
			for (x = 0; x < w; x++) {
				unsigned long p = XGetPixel(image, x, y);
				unsigned char *d = row(b, y) + x * (b->bpp / 8);
				d[0] = p & 0xFF;
				d[1] = (p >> 8) & 0xFF;
				d[2] = (p >> 16) & 0xFF;
				if (b->bpp == 32)
					d[3] = 0xFF;
			}
		ok = 1;
	}
	if (image)
		XDestroyImage(image);
	if (pixmap)
		XFreePixmap(dpy, pixmap);
	end();
	return ok;
}

/* ---- layered windows -------------------------------------------------------------------- */

typedef struct Layer {
	Window window;
	int width, height;
	uint32_t *pixels;
	struct Layer *next;
} Layer;

static Layer *layers;

static Layer *layer_of(Window w)
{
	Layer *l;
	for (l = layers; l; l = l->next)
		if (l->window == w)
			return l;
	l = calloc(1, sizeof(Layer));
	l->window = w;
	l->next = layers;
	layers = l;
	return l;
}

/*
 * Moves the window when given a point, and shows the given bitmap (premultiplied BGRA, at the
 * constant alpha) as the window's background; without a source DC it keeps the last bitmap.
 */
BOOL UpdateLayeredWindow(intptr_t hwnd, intptr_t hdc_dst, const int *dst, const int *size, intptr_t hdc_src, const int *src,
			 uint32_t key, const BLENDFUNCTION *blend, uint32_t flags)
{
	Bitmap *b = dc_bitmap(hdc_src);
	XWindowAttributes a;
	Layer *layer;
	int x, y, ok, k = blend ? blend->SourceConstantAlpha : 255;
	(void)hdc_dst; (void)key; (void)flags;
	if (!hwnd || !begin())
		return 0;
	layer = layer_of(hwnd);
	if (b && size && size[0] > 0 && size[1] > 0) {
		int sx = src ? src[0] : 0, sy = src ? src[1] : 0;
		free(layer->pixels);
		layer->width = size[0];
		layer->height = size[1];
		layer->pixels = calloc((size_t)size[0] * size[1], 4);
		for (y = 0; y < size[1] && sy + y < bitmap_height(b); y++)
			for (x = 0; x < size[0] && sx + x < b->width; x++)
				memcpy(&layer->pixels[y * size[0] + x], row(b, sy + y) + (sx + x) * 4, 4);
	}
	if (dst)
		XMoveWindow(dpy, toplevel(hwnd), dst[0], dst[1]);
	if (layer->pixels && XGetWindowAttributes(dpy, hwnd, &a) && !failed() && (a.depth == 24 || a.depth == 32)) {
		uint32_t *shown = malloc((size_t)layer->width * layer->height * 4);
		XImage *image = XCreateImage(dpy, a.visual, a.depth, ZPixmap, 0, (char *)shown, layer->width, layer->height, 32, 0);
		Pixmap pixmap = XCreatePixmap(dpy, hwnd, layer->width, layer->height, a.depth);
		GC gc = XCreateGC(dpy, pixmap, 0, NULL);
		for (y = 0; y < layer->width * layer->height; y++) {
			unsigned char *p = (unsigned char *)&layer->pixels[y];
			uint32_t pixel = (p[2] * k / 255) << 16 | (p[1] * k / 255) << 8 | (p[0] * k / 255);
			if (a.depth == 32)
				pixel |= (uint32_t)(p[3] * k / 255) << 24;
			shown[y] = pixel;
		}
		XPutImage(dpy, pixmap, gc, image, 0, 0, 0, 0, layer->width, layer->height);
		XSetWindowBackgroundPixmap(dpy, hwnd, pixmap);
		XClearWindow(dpy, hwnd);
		XFreeGC(dpy, gc);
		XFreePixmap(dpy, pixmap);
		XDestroyImage(image);
	}
	ok = !failed();
	end();
	return ok;
}

/* ---- dwmapi: there is no compositor ----------------------------------------------------- */

int DwmIsCompositionEnabled(int *enabled)
{
	if (enabled)
		*enabled = 0;
	return 0;
}

/* ---- shell32 ---------------------------------------------------------------------------- */

/*
 * Splits a command line by the Windows rules: the first argument ends at white space or its
 * closing quote; after it, 2n backslashes before a quote give n backslashes and the quote
 * opens or closes quoting, 2n+1 give n and a literal quote, "" inside quotes is a quote, and
 * other backslashes are literal. Returns one malloc'd block: the pointers, then the strings.
 */
WCHAR **CommandLineToArgvW(const WCHAR *line, int *count)
{
	size_t n = 0, args = 0, i;
	WCHAR *text, *o;
	WCHAR **argv;
	const WCHAR *p = line;
	char exe[4096];
	WCHAR exe16[4096];
	if (!line || !count)
		return NULL;
	if (!*line) {
		ssize_t len = readlink("/proc/self/exe", exe, sizeof exe - 1);
		exe[len > 0 ? len : 0] = 0;
		utf16_from8(exe, exe16, 4096);
		p = line = exe16;
	}
	while (line[n])
		n++;
	text = malloc((n + 1) * 2 * sizeof(WCHAR));
	o = text;
	/* program name */
	if (*p == '"') {
		for (p++; *p && *p != '"'; )
			*o++ = *p++;
		if (*p)
			p++;
	} else
		while (*p && *p != ' ' && *p != '\t')
			*o++ = *p++;
	*o++ = 0;
	args = 1;
	for (;;) {
		int quoted = 0;
		while (*p == ' ' || *p == '\t')
			p++;
		if (!*p)
			break;
		while (*p && (quoted || (*p != ' ' && *p != '\t'))) {
			if (*p == '\\') {
				size_t slashes = 0;
				while (*p == '\\') {
					slashes++;
					p++;
				}
				if (*p == '"') {
					for (i = 0; i < slashes / 2; i++)
						*o++ = '\\';
					if (slashes % 2) {
						*o++ = '"';
						p++;
					}
				} else
					for (i = 0; i < slashes; i++)
						*o++ = '\\';
			} else if (*p == '"') {
				if (quoted && p[1] == '"') {
					*o++ = '"';
					p += 2;
				} else {
					quoted = !quoted;
					p++;
				}
			} else
				*o++ = *p++;
		}
		*o++ = 0;
		args++;
	}
	argv = malloc((args + 1) * sizeof(WCHAR *) + (o - text) * sizeof(WCHAR));
	memcpy(argv + args + 1, text, (o - text) * sizeof(WCHAR));
	o = (WCHAR *)(argv + args + 1);
	for (i = 0; i < args; i++) {
		argv[i] = o;
		while (*o++)
			;
	}
	argv[args] = NULL;
	free(text);
	*count = args;
	return argv;
}

/* ---- kernel32: INI files ---------------------------------------------------------------- */

static char *trim(char *s)
{
	char *e;
	while (isspace((unsigned char)*s))
		s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1]))
		*--e = 0;
	return s;
}

/* The value of key in section, from malloc; NULL when either is missing. */
static char *ini_read(const char *file, const char *section, const char *key)
{
	FILE *f = fopen(file, "r");
	char line[4096], *value = NULL;
	int in_section = 0;
	if (!f)
		return NULL;
	while (!value && fgets(line, sizeof line, f)) {
		char *s = trim(line), *eq;
		if (*s == '[') {
			char *close = strchr(s, ']');
			if (close)
				*close = 0;
			in_section = strcasecmp(trim(s + 1), section) == 0;
		} else if (in_section && (eq = strchr(s, '='))) {
			*eq = 0;
			if (strcasecmp(trim(s), key) == 0)
				value = strdup(trim(eq + 1));
		}
	}
	fclose(f);
	return value;
}

/* Sets key in section (a NULL value removes the key, a NULL key the whole section). */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	FILE *f;
	char **lines = NULL, line[4096];
	size_t n = 0, i;
	int in_section = 0, done = 0;
	if (!section || !file)
		return 0;
	if ((f = fopen(file, "r"))) {
		while (fgets(line, sizeof line, f)) {
			lines = realloc(lines, (n + 1) * sizeof(char *));
			line[strcspn(line, "\r\n")] = 0;
			lines[n++] = strdup(line);
		}
		fclose(f);
	}
	if (!(f = fopen(file, "w"))) {
		for (i = 0; i < n; i++)
			free(lines[i]);
		free(lines);
		return 0;
	}
	for (i = 0; i < n; i++) {
		char copy[4096], *s, *eq;
		snprintf(copy, sizeof copy, "%s", lines[i]);
		s = trim(copy);
		if (*s == '[') {
			char *close = strchr(s, ']');
			if (in_section && !done && key && value) {
				fprintf(f, "%s=%s\n", key, value);
				done = 1;
			}
			if (close)
				*close = 0;
			in_section = strcasecmp(trim(s + 1), section) == 0;
			if (in_section && !key)
				continue;
		} else if (in_section) {
			if (!key)
				continue;
			if ((eq = strchr(s, '=')) && (*eq = 0, strcasecmp(trim(s), key) == 0)) {
				if (value && !done)
					fprintf(f, "%s=%s\n", key, value);
				done = 1;
				continue;
			}
		}
		fprintf(f, "%s\n", lines[i]);
	}
	if (!done && key && value) {
		if (!in_section)
			fprintf(f, "[%s]\n", section);
		fprintf(f, "%s=%s\n", key, value);
	}
	fclose(f);
	for (i = 0; i < n; i++)
		free(lines[i]);
	free(lines);
	return 1;
}

uint32_t GetPrivateProfileStringW(const WCHAR *section, const WCHAR *key, const WCHAR *def, WCHAR *buffer, uint32_t size, const WCHAR *file)
{
	char *s = utf8_from16(section), *k = utf8_from16(key), *d = utf8_from16(def), *f = utf8_from16(file);
	char *value = (s && k && f) ? ini_read(f, s, k) : NULL;
	uint32_t n = 0;
	if (size > 0)
		n = utf16_from8(value ? value : (d ? d : ""), buffer, size);
	free(s); free(k); free(d); free(f); free(value);
	return n;
}

uint32_t GetPrivateProfileIntW(const WCHAR *section, const WCHAR *key, int def, const WCHAR *file)
{
	char *s = utf8_from16(section), *k = utf8_from16(key), *f = utf8_from16(file);
	char *value = (s && k && f) ? ini_read(f, s, k) : NULL;
	uint32_t result = value ? (uint32_t)strtol(value, NULL, 10) : (uint32_t)def;
	free(s); free(k); free(f); free(value);
	return result;
}
