/*
 * Stand-in for Windows' shell32.dll, built as libshell32.so for Mono on Linux. It holds only what
 * the plug-in calls: SHGetFileInfoW, which hands out a blank icon of the asked size (there is no
 * shell to draw one), and ShellExecuteExW, which can't show the shell's properties sheet and
 * writes "properties: <verb> <file>" to standard output instead.
 */
#include <stdint.h>
#include <stdio.h>

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1
#define PIXEL_FORMAT_32BPP_ARGB 0x26200A

typedef uint16_t WCHAR;

typedef struct
{
	void *hIcon;
	int iIcon;
	uint32_t dwAttributes;
	WCHAR szDisplayName[260];
	WCHAR szTypeName[80];
} SHFILEINFOW;

typedef struct
{
	uint32_t cbSize;
	uint32_t fMask;
	void *hwnd;
	const WCHAR *lpVerb;
	const WCHAR *lpFile;
	const WCHAR *lpParameters;
	const WCHAR *lpDirectory;
	int nShow;
	void *hInstApp;
	void *lpIDList;
	const WCHAR *lpClass;
	void *hkeyClass;
	uint32_t dwHotKey;
	void *hIcon;
	void *hProcess;
} SHELLEXECUTEINFOW;

/* Under Mono an icon handle is a libgdiplus bitmap, which Icon.FromHandle reads. */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **hicon);
int GdipDisposeImage(void *image);

uintptr_t SHGetFileInfoW(const WCHAR *path, uint32_t attributes, SHFILEINFOW *info, uint32_t size, uint32_t flags)
{
	int side = (flags & SHGFI_SMALLICON) ? 16 : 32;
	void *bitmap = 0;
	int status;

	if (!(flags & SHGFI_ICON))
		return 1;

	info->hIcon = 0;
	if (GdipCreateBitmapFromScan0(side, side, 0, PIXEL_FORMAT_32BPP_ARGB, 0, &bitmap) != 0)
		return 0;

	status = GdipCreateHICONFromBitmap(bitmap, &info->hIcon);
	GdipDisposeImage(bitmap);
	return status == 0;
}

/* Writes a UTF-16 string as UTF-8. */
static void put_wide(const WCHAR *s)
{
	for (; s && *s; ++s)
	{
		uint32_t c = *s;

		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);

		if (c < 0x80)
			putchar(c);
		else if (c < 0x800)
			printf("%c%c", 0xC0 | (c >> 6), 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			printf("%c%c%c", 0xE0 | (c >> 12), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
		else
			printf("%c%c%c%c", 0xF0 | (c >> 18), 0x80 | ((c >> 12) & 0x3F), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
	}
}

int ShellExecuteExW(SHELLEXECUTEINFOW *info)
{
	fputs("properties: ", stdout);
	put_wide(info->lpVerb);
	putchar(' ');
	put_wide(info->lpFile);
	putchar('\n');
	fflush(stdout);
	return 1;
}
