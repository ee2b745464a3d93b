/* Stand-in for the Windows shell32.dll: only the functions the project's DllImports call.
   ShellExecute reports the request on standard error and succeeds. */
#include <stdio.h>
#include <stdint.h>

intptr_t ShellExecute(int hwnd, const char *operation, const char *file,
	const char *parameters, const char *directory, int showCmd)
{
	fprintf(stderr, "ShellExecute: %s %s\n", operation ? operation : "", file ? file : "");
	fflush(stderr);
	return 42;
}
