/* Stand-in for the tracker library (CVAUTOTRACK.dll). Instead of reading the game's screen it reads,
 * at each call, the flat JSON file named by env UNITY_TRACKER_FILE, e.g.
 *   {"x": 100.5, "y": -20, "map": 0, "direction": 90, "rotation": 45, "uid": 100000001}
 * A getter fails (returns 0) before init, when the file is missing or when its field is absent.
 * In the working directory, init writes the cache that AutoMapVersion.DeleteCache deletes
 * (cvAutoTrack_Cache.xml), and the calls that change the library's state are noted in autoTrack.log. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int inited;

static void note(const char *line)
{
	FILE *f = fopen("autoTrack.log", "a");
	if (f) { fprintf(f, "%s\n", line); fclose(f); }
}

static int field(const char *key, double *v)
{
	const char *path = getenv("UNITY_TRACKER_FILE");
	char buf[4096], pat[64], *p, *end;
	size_t n;
	FILE *f;
	if (!inited || !path || !(f = fopen(path, "rb"))) return 0;
	n = fread(buf, 1, sizeof buf - 1, f);
	fclose(f);
	buf[n] = 0;
	snprintf(pat, sizeof pat, "\"%s\"", key);
	if (!(p = strstr(buf, pat))) return 0;
	for (p += strlen(pat); *p == ' ' || *p == '\t' || *p == '\r' || *p == '\n'; p++);
	if (*p++ != ':') return 0;
	*v = strtod(p, &end);
	return end != p;
}

int init(void)
{
	FILE *f;
	if (inited) return 1;
	if ((f = fopen("cvAutoTrack_Cache.xml", "w"))) { fputs("<cache/>\n", f); fclose(f); }
	note("init");
	return inited = 1;
}
int uninit(void) { note("uninit"); inited = 0; return 1; }
int SetUseBitbltCaptureMode(void) { note("capture mode: BitBlt"); return 1; }
int SetUseDx11CaptureMode(void) { note("capture mode: DX11"); return 1; }

int GetPositionOfMap(double *x, double *y, int *map)
{
	double a, b, m;
	if (!field("x", &a) || !field("y", &b) || !field("map", &m)) return 0;
	*x = a; *y = b; *map = (int)m;
	return 1;
}

int GetDirection(double *a) { return field("direction", a); }
int GetRotation(double *a) { return field("rotation", a); }

int GetUID(int *uid)
{
	double u;
	if (!field("uid", &u)) return 0;
	*uid = (int)u;
	return 1;
}

/* Saves what the capture sees as Capture.png in the working directory: here a 1x1 grey image. */
int DebugCapture(void)
{
	static const unsigned char png[] = "\x89\x50\x4e\x47\x0d\x0a\x1a\x0a\x00\x00\x00\x0d\x49\x48\x44\x52"
		"\x00\x00\x00\x01\x00\x00\x00\x01\x08\x00\x00\x00\x00\x3a\x7e\x9b\x55\x00\x00\x00\x0a\x49\x44"
		"\x41\x54\x78\x9c\x63\x68\x00\x00\x00\x82\x00\x81\x77\xcd\x72\xb6\x00\x00\x00\x00\x49\x45\x4e"
		"\x44\xae\x42\x60\x82";
	double x;
	FILE *f;
	if (!field("x", &x) || !(f = fopen("Capture.png", "wb"))) return 0;
	fwrite(png, 1, sizeof png - 1, f);
	fclose(f);
	note("capture saved: Capture.png");
	return 1;
}
