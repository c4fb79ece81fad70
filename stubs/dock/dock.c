/*
 * STAND-IN for the dock: not the dock, and not part of the product.
 *
 * The dock is the host program that launches the tray and owns the settings. This small Xlib
 * program stands in for it (see ../shared/DESIGN.md, "Stand-in 2"): it owns a top-level window
 * of class ObjectDockServer that carries _WIN32_MESSAGES, so FindWindow("ObjectDockServer")
 * finds it and the Windows stand-in delivers messages to it, and it prints one line for each
 * message it gets. It keeps the dock settings in memory, loaded from the file named on its
 * command line ("dock-id name value" a line), and answers the settings editor's requests
 * (WM_COPYDATA: command, dock id, handle, number, text, answer type, joined by newlines).
 * Sets change the value in memory and are printed. Asked IsProVersion, it always answers 0
 * (unpaid). Commands that would open the dock's dialogs or act on the dock are only printed.
 *
 *     dockstandin settings.txt
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define WM_COPYDATA 0x004A

typedef struct Setting {
	long dock;
	char *name, *value;
	struct Setting *next;
} Setting;

static Setting *settings;
static Display *dpy;

static int ignore_error(Display *d, XErrorEvent *e)
{
	(void)d; (void)e;
	return 0;
}

static Atom atom(const char *name)
{
	return XInternAtom(dpy, name, False);
}

static Setting *find(long dock, const char *name)
{
	Setting *s;
	for (s = settings; s; s = s->next)
		if (s->dock == dock && strcmp(s->name, name) == 0)
			return s;
	return NULL;
}

static void set(long dock, const char *name, const char *value)
{
	Setting *s = find(dock, name);
	if (!s) {
		s = calloc(1, sizeof(Setting));
		s->dock = dock;
		s->name = strdup(name);
		s->next = settings;
		settings = s;
	} else
		free(s->value);
	s->value = strdup(value);
}

static void load(const char *path)
{
	FILE *f = fopen(path, "r");
	char line[4096], name[256];
	long dock;
	int used;
	if (!f) {
		perror(path);
		exit(1);
	}
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '#' || sscanf(line, "%ld %255s %n", &dock, name, &used) < 2)
			continue;
		set(dock, name, line + used);
	}
	fclose(f);
}

/* A string answer is a global atom named by the text, counted as GlobalAddAtom counts it. */
static long string_answer(const char *text)
{
	Atom a;
	long count = 0, *data = NULL;
	Atom type;
	int format;
	unsigned long n, after;
	Window root = DefaultRootWindow(dpy);
	if (!*text)
		return 0;
	XGrabServer(dpy);
	a = atom(text);
	if (XGetWindowProperty(dpy, root, a, 0, 1, False, XA_CARDINAL, &type, &format, &n, &after, (unsigned char **)&data) == Success && data && n == 1)
		count = data[0];
	if (data)
		XFree(data);
	count++;
	XChangeProperty(dpy, root, a, XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&count, 1);
	XUngrabServer(dpy);
	return a;
}

static char *utf8_from16(const uint16_t *s, size_t n)
{
	char *out = malloc(n * 3 + 1);
	size_t i, o = 0;
	for (i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c < 0x80)
			out[o++] = c;
		else if (c < 0x800) {
			out[o++] = 0xC0 | (c >> 6);
			out[o++] = 0x80 | (c & 0x3F);
		} else {
			out[o++] = 0xE0 | (c >> 12);
			out[o++] = 0x80 | ((c >> 6) & 0x3F);
			out[o++] = 0x80 | (c & 0x3F);
		}
	}
	out[o] = 0;
	return out;
}

/* One settings request: Get<Name>, Set<Name>, IsProVersion, or a command. */
static long request(char *text)
{
	char *field[6] = { "", "", "", "", "", "" }, *p = text, key[512];
	const char *command, *type, *value;
	int i;
	long dock;
	Setting *s;
	for (i = 0; i < 6 && p; i++) {
		field[i] = p;
		p = strchr(p, '\n');
		if (p)
			*p++ = 0;
	}
	command = field[0];
	dock = strtol(field[1], NULL, 0);
	type = field[5];
	if (strcmp(command, "IsProVersion") == 0) {
		printf("licence: IsProVersion asked, answered 0 (unpaid)\n");
		return 0;
	}
	if (strncmp(command, "Get", 3) == 0 && command[3]) {
		/* Name[text], then Name[number], then Name. */
		s = NULL;
		if (*field[4]) {
			snprintf(key, sizeof key, "%s[%s]", command + 3, field[4]);
			s = find(dock, key);
		}
		snprintf(key, sizeof key, "%s[%s]", command + 3, field[3]);
		if (!s)
			s = find(dock, key);
		if (!s)
			s = find(dock, command + 3);
		if (!s) {
			printf("get %ld %s: not set\n", dock, command + 3);
			return 0;
		}
		printf("get %ld %s = %s\n", dock, s->name, s->value);
		if (strcmp(type, "string") == 0)
			return string_answer(s->value);
		if (strcmp(type, "bool") == 0)
			return strcmp(s->value, "1") == 0 || strcasecmp(s->value, "true") == 0;
		return strtol(s->value, NULL, 0);
	}
	if (strncmp(command, "Set", 3) == 0 && command[3]) {
		value = strcmp(type, "string") == 0 ? field[4] : field[3];
		set(dock, command + 3, value);
		printf("set %ld %s = %s\n", dock, command + 3, value);
		return 1;
	}
	printf("command %s dock=%ld handle=%s number=%s text=%s\n", command, dock, field[2], field[3], field[4]);
	return 0;
}

int main(int argc, char **argv)
{
	Window win;
	XClassHint hint = { "objectdockserver", "ObjectDockServer" };
	long one = 1;
	setvbuf(stdout, NULL, _IOLBF, 0);
	if (argc > 1)
		load(argv[1]);
	dpy = XOpenDisplay(NULL);
	if (!dpy) {
		fprintf(stderr, "dockstandin: no X display\n");
		return 1;
	}
	XSetErrorHandler(ignore_error);
	win = XCreateSimpleWindow(dpy, DefaultRootWindow(dpy), 0, 0, 1, 1, 0, 0, 0);
	/* Marked for messages before its class makes it findable, so no request finds it unmarked. */
	XChangeProperty(dpy, win, atom("_WIN32_MESSAGES"), XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&one, 1);
	XSetClassHint(dpy, win, &hint);
	XStoreName(dpy, win, "ObjectDock");
	XFlush(dpy);
	printf("dock stand-in: window 0x%lx\n", win);
	for (;;) {
		XEvent ev, reply;
		long result = 0;
		XNextEvent(dpy, &ev);
		if (ev.type != ClientMessage || ev.xclient.message_type != atom("_WIN32_MESSAGE"))
			continue;
		if (ev.xclient.data.l[0] == WM_COPYDATA) {
			Atom type;
			int format;
			unsigned long n = 0, after;
			unsigned char *data = NULL;
			if (XGetWindowProperty(dpy, win, atom("_WIN32_COPYDATA"), 0, 1 << 20, True, AnyPropertyType, &type, &format, &n, &after, &data) == Success
			    && data && n >= 8) {
				char *text = utf8_from16((uint16_t *)(data + 8), (n - 8) / 2);
				result = request(text);
				free(text);
			}
			if (data)
				XFree(data);
		} else
			printf("message 0x%lx wParam %ld lParam %ld\n", ev.xclient.data.l[0], ev.xclient.data.l[1], ev.xclient.data.l[2]);
		if (!ev.xclient.data.l[3])
			continue;
		memset(&reply, 0, sizeof reply);
		reply.xclient.type = ClientMessage;
		reply.xclient.window = ev.xclient.data.l[3];
		reply.xclient.message_type = atom("_WIN32_REPLY");
		reply.xclient.format = 32;
		reply.xclient.data.l[0] = ev.xclient.data.l[4];
		reply.xclient.data.l[1] = result;
		XSendEvent(dpy, reply.xclient.window, False, NoEventMask, &reply);
		XFlush(dpy);
	}
}
