/*
 * Byte file-system kinds numbered from 0 in order, so Error is the default.
 */
namespace TelreRex {
	public enum FileSystemType : byte {
		Error,
		Unknown,
		Ext2,
		Ext3,
		Ext4
	}
}
