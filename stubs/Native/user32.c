/* Stand-in for Windows user32.dll: a tiny window manager kept in memory. Window 1 is the program's
 * own window (class "UnityWndClass", title from env UNITY_WINDOW_TITLE). Other windows come from the
 * text file named by env UNITY_WINDOWS_FILE, re-read at each FindWindow, one window a line:
 *   class|title|left|top|right|bottom[|style]      (empty class = none; '#' starts a comment)
 * A window keeps its state while its line stays; a removed line closes it. Strings are UTF-8
 * (.NET marshals CharSet.Auto so on Linux). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { char cls[128], title[256]; RECT r; int style, exstyle, alpha, open, seen; } Win;

#define MAXW 64
#define WS_VISIBLE 0x10000000
#define WS_MINIMIZE 0x20000000
#define WS_CAPTION 0x00C00000
#define WS_EX_TOPMOST 8
#define FRAME 3
#define CAPTION 23

static Win wins[MAXW]; /* handle = index + 1 */
static int nwins;
static intptr_t foreground = 1, capture;

static Win *win(intptr_t h) { return h > 0 && h <= nwins && wins[h - 1].open ? &wins[h - 1] : NULL; }

/* One line of the windows file: opens the window, or keeps the state of one already open. */
static void add(char *line)
{
	char *f[7], *p;
	int i, n;
	for (n = 0, p = line; n < 7 && p; n++) {
		f[n] = p;
		if ((p = strchr(p, '|'))) *p++ = 0;
	}
	if (line[0] == '#' || n < 6) return;
	for (i = 1; i < nwins && (strcmp(wins[i].cls, f[0]) || strcmp(wins[i].title, f[1])); i++);
	if (i == MAXW || (i < nwins && wins[i].seen)) return;
	if (i == nwins || !wins[i].open) {
		Win w = { "", "", { atoi(f[2]), atoi(f[3]), atoi(f[4]), atoi(f[5]) },
		          n > 6 ? (int)strtoll(f[6], NULL, 0) : 0x10CF0000, 0, 255, 0, 0 };
		snprintf(w.cls, sizeof w.cls, "%s", f[0]);
		snprintf(w.title, sizeof w.title, "%s", f[1]);
		if (i == nwins) nwins++;
		wins[i] = w;
	}
	wins[i].seen = 1;
}

static void load(void)
{
	const char *t = getenv("UNITY_WINDOW_TITLE"), *path = getenv("UNITY_WINDOWS_FILE");
	char line[512];
	FILE *in;
	int i;
	if (!nwins) {
		nwins = 1;
		wins[0] = (Win){ "UnityWndClass", "", { 0, 0, 1920, 1080 }, 0x10CF0000, 0, 255, 1, 1 };
	}
	snprintf(wins[0].title, sizeof wins[0].title, "%s", t ? t : "");
	for (i = 1; i < nwins; i++) wins[i].seen = 0;
	if (path && (in = fopen(path, "r"))) {
		while (fgets(line, sizeof line, in)) {
			line[strcspn(line, "\r\n")] = 0;
			add(line);
		}
		fclose(in);
	}
	for (i = 1; i < nwins; i++) wins[i].open = wins[i].seen;
}

intptr_t FindWindow(const char *cls, const char *title)
{
	int i;
	load();
	for (i = 0; i < nwins; i++)
		if (wins[i].open && (!cls || !strcmp(cls, wins[i].cls)) && (!title || !strcmp(title, wins[i].title)))
			return i + 1;
	return 0;
}

intptr_t GetActiveWindow(void) { return foreground == 1 ? 1 : 0; }
intptr_t GetForegroundWindow(void) { return win(foreground) ? foreground : 0; }

int SetForegroundWindow(intptr_t h)
{
	if (!win(h)) return 0;
	foreground = h;
	return 1;
}

int GetWindowLong(intptr_t h, int index)
{
	Win *w = win(h);
	return !w ? 0 : index == -16 ? w->style : index == -20 ? w->exstyle : 0;
}

int SetWindowLong(intptr_t h, int index, int value)
{
	Win *w = win(h);
	int old = GetWindowLong(h, index);
	if (w && index == -16) w->style = value;
	if (w && index == -20) w->exstyle = value;
	return old;
}

intptr_t SetCapture(intptr_t h)
{
	intptr_t old = capture;
	capture = h;
	return old;
}

int ReleaseCapture(void)
{
	capture = 0;
	return 1;
}

int GetSystemMetrics(int index)
{
	switch (index) {
	case 0: return 1920;   /* SM_CXSCREEN */
	case 1: return 1080;   /* SM_CYSCREEN */
	case 4: return CAPTION;/* SM_CYCAPTION */
	case 6: return 1;      /* SM_CYBORDER */
	case 7: case 8: return FRAME; /* SM_CXDLGFRAME, SM_CYDLGFRAME */
	case 52: return 19;    /* SM_CXSMSIZE */
	case 53: return 22;    /* SM_CYSMSIZE */
	}
	return 0;
}

int GetWindowRect(intptr_t h, RECT *r)
{
	Win *w = win(h);
	if (!w) return 0;
	*r = w->r;
	return 1;
}

int GetClientRect(intptr_t h, RECT *r)
{
	Win *w = win(h);
	int framed;
	if (!w) return 0;
	framed = (w->style & WS_CAPTION) == WS_CAPTION;
	*r = (RECT){ 0, 0, w->r.right - w->r.left - (framed ? 2 * FRAME : 0),
	             w->r.bottom - w->r.top - (framed ? CAPTION + 2 * FRAME : 0) };
	if (w->style & WS_MINIMIZE) *r = (RECT){ 0, 0, 0, 0 };
	return 1;
}

int SetWindowPos(intptr_t h, intptr_t after, int x, int y, int cx, int cy, int flags)
{
	Win *w = win(h);
	if (!w) return 0;
	if (!(flags & 2)) { /* SWP_NOMOVE */
		w->r.right += x - w->r.left; w->r.bottom += y - w->r.top;
		w->r.left = x; w->r.top = y;
	}
	if (!(flags & 1)) { /* SWP_NOSIZE */
		w->r.right = w->r.left + cx; w->r.bottom = w->r.top + cy;
	}
	if (!(flags & 4) && after == -1) w->exstyle |= WS_EX_TOPMOST;  /* HWND_TOPMOST */
	if (!(flags & 4) && after == -2) w->exstyle &= ~WS_EX_TOPMOST; /* HWND_NOTOPMOST */
	if (flags & 0x40) w->style |= WS_VISIBLE;
	if (flags & 0x80) w->style &= ~WS_VISIBLE;
	return 1;
}

int SetLayeredWindowAttributes(intptr_t h, int key, int alpha, int flags)
{
	Win *w = win(h);
	if (!w) return 0;
	if (flags & 2) w->alpha = alpha; /* LWA_ALPHA */
	return 1;
}

int ShowWindow(intptr_t h, int cmd)
{
	Win *w = win(h);
	int was;
	if (!w) return 0;
	was = (w->style & WS_VISIBLE) != 0;
	if (cmd == 0) w->style &= ~WS_VISIBLE;                        /* SW_HIDE */
	else if (cmd == 2 || cmd == 6 || cmd == 7) w->style |= WS_MINIMIZE; /* minimize */
	else w->style = (w->style | WS_VISIBLE) & ~WS_MINIMIZE;       /* show, restore */
	return was;
}

/* Synthesized key strokes go to the foreground window; there is no input queue to feed here. */
void keybd_event(unsigned char vk, unsigned char scan, int flags, intptr_t extra) {}
