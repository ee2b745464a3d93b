/* Stand-in for the Windows kernel32.dll: only the drive functions the file controls call
   (GetLogicalDrives, GetVolumeInformation, GetDiskFreeSpace, GetDriveType, SetVolumeLabel);
   Mono's own kernel32 map serves the rest. The file-system root answers as drive C:, and its
   volume values come from the file system mounted there, the serial number from its id. */
#include <stdio.h>
#include <string.h>
#include <ctype.h>
#include <limits.h>
#include <sys/statvfs.h>

#define FILE_CASE_SENSITIVE_SEARCH 0x1
#define FILE_CASE_PRESERVED_NAMES 0x2
#define FILE_UNICODE_ON_DISK 0x4
#define FILE_READ_ONLY_VOLUME 0x80000
#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_FIXED 3

static char volume_label[256];

/* Only "C:\" (either case), with or without its backslash, is a drive here. */
static int is_root(const char *root)
{
	return root && tolower((unsigned char)root[0]) == 'c' && root[1] == ':' &&
		(root[2] == 0 || (root[2] == '\\' && root[3] == 0));
}

int GetLogicalDrives(void)
{
	return 1 << ('c' - 'a');
}

/* The type of the file system mounted at "/", read from the mount table. */
static void root_file_system(char *name, int size)
{
	char device[4096], mount[4096], type[256];
	FILE *mounts = fopen("/proc/self/mounts", "r");
	snprintf(name, size, "%s", "");
	if (!mounts)
		return;
	while (fscanf(mounts, "%4095s %4095s %255s %*[^\n]", device, mount, type) == 3)
		if (strcmp(mount, "/") == 0)
			snprintf(name, size, "%s", type);
	fclose(mounts);
}

int GetVolumeInformation(const char *root, char *volumeName, int volumeNameSize,
	unsigned *serialNumber, unsigned *maxComponentLength, int *fileSystemFlags,
	char *fileSystemName, int fileSystemNameSize)
{
	struct statvfs st;
	if (!is_root(root) || statvfs("/", &st) != 0)
		return 0;
	if (volumeName && volumeNameSize > 0)
		snprintf(volumeName, volumeNameSize, "%s", volume_label);
	if (serialNumber)
		*serialNumber = (unsigned)st.f_fsid;
	if (maxComponentLength)
		*maxComponentLength = (unsigned)st.f_namemax;
	if (fileSystemFlags)
		*fileSystemFlags = FILE_CASE_SENSITIVE_SEARCH | FILE_CASE_PRESERVED_NAMES |
			FILE_UNICODE_ON_DISK | ((st.f_flag & ST_RDONLY) ? FILE_READ_ONLY_VOLUME : 0);
	if (fileSystemName && fileSystemNameSize > 0)
		root_file_system(fileSystemName, fileSystemNameSize);
	return 1;
}

static int clip(unsigned long long value)
{
	return value > INT_MAX ? INT_MAX : (int)value;
}

int GetDiskFreeSpace(const char *root, int *sectorsPerCluster, int *bytesPerSector,
	int *numberOfFreeClusters, int *totalNumberOfClusters)
{
	struct statvfs st;
	if (!is_root(root) || statvfs("/", &st) != 0)
		return 0;
	*bytesPerSector = 512;
	*sectorsPerCluster = st.f_frsize >= 512 ? (int)(st.f_frsize / 512) : 1;
	*numberOfFreeClusters = clip(st.f_bavail);
	*totalNumberOfClusters = clip(st.f_blocks);
	return 1;
}

int GetDriveType(const char *root)
{
	return is_root(root) ? DRIVE_FIXED : DRIVE_NO_ROOT_DIR;
}

int SetVolumeLabel(const char *root, const char *name)
{
	if (!is_root(root))
		return 0;
	snprintf(volume_label, sizeof volume_label, "%s", name ? name : "");
	return 1;
}
