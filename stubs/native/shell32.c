/* Stand-in for the Windows shell32.dll: only the functions the project's DllImports call.
   Paths come in Windows form: a backslash is taken as a separator and "X:\" as the root.
   ShellExecute and SHObjectProperties report the request on standard error and succeed;
   SHGetFileInfo names the item from its path; SHFileOperation copies, moves, deletes and
   renames for real, giving an item that collides a free name under FOF_RENAMEONCOLLISION; SHGetFolderPath knows the CD-burning staging folder (CSIDL 59), kept under
   the user's home; the drag-and-drop calls do nothing, since no WM_DROPFILES arrives here. */
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <sys/stat.h>
#include <dirent.h>
#include <errno.h>
#include <fnmatch.h>
#include <unistd.h>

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

void DragAcceptFiles(intptr_t hwnd, int accept)
{
}

int DragQueryPoint(intptr_t drop, void *point)
{
	return 0;
}

unsigned DragQueryFile(intptr_t drop, int index, char *file, unsigned count)
{
	return 0;
}

void DragFinish(intptr_t drop)
{
}

static int make_dirs(const char *path)
{
	char buf[4096], *p;
	snprintf(buf, sizeof buf, "%s", path);
	for (p = buf + 1; *p; p++)
		if (*p == '/') {
			*p = 0;
			if (mkdir(buf, 0777) != 0 && errno != EEXIST)
				return -1;
			*p = '/';
		}
	return mkdir(buf, 0777) != 0 && errno != EEXIST ? -1 : 0;
}

#define CSIDL_CDBURN_AREA 59

int SHGetFolderPath(intptr_t hwnd, int folder, intptr_t token, unsigned flags, char *path)
{
	const char *home = getenv("HOME");
	if (folder != CSIDL_CDBURN_AREA || !home)
		return (int)0x80070057; /* E_INVALIDARG */
	snprintf(path, 260, "%s/.local/share/Burn", home);
	return make_dirs(path) == 0 ? 0 : (int)0x80004005; /* E_FAIL */
}

typedef struct {
	int32_t hwnd;
	int32_t func;
	const uint16_t *from;
	const uint16_t *to;
	int16_t flags;
	int32_t anyOperationsAborted;
	int32_t nameMappings;
	const uint16_t *progressTitle;
} SHFILEOPSTRUCT;

/* A double-null-terminated UTF-16 list as the same list in UTF-8. */
static char *utf8_list(const uint16_t *w)
{
	size_t n = 0, size = 16;
	char *out = malloc(size);
	unsigned c;
	for (;;) {
		if (n + 5 > size)
			out = realloc(out, size *= 2);
		c = *w++;
		if (c >= 0xD800 && c < 0xDC00 && *w >= 0xDC00 && *w < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*w++ - 0xDC00);
		if (c < 0x80)
			out[n++] = (char)c;
		else if (c < 0x800) {
			out[n++] = (char)(0xC0 | c >> 6);
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			out[n++] = (char)(0xE0 | c >> 12);
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			out[n++] = (char)(0xF0 | c >> 18);
			out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
		if (c == 0 && (n == 1 || out[n - 2] == 0))
			break;
	}
	if (n == 1)
		out[n++] = 0;
	return out;
}

enum { FO_MOVE = 1, FO_COPY = 2, FO_DELETE = 3, FO_RENAME = 4 };
enum { FOF_MULTIDESTFILES = 0x1, FOF_RENAMEONCOLLISION = 0x8, FOF_FILESONLY = 0x80 };

struct paths { char **items; int count; };

static void add_path(struct paths *list, const char *path)
{
	list->items = realloc(list->items, (list->count + 1) * sizeof *list->items);
	list->items[list->count++] = strdup(path);
}

static int is_dir(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

/* Adds each name of a double-null-terminated list; a name whose last part holds * or ?
   stands for the entries of its folder that match ("*.*" for all of them). */
static int expand(const char *list, int filesOnly, struct paths *out)
{
	char local[4096], *slash, entry[4096];
	const char *pattern;
	struct stat st;
	struct dirent *d;
	DIR *dir;
	for (; list && *list; list += strlen(list) + 1) {
		local_path(list, local, sizeof local);
		slash = strrchr(local, '/');
		if (!strpbrk(slash ? slash : local, "*?")) {
			if (lstat(local, &st) != 0)
				return -1;
			add_path(out, local);
			continue;
		}
		*slash = 0;
		pattern = strcmp(slash + 1, "*.*") == 0 ? "*" : slash + 1;
		if (!(dir = opendir(*local ? local : "/")))
			return -1;
		while ((d = readdir(dir)))
			if (strcmp(d->d_name, ".") && strcmp(d->d_name, "..") && fnmatch(pattern, d->d_name, 0) == 0) {
				snprintf(entry, sizeof entry, "%s/%s", local, d->d_name);
				if (!filesOnly || !is_dir(entry))
					add_path(out, entry);
			}
		closedir(dir);
	}
	return 0;
}

/* A target that exists becomes the first free "name (N).ext" beside it, as the shell names it. */
static void free_name(char *target, size_t size, int folder)
{
	char stem[4096], *name, *dot;
	struct stat st;
	int n;
	if (lstat(target, &st) != 0)
		return;
	snprintf(stem, sizeof stem, "%s", target);
	name = strrchr(stem, '/');
	dot = folder ? NULL : strrchr(name ? name + 1 : stem, '.');
	if (dot && dot != (name ? name + 1 : stem))
		*dot = 0;
	else
		dot = NULL;
	for (n = 2; snprintf(target, size, "%s (%d)%s%s", stem, n, dot ? "." : "", dot ? dot + 1 : ""),
		lstat(target, &st) == 0; n++)
		;
}

static int remove_tree(const char *path)
{
	char entry[4096];
	struct dirent *d;
	DIR *dir;
	int result = 0;
	if (!is_dir(path))
		return unlink(path);
	if (!(dir = opendir(path)))
		return -1;
	while ((d = readdir(dir)))
		if (strcmp(d->d_name, ".") && strcmp(d->d_name, "..")) {
			snprintf(entry, sizeof entry, "%s/%s", path, d->d_name);
			result |= remove_tree(entry);
		}
	closedir(dir);
	return result | rmdir(path);
}

static int copy_tree(const char *from, const char *to)
{
	char a[4096], b[4096], buf[65536];
	struct dirent *d;
	struct stat st;
	size_t n;
	FILE *in, *out;
	DIR *dir;
	int result = 0;
	if (stat(from, &st) != 0)
		return -1;
	if (S_ISDIR(st.st_mode)) {
		if (make_dirs(to) != 0 || !(dir = opendir(from)))
			return -1;
		while ((d = readdir(dir)))
			if (strcmp(d->d_name, ".") && strcmp(d->d_name, "..")) {
				snprintf(a, sizeof a, "%s/%s", from, d->d_name);
				snprintf(b, sizeof b, "%s/%s", to, d->d_name);
				result |= copy_tree(a, b);
			}
		closedir(dir);
		return result;
	}
	if (!(in = fopen(from, "rb")))
		return -1;
	if (!(out = fopen(to, "wb"))) {
		fclose(in);
		return -1;
	}
	while ((n = fread(buf, 1, sizeof buf, in)) > 0)
		if (fwrite(buf, 1, n, out) != n)
			result = -1;
	fclose(in);
	if (fclose(out) != 0)
		result = -1;
	chmod(to, st.st_mode & 07777);
	return result;
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
	struct paths from = { 0 }, to = { 0 };
	char target[4096], *slash;
	const char *base;
	int i, result = 0;

	char *sources = utf8_list(op->from), *destinations = op->to ? utf8_list(op->to) : NULL;
	op->anyOperationsAborted = 0;
	if (expand(sources, op->flags & FOF_FILESONLY, &from) != 0 || from.count == 0)
		return 2; /* ERROR_FILE_NOT_FOUND */
	for (const char *p = destinations; p && *p; p += strlen(p) + 1) {
		local_path(p, target, sizeof target);
		add_path(&to, target);
	}
	for (i = 0; i < from.count && result == 0; i++) {
		if (op->func == FO_DELETE) {
			result = remove_tree(from.items[i]);
			continue;
		}
		if ((op->flags & FOF_MULTIDESTFILES) || op->func == FO_RENAME) {
			if (i >= to.count)
				return 0x7C; /* DE_INVALIDFILES */
			snprintf(target, sizeof target, "%s", to.items[i]);
		} else if (to.count == 0) {
			return 0x7C;
		} else if (is_dir(to.items[0]) || from.count > 1) {
			base = strrchr(from.items[i], '/');
			snprintf(target, sizeof target, "%s/%s", to.items[0], base ? base + 1 : from.items[i]);
		} else {
			snprintf(target, sizeof target, "%s", to.items[0]);
		}
		if (op->flags & FOF_RENAMEONCOLLISION)
			free_name(target, sizeof target, is_dir(from.items[i]));
		if ((slash = strrchr(target, '/')) && slash != target) {
			*slash = 0;
			make_dirs(target);
			*slash = '/';
		}
		if (op->func == FO_COPY)
			result = copy_tree(from.items[i], target);
		else if (rename(from.items[i], target) != 0)
			result = errno == EXDEV && op->func == FO_MOVE
				? copy_tree(from.items[i], target) | remove_tree(from.items[i]) : -1;
	}
	return result == 0 ? 0 : 0x402; /* an unknown error on the destination */
}
