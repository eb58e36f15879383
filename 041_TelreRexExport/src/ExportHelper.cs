/*
 * Static helpers used around an export. They build unique, filesystem-friendly file names, delete
 * files or folders while reporting IOException as false, and probe whether a folder accepts new
 * files. They also decode an audio message with a SmartAudioDecoder, reconfiguring it first when
 * the codec settings change. A debug-only helper fills a buffer with generated samples.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using TelreRex.Codec;
using TelreRex.Codec.Decoder;

namespace TelreRex.Export;

public static class ExportHelper
{
    /// <summary>
    /// Conditional("DEBUG") removes every call to this method from builds without DEBUG, so it has
    /// no effect there.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void SineWaveGenerator(byte[] buffer, int frequency = 2000)
    {
        for (var i = 0; i < buffer.Length; i += 2)
        {
            try
            {
                var x = Math.Sin(2 * Math.PI * (frequency + i / 8.0));
                var val = (short)(x * 32767);
                // Each 16-bit sample is written high byte first, into two consecutive bytes.
                buffer[i] = (byte)((val >> 8) & 255);
                buffer[i + 1] = (byte)(val & 255);
            }
            catch { }
        }
    }

    public static string GetUniqueFileName(string selectedDirectory, string targetFileName, string fileExtension)
    {
        var newTargetFileName = targetFileName;
        var fileNameModificationCounter = 1;

        // The suffix is always built from the original name, so "clip" with ".mp4" tries clip.mp4,
        // then "clip (1).mp4", then "clip (2).mp4".
        while (File.Exists(Path.Combine(selectedDirectory, newTargetFileName + fileExtension)))
        {
            newTargetFileName = $"{targetFileName} ({fileNameModificationCounter})";
            fileNameModificationCounter++;
        }

        return Path.Combine(selectedDirectory, newTargetFileName) + fileExtension;
    }

    public static string RemoveChars(string cameraName)
    {
        // Deletes every / " : * < > | ? character and keeps all other characters.
        var specialFilter = new Regex("[\\/\":*<>|?]");
        cameraName = specialFilter.Replace(cameraName, "");
        return cameraName;
    }

    /// <summary>
    /// Returns true when the file is missing or was deleted, and false only for IOException; any
    /// other exception reaches the caller.
    /// </summary>
    public static bool DeleteFileSilent(string filename)
    {
        try
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            return true;
        }
        catch (IOException) { return false; }
    }
    public static bool DeleteDirectorySilent(string directoryName)
    {
        try
        {
            if (Directory.Exists(directoryName))
            {
                // The recursive delete also removes everything inside the folder.
                Directory.Delete(directoryName, true);
            }
            return true;
        }
        catch (IOException) { return false; }
    }

    public static byte[] DecodeAudio(this SmartAudioDecoder audioDecoder, IExportAudioMessage audioMessage)
    {
        // The decoder is set to mono before decoding, and only when IsChangedParameters reports
        // new codec settings, so a run of messages with the same settings reuses one
        // configuration.
        if (audioDecoder.IsChangedParameters(audioMessage.AudioCodecType, audioMessage.SampleRate))
        {
            var audioParams = new AudioCodecParameters
            {
                Channels = 1,
                CodecType = audioMessage.AudioCodecType,
                SampleRate = audioMessage.SampleRate
            };

            audioDecoder.SetCodec(audioParams);
        }

        // Only ExportMessageDataHandle payloads can be decoded, because the decoder needs a raw
        // handle and a size; any other data type, or a failed Decode, returns null.
        var buffer = audioMessage.Data as ExportMessageDataHandle;


        if (buffer is not null)
        {
            if (!audioDecoder.Decode(buffer.DangerousGetHandle(), buffer.Size))
            {
                return null;
            }

            return audioDecoder.GetDecodedData();
        }

        return null;
    }


    ///<summary>
    /// Проверяет возможность создания файла в директории
    ///</summary>
    public static bool CheckIfCanCreateFileAtPath(string folderPath, out Exception exception)
    {
        exception = null;
        // The random name keeps the probe file from clashing with existing files.
        string fileName = Path.GetRandomFileName();
        try
        {
            string filePath = Path.Combine(folderPath, fileName);
            // The probe file is created with DeleteOnClose and closed at once, so the folder is
            // left unchanged when it succeeds.
            using (File.Create(filePath, 1, FileOptions.DeleteOnClose)) { }
        }
        catch (UnauthorizedAccessException e)
        {
            // Removes the random probe name from the message, leaving a message that callers can
            // show.
            string properFileErrorMessage = e.Message.Replace(fileName, null);
            exception = new UnauthorizedAccessException(properFileErrorMessage, e.InnerException);
            return false;
        }
        catch (Exception e)
        {
            exception = e;
            return false;
        }

        return true;
    }
}
