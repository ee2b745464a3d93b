/* Stand-in for the Windows shell32.dll: only the functions the project's DllImports call.
   Paths come in Windows form: a backslash is taken as a separator and "X:\" as the root.
   ShellExecute and SHObjectProperties report the request on standard error and succeed;
   SHGetFileInfo names the item from its path; the drag-and-drop calls do nothing, since no
   WM_DROPFILES arrives here. */
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <sys/stat.h>

/* Windows path to a local one: backslashes become slashes, a drive root "X:\" becomes "/". */
static void local_path(const char *in, char *out, size_t size)
{
	size_t n = 0;
	if (isalpha((unsigned char)in[0]) && in[1] == ':')
		in += 2;
	for (; *in && n + 1 < size; in++)
		out[n++] = *in == '\\' ? '/' : *in;
	out[n] = 0;
	if (n == 0)
		strcpy(out, "/");
}

intptr_t ShellExecute(int hwnd, const char *operation, const char *file,
	const char *parameters, const char *directory, int showCmd)
{
	fprintf(stderr, "ShellExecute: %s %s\n", operation ? operation : "", file ? file : "");
	fflush(stderr);
	return 42;
}

int SHObjectProperties(intptr_t hwnd, unsigned type, const char *name, const char *page)
{
	fprintf(stderr, "SHObjectProperties: %u %s\n", type, name ? name : "");
	fflush(stderr);
	return 1;
}

typedef struct {
	void *hIcon;
	int iIcon;
	unsigned attributes;
	char displayName[260];
	char typeName[80];
} SHFILEINFO;

int SHGetFileInfo(const char *path, unsigned attributes, SHFILEINFO *info, unsigned size, unsigned flags)
{
	char local[4096];
	const char *name, *dot;
	struct stat st;
	size_t i, n;

	local_path(path, local, sizeof local);
	n = strlen(local);
	while (n > 1 && local[n - 1] == '/')
		local[--n] = 0;
	name = strrchr(local, '/');
	name = (name && name[1]) ? name + 1 : path;
	info->hIcon = 0;
	info->iIcon = 0;
	info->attributes = 0;
	snprintf(info->displayName, sizeof info->displayName, "%s", name);
	dot = strrchr(name, '.');
	if (stat(local, &st) == 0 && S_ISDIR(st.st_mode))
		snprintf(info->typeName, sizeof info->typeName, "File Folder");
	else if (dot && dot != name && dot[1]) {
		n = snprintf(info->typeName, sizeof info->typeName, "%s File", dot + 1);
		for (i = 0; info->typeName[i] != ' '; i++)
			info->typeName[i] = toupper((unsigned char)info->typeName[i]);
	} else
		snprintf(info->typeName, sizeof info->typeName, "File");
	return 1;
}
