/* Stand-in for Windows Dwmapi.dll: DwmExtendFrameIntoClientArea records the frame margins asked
 * for each window (there is no compositor to draw them). */
#include <stdint.h>

typedef struct { int left, right, top, bottom; } MARGINS;

static struct { intptr_t hwnd; MARGINS m; } frames[64];

unsigned int DwmExtendFrameIntoClientArea(intptr_t hwnd, const MARGINS *m)
{
	int i;
	if (!hwnd) return 0x80070006; /* E_HANDLE */
	for (i = 0; i < 63 && frames[i].hwnd && frames[i].hwnd != hwnd; i++);
	frames[i].hwnd = hwnd;
	frames[i].m = *m;
	return 0; /* S_OK */
}
