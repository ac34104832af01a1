/* Stand-in for Windows Comdlg32.dll: GetOpenFileName answers the path in env
 * UNITY_FILE_DIALOG_PATH as if the user had picked it; unset or empty = the user cancelled.
 * OPENFILENAME strings are UTF-8 (CharSet.Auto on Linux). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct {
	uint32_t lStructSize;
	void *hwndOwner, *hInstance;
	const char *lpstrFilter;
	char *lpstrCustomFilter;
	uint32_t nMaxCustFilter, nFilterIndex;
	char *lpstrFile;
	uint32_t nMaxFile;
	char *lpstrFileTitle;
	uint32_t nMaxFileTitle;
	const char *lpstrInitialDir, *lpstrTitle;
	uint32_t Flags;
	uint16_t nFileOffset, nFileExtension;
	const char *lpstrDefExt;
	intptr_t lCustData;
	void *lpfnHook;
	const char *lpTemplateName;
	void *pvReserved;
	uint32_t dwReserved, FlagsEx;
} OPENFILENAME;

int GetOpenFileName(OPENFILENAME *o)
{
	const char *p = getenv("UNITY_FILE_DIALOG_PATH"), *name, *ext;
	if (!p || !*p || !o->lpstrFile || strlen(p) >= o->nMaxFile) return 0;
	if ((o->Flags & 0x1000) && access(p, F_OK)) return 0; /* OFN_FILEMUSTEXIST */
	strcpy(o->lpstrFile, p);
	name = strrchr(p, '/');
	name = name ? name + 1 : p;
	ext = strrchr(name, '.');
	o->nFileOffset = (uint16_t)(name - p);
	o->nFileExtension = ext ? (uint16_t)(ext + 1 - p) : 0;
	if (o->lpstrFileTitle && strlen(name) < o->nMaxFileTitle) strcpy(o->lpstrFileTitle, name);
	return 1;
}
