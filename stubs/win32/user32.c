/*
 * Stand-in for Windows' user32.dll, built as libuser32.so for Mono on Linux. It holds only what
 * the plug-in and the Notepad++ stand-in call: a window procedure registered per window handle
 * with SetWindowLongPtrW, SendMessageW delivering a message to it, and DestroyIcon.
 */
#include <stdint.h>

#define GWLP_WNDPROC (-4)
#define MAX_WINDOWS 256

typedef intptr_t (*WNDPROC)(void *hwnd, uint32_t msg, uintptr_t wParam, intptr_t lParam);

/* An icon handle under Mono is a libgdiplus image. */
int GdipDisposeImage(void *image);

static struct
{
	void *hwnd;
	WNDPROC proc;
} windows[MAX_WINDOWS];
static int window_count;

static int find_window(void *hwnd)
{
	for (int i = 0; i < window_count; ++i)
		if (windows[i].hwnd == hwnd)
			return i;
	return -1;
}

/* Only GWLP_WNDPROC is kept; returns the window's previous procedure. */
intptr_t SetWindowLongPtrW(void *hwnd, int index, intptr_t value)
{
	int i = find_window(hwnd);
	intptr_t old = 0;

	if (index != GWLP_WNDPROC)
		return 0;

	if (i < 0)
	{
		if (window_count == MAX_WINDOWS)
			return 0;
		i = window_count++;
		windows[i].hwnd = hwnd;
	}
	else
		old = (intptr_t)windows[i].proc;

	windows[i].proc = (WNDPROC)value;
	return old;
}

/* 0 for a window with no registered procedure. */
intptr_t SendMessageW(void *hwnd, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
	int i = find_window(hwnd);

	if (i < 0 || windows[i].proc == 0)
		return 0;

	return windows[i].proc(hwnd, msg, wParam, lParam);
}

int DestroyIcon(void *icon)
{
	return GdipDisposeImage(icon) == 0;
}
