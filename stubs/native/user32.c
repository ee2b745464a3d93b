/* Stand-in for the Windows user32.dll: only the functions the project's DllImports call.
   SetWindowText keeps the text per window handle and GetWindowText copies it back,
   cut at a UTF-8 character boundary;
   SendMessage does nothing and returns 0. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

struct window_text { intptr_t hwnd; char *text; struct window_text *next; };
static struct window_text *texts;

int SetWindowText(intptr_t hwnd, const char *text)
{
	struct window_text *w;
	for (w = texts; w && w->hwnd != hwnd; w = w->next)
		;
	if (!w) {
		w = calloc(1, sizeof *w);
		w->hwnd = hwnd;
		w->next = texts;
		texts = w;
	}
	free(w->text);
	w->text = strdup(text ? text : "");
	return 1;
}

int GetWindowText(intptr_t hwnd, char *buffer, int count)
{
	struct window_text *w;
	int n = 0;
	if (count <= 0)
		return 0;
	for (w = texts; w && w->hwnd != hwnd; w = w->next)
		;
	if (w) {
		n = (int)strlen(w->text);
		if (n > count - 1)
			for (n = count - 1; n > 0 && (w->text[n] & 0xC0) == 0x80; n--)
				; /* cut at a UTF-8 character boundary */
		memcpy(buffer, w->text, n);
	}
	buffer[n] = 0;
	return n;
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
	return 0;
}
