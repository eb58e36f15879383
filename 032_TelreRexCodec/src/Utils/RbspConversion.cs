namespace TelreRex.Codec.Utils;

/// <summary>
/// This class provides static methods for converting byte arrays from EBSP to Raw Byte Sequence payload (RBSP) format.
/// </summary>
public class RbspConversion
{
    private const byte RbspByte = 0x03;
    private const int RbspBytePosition = 0x02; // Its position in the RBSP EBSP.

    /// <summary>
    /// Converts the specified binary data from EBSP to RBSP format.
    /// </summary>
    /// <param name="nal_buf">The EBSP input binary data array. Cannot be null.</param>
    /// <return>A byte array in RBSP format. Might be empty.</return>
    public static byte[] Decode(byte[] nal_buf)
    {
        int break_semaphore = 0;
        int result_count = 0;

        int buf_size = nal_buf.Length;
        byte[] rbsp_buf = new byte[buf_size];
        int rbsp_size = rbsp_buf.Length;

        // Each byte is copied unless it is an 0x03 that follows two zero bytes; that byte is
        // dropped and the zero count starts again.
        for (int nal_count = 0; nal_count < nal_buf.Length; nal_count++)
        {
            // Exception handling for non-canonical EBSP NAL.
            if (break_semaphore == 2 && nal_buf[nal_count] < RbspByte) { throw new InvalidDataException(); }

            if (break_semaphore == 2 && nal_buf[nal_count] == RbspByte)
            {
                // After an emulation byte, only values 0x00 to 0x03 may follow; anything larger
                // means the input was not escaped in the expected way.
                if (nal_count < buf_size - 1 && nal_buf[nal_count + 1] > RbspByte) { throw new InvalidDataException(); }

                // A trailing 0x03 after two zeros is dropped and decoding ends there.
                if (nal_count == buf_size - 1) break;

                nal_count++;
                break_semaphore = 0;
            }

            if (result_count >= rbsp_size) { throw new InvalidDataException(); }

            rbsp_buf[result_count] = nal_buf[nal_count];
            // break_semaphore counts consecutive zero bytes copied so far; any nonzero byte resets
            // it.
            if (nal_buf[nal_count] == 0x00) break_semaphore += 1;
            else break_semaphore = 0;

            result_count++;
        }

        rbsp_size = result_count;

        // The output is never longer than the input, so the slice just trims the unused tail;
        // empty input gives an empty array.
        return rbsp_buf[..rbsp_size];
    }

    public static byte[] Decode(ReadOnlySpan<byte> nal_buf)
    {
        int break_semaphore = 0;
        int result_count = 0;

        int buf_size = nal_buf.Length;
        byte[] rbsp_buf = new byte[buf_size];
        int rbsp_size = rbsp_buf.Length;

        for (int nal_count = 0; nal_count < nal_buf.Length; nal_count++)
        {
            // Exception handling for non-canonical EBSP NAL.
            if (nal_count > 3 && break_semaphore == 2 && nal_buf[nal_count] < RbspByte) { throw new InvalidDataException(); }

            if (break_semaphore == 2 && nal_buf[nal_count] == RbspByte)
            {
                if (nal_count < buf_size - 1 && nal_buf[nal_count + 1] > RbspByte) { throw new InvalidDataException(); }

                if (nal_count == buf_size - 1) break;

                nal_count++;
                break_semaphore = 0;
            }

            if (result_count >= rbsp_size) { throw new InvalidDataException(); }

            rbsp_buf[result_count] = nal_buf[nal_count];
            if (nal_buf[nal_count] == 0x00) break_semaphore += 1;
            else break_semaphore = 0;

            result_count++;
        }

        rbsp_size = result_count;

        return rbsp_buf[..rbsp_size];
    }
}
