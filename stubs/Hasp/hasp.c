/* Stand-in for the HASP dongle runtime (hasp_windows_90082.dll): a device that can't be had here.
   It finds no dongle: every login answers HASP_HASP_NOT_FOUND, and every call on a handle
   HASP_INV_HND, since no handle is ever handed out. Built by TelreRex.Analytics.Core's csproj. */
#define HASP_HASP_NOT_FOUND 7
#define HASP_INV_HND 9

int hasp_login(unsigned int feature_id, const char *vendor_code, unsigned int *handle)
{
	(void)feature_id; (void)vendor_code; *handle = 0;
	return HASP_HASP_NOT_FOUND;
}

int hasp_logout(unsigned int handle) { (void)handle; return HASP_INV_HND; }

int hasp_get_size(unsigned int handle, unsigned int fileid, unsigned int *size)
{
	(void)handle; (void)fileid; *size = 0;
	return HASP_INV_HND;
}

int hasp_read(unsigned int handle, unsigned int fileid, unsigned int offset, unsigned int length, unsigned char *buffer)
{
	(void)handle; (void)fileid; (void)offset; (void)length; (void)buffer;
	return HASP_INV_HND;
}
