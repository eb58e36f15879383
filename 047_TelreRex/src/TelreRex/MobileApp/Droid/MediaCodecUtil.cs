/*
 * Queries Android's MediaCodecList to choose decoders and hardware encoders for a MIME type and to
 * decide which codec features this device may use. Each lookup opens its own regular-codec list,
 * walks the codec infos in platform order and takes the first match. Rules keyed on Build
 * manufacturer, model, hardware and SDK values exclude specific decoders, adaptive playback and
 * output-surface switching. createDecoder and createEncoder return a CodecCreationInfo whose codec
 * stays null when none could be made. Encoders are created only when findHWEncoder maps an
 * installed hardware encoder to a HWEncoder value allowed on the running SDK.
 */
using System;
using System.Collections.Generic;
using Android.Media;
using Android.OS;
using Android.Util;
using TelreRex.MobileApp.Infrastructure;

namespace TelreRex.MobileApp.Droid
{
    internal class MediaCodecUtil
    {
        
        private static readonly string TAG = nameof(MediaCodecUtil);
        
        /// <summary>
        /// Classifies a codec by name prefix in three steps: an OMX.google. name counts as
        /// software, any other OMX. name counts as hardware, and a name without the OMX. prefix
        /// counts as software. So an OMX.qcom. name yields false, while OMX.google.raw.decoder
        /// yields true.
        /// </summary>
        public static bool isSoftwareCodec(string name)
        {

            if (name.StartsWith("OMX.google."))
            {
                return true;
            }
            if (name.StartsWith("OMX."))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns the name of the first codec in list order whose encoder flag equals isEncoder,
        /// that passes the optional software filter, and that lists mime among its supported types
        /// (compared case-insensitively). When nothing matches, it logs and returns an empty
        /// string, which the secure path of createDecoder treats as failure.
        /// </summary>
        private static string getDefaultCodecName(string mime, bool isEncoder, bool requireSoftwareCodec)
        {
            using (var mediaCodecList = new Android.Media.MediaCodecList(MediaCodecListKind.RegularCodecs))
            {
                var allCodecInfos = mediaCodecList.GetCodecInfos();
                
                foreach (var info in allCodecInfos)
                {
                    if (info.IsEncoder != isEncoder) continue;
                    // With requireSoftwareCodec set, hardware codecs are skipped, so only names
                    // that isSoftwareCodec accepts can be returned.
                    if (requireSoftwareCodec && !isSoftwareCodec(info.Name)) continue;

                    foreach (var supportedType in info.GetSupportedTypes())
                    {
                        if (supportedType.Equals(mime, StringComparison.OrdinalIgnoreCase))
                        {
                            return info.Name;
                        }
                    }
                }
                Log.Error(TAG, "Decoder for type %s is not supported on this device", mime);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Returns the color-format list from the capabilities of the first encoder that supports
        /// mime. A codec whose capability query throws IllegalArgumentException is logged and the
        /// search moves on. Null means no encoder produced capabilities.
        /// </summary>
        private static IList<int> getEncoderColorFormatsForMime(string mime)
        {
            using (var mediaCodecList = new Android.Media.MediaCodecList(MediaCodecListKind.RegularCodecs))
            {
                var allCodecInfos = mediaCodecList.GetCodecInfos();
                foreach (var info in allCodecInfos)
                {
                    if (!info.IsEncoder) continue;
                    foreach (var supportedType in info.GetSupportedTypes())
                    {
                        if (!supportedType.Equals(mime, StringComparison.OrdinalIgnoreCase)) continue;
                        try
                        {
                            var capabilities = info.GetCapabilitiesForType(supportedType);

                            return capabilities.ColorFormats;
                        }
                        catch (Java.Lang.IllegalArgumentException e)
                        {
                            ConsoleD.WriteLine(e.StackTrace);
                        }
                    }
                }
                return null;
            }
        }

        /// Returns true if the device can play the given protected format.
        private static bool canDecode(string mime, bool isSecure)
        {
            // The per-device exclusions in isDecoderSupportedForDevice decide the answer before
            // any codec is inspected.
            if (!isDecoderSupportedForDevice(mime))
            {
                Log.Error(TAG, "Decoder for type %s is not supported on this device", mime);
                return false;
            }

            using (var mediaCodecList = new MediaCodecList(MediaCodecListKind.RegularCodecs))
            {
                var allCodecInfos = mediaCodecList.GetCodecInfos();
                // When the list is available, the answer comes from the first decoder whose
                // capabilities for mime fit the request, and false after the loop means none did.
                // The create-and-release probe below runs only when GetCodecInfos yields null.
                if (allCodecInfos != null)
                {
                    foreach (var info in allCodecInfos)
                    {
                        if (info.IsEncoder) continue;

                        try
                        {
                            var capabilities = info.GetCapabilitiesForType(mime);
                            if (capabilities == null) continue;
                            // Secure requests need a decoder that advertises secure playback.
                            // Non-secure requests accept any decoder that does not require it, so
                            // a decoder that supports secure playback without requiring it
                            // satisfies both kinds of request.
                            if (isSecure && capabilities.IsFeatureSupported(MediaCodecInfo.CodecCapabilities.FeatureSecurePlayback))
                            {
                                return true;
                            }
                            /** mtk doesn't declare required. so we need the second check*/
                            if (!isSecure && !capabilities.IsFeatureRequired(MediaCodecInfo.CodecCapabilities
                                    .FeatureSecurePlayback))
                            {
                                return true;
                            }
                        }catch (Java.Lang.IllegalArgumentException e)
                        {
                            ConsoleD.WriteLine(e.StackTrace);
                        }

                    }
                    return false;
                }

                // Probes by creating a decoder of the requested kind. Successful creation counts
                // as support, and the codec is released at once because only its creation
                // mattered.
                var creationInfo = createDecoder(mime, isSecure ? "secure" : "any");
                if (creationInfo?.mediaCodec == null) return false;
                try
                {
                    creationInfo.mediaCodec.Release();
                }
                catch (Java.Lang.IllegalStateException e)
                {
                    ConsoleD.WriteLine(e.StackTrace);
                    Log.Error(TAG, "Cannot release media codec", e);
                }

                return true;
            }
        }

        /// <summary>
        /// Creates a decoder according to codecType, which is compared against the literals secure
        /// and software; any other value means the platform default. mediaCrypto only matters for
        /// audio. The returned info always exists, and its codec is null when the device check
        /// fails, no secure decoder name is found, or creation throws.
        /// </summary>
        private static CodecCreationInfo createDecoder(string mime, string codecType, MediaCrypto mediaCrypto = null)
        {
            var info = new CodecCreationInfo();

            if (!isDecoderSupportedForDevice(mime)) {
                Log.Error(TAG, "Decoder for type %s is not supported on this device", mime);
                return info;
            }


            try
            {
                // The secure branch applies to video when codecType is secure, and to audio only
                // when the supplied MediaCrypto reports that this mime needs a secure decoder
                // component.
                if (mime.StartsWith("video") && codecType == "secure" ||
                    mime.StartsWith("audio") && mediaCrypto != null && mediaCrypto.RequiresSecureDecoderComponent(mime))
                {
                    var decoderName = getDefaultCodecName(mime, false/*isEncoder*/, false /*requiresSoftwareCodec*/);
                    if(string.IsNullOrEmpty(decoderName)) return info;
                    var decoder = MediaCodec.CreateByCodecName(decoderName);
                    // Adaptive playback is measured on the plain decoder. The secure instance is
                    // then created by appending .secure to that same name, so for a default
                    // decoder named X the codec returned is X.secure.
                    info.supportsAdaptivePlayback = codecSupportsAdaptivePlayback(decoder, mime);
                    decoder.Release(); // The decoder here is just used to check feature support, so we can release it now.
                    info.mediaCodec = MediaCodec.CreateByCodecName(decoderName + ".secure");
                }
                else
                {
                    // If getDefaultCodecName finds no software decoder it returns an empty name.
                    // Any exception from creating a codec with that name reaches the catch below
                    // and leaves the codec null.
                    if (codecType == "software")
                    {
                        // Creates software codec.
                        var decoderName = getDefaultCodecName(
                                mime, false/*isEncoder*/, true /*requiresSoftwareCodec*/);

                        info.mediaCodec = MediaCodec.CreateByCodecName(decoderName);
                    }
                    else if (mime.Equals("audio/raw"))
                    {
                        // createDecoderByType fails for raw audio; create the known raw codec directly.
                        info.mediaCodec = MediaCodec.CreateByCodecName("OMX.google.raw.decoder");
                    }
                    else
                    {
                        // Creates a codec that is either hardware or software, calling createDecoderByType from the API.
                        info.mediaCodec = MediaCodec.CreateDecoderByType(mime);
                    }

                    // Both non-secure branches compute adaptive playback on the codec actually
                    // returned.
                    info.supportsAdaptivePlayback = codecSupportsAdaptivePlayback(info.mediaCodec, mime);
                }
            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
                Log.Error(TAG, "Failed to create MediaCodec: %s, codecType: %d", mime, codecType, e);
                // Clearing the codec makes every failure look the same to callers: a
                // CodecCreationInfo with a null codec.
                info.mediaCodec = null;
            }

            return info;
        }
        
        /// <summary>
        /// Lists per-device decoder exclusions. VP8 is refused for two model prefixes from one
        /// manufacturer and for hardware strings starting with mt. VP9 is refused for one exact
        /// model, and AV1 on SDK levels up to P. Every other mime is allowed.
        /// </summary>
        private static bool isDecoderSupportedForDevice(string mime)
        {

        if (mime.Equals("video/x-vnd.on2.vp8"))
        {
            // VP8 decoding is disabled on these Samsung models.
            if (Build.Manufacturer.ToLowerInvariant().Equals("samsung") &&
                (Build.Model.StartsWith("GT-I9190") || Build.Model.StartsWith("GT-I9195")))
                return false;
            // VP8 decoding is disabled on MTK hardware.
            if (Build.Hardware.StartsWith("mt")) return false;
        }
        else if (mime.Equals("video/x-vnd.on2.vp9"))
        {

            if (Build.Model.Equals("Nexus Player")) return false;
        }
        else if (mime.Equals("video/av01"))
        {
            // Compares numeric SDK levels, so P itself is refused while Q and later pass.
            if ((int)Build.VERSION.SdkInt <= (int)BuildVersionCodes.P)
            {
                /* no codec support before Q */
                return false;
            }
        }

        return true;
        }

        /** Blacklist for adaptive playback support bug */
        private static bool isAdaptivePlaybackBlacklisted(string mime)
        {
            // All four conditions must hold: an avc mime, an OS release string of exactly 4.4.2, a
            // lowercased manufacturer match, and one of two model prefixes. Any mismatch returns
            // false early.
            if (!mime.Equals("video/avc") && !mime.Equals("video/avc1")) 
                return  false;
            
            if(!Build.VERSION.Release.Equals("4.4.2"))
                return false;

            if (!Build.Manufacturer.ToLowerInvariant().Equals("samsung"))
                return false;
            
            return (Build.Model.StartsWith("GT-I9300") || Build.Model.StartsWith("SCH-I535"));
            
        }
        
        /** Returns true if the given MediaCodec supports adaptive playback. */
        private static bool codecSupportsAdaptivePlayback(MediaCodec mediaCodec, string mime)
        {
            // Returns false for a null codec, an encoder, a blacklisted combination, missing
            // capabilities, or a capability query that throws IllegalArgumentException. Only a
            // decoder that explicitly reports the adaptive-playback feature for mime yields true.
            if (mediaCodec == null) return false;
            try
            {
                var info = mediaCodec.CodecInfo;
                // Work around bugs in platform's adaptive playback support.
                if (info.IsEncoder || isAdaptivePlaybackBlacklisted(mime)) return false;
                var capabilities = info.GetCapabilitiesForType(mime);
                return capabilities != null &&
                       capabilities.IsFeatureSupported(MediaCodecInfo.CodecCapabilities.FeatureAdaptivePlayback);
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                ConsoleD.WriteLine(e.StackTrace);
                Log.Error(TAG, "Cannot retrieve codec information", e);
            }

            return false;
        }

        /**
         * Encoders can be hardware or software based.HW typically has better
         * performance and power efficiency, but may lack support for some mandatory
         * features (e.g. temporal scalability for VP8.)
         */

        private static string getMimeForHWEncoder(HWEncoder decoder)
        {
            // Maps each HWEncoder to the mime it encodes. The empty-string default never equals a
            // non-empty mime, so findHWEncoder cannot select an unmapped value for a real request.
            switch (decoder)
            {
                case HWEncoder.QcomVp8:
                case HWEncoder.ExynosVp8:
                    return "video/x-vnd.on2.vp8"; 
                case HWEncoder.QcomH264:
                case HWEncoder.ExynosH264:
                case HWEncoder.MediatekH264: // "OMX.MTK.VIDEO.ENCODER.AVC
                    return "video/avc";
                default:
                    return string.Empty;
            } 
        }
            
        /// <summary>
        /// Gives the codec-name prefix that findHWEncoder requires for each HWEncoder. StartsWith
        /// here is case-sensitive, so the codec name must begin with the exact casing shown.
        /// </summary>
        private static string getPrefixForHWEncoder(HWEncoder decoder)
        {
            switch (decoder)
            {
                case HWEncoder.QcomVp8:
                case HWEncoder.QcomH264:
                    return "OMX.qcom.";
                case HWEncoder.ExynosVp8:
                case HWEncoder.ExynosH264:
                    return "OMX.Exynos.";
                case HWEncoder.MediatekH264:
                    return "OMX.MTK.";
                default:
                    return string.Empty;
            } 
        }
            
        /// <summary>
        /// Gives the lowest SDK on which each HWEncoder may be used. For example, ExynosVp8 on a
        /// Lollipop device is skipped with a warning because Lollipop is below M. The default of
        /// 10000 lies above the SDK levels compared against, so an unlisted encoder is never
        /// chosen.
        /// </summary>
        private static BuildVersionCodes getMinSDKForHWEncoder(HWEncoder decoder)
        {
            switch (decoder)
            {
                case HWEncoder.QcomVp8:
                case HWEncoder.QcomH264:
                case HWEncoder.ExynosH264:
                    return BuildVersionCodes.Lollipop;
                case HWEncoder.ExynosVp8:
                    return BuildVersionCodes.M;
                case HWEncoder.MediatekH264:
                    return BuildVersionCodes.OMr1;
                default:
                    return (BuildVersionCodes)10000;
            } 
        }
        
        /// <summary>
        /// Creates hardware encoders only. Nothing is created unless findHWEncoder finds a
        /// qualifying encoder; after that, CreateEncoderByType lets the platform pick the instance
        /// for mime. Adaptive playback is fixed at false for encoders, and a creation exception
        /// leaves the codec null.
        /// </summary>
        private static CodecCreationInfo createEncoder(string mime)
        {
            var info = new CodecCreationInfo();

            if (!findHWEncoder(mime).HasValue) return info; // No HW encoder available.

            try
            {
                info.mediaCodec = MediaCodec.CreateEncoderByType(mime);
                info.supportsAdaptivePlayback = false;
            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
                Log.Error(TAG, "Failed to create MediaCodec: %s", mime, e);
            }

            return info;
        }
        
        private static bool isEncoderSupportedByDevice(string mime)
        {
            // Applies the same test createEncoder uses, without creating anything.
            return findHWEncoder(mime).HasValue;
        }

        private static bool isSetOutputSurfaceSupported()
        {
            // Output-surface switching is allowed from SDK M upward, except on two hardware
            // strings. The first is matched exactly and the second case-insensitively.
            return (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M &&
                   !Build.Hardware.Equals("hi6210sft") &&
                   !Build.Hardware.Equals("hi6250", StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Walks hardware encoders in list order. For each one whose supported types include mime,
        /// every HWEncoder with an equal mime and a prefix that starts the codec name is checked
        /// against the SDK, and the first allowed value is returned. Example: a video/avc request
        /// and an encoder named with the OMX.MTK. prefix yield MediatekH264 from SDK OMr1 up; on
        /// older SDKs a warning is logged and the next encoder in the list is tried.
        /// </summary>
        private static HWEncoder? findHWEncoder(string mime)
        {
            using (var mediaCodecList = new MediaCodecList(MediaCodecListKind.RegularCodecs))
            {
                var mediaCodecInfos = mediaCodecList.GetCodecInfos();
                foreach (var info in mediaCodecInfos)
                {
                    if(!info.IsEncoder || isSoftwareCodec(info.Name))
                        continue;
                    // Despite its name, this holds the codec's name once a supported type matches,
                    // and stays null when the codec does not support mime.
                    string codecSupportType = null;
                    foreach (var supportType in info.GetSupportedTypes())
                    {
                        if (!supportType.Equals(mime, StringComparison.OrdinalIgnoreCase)) continue;
                        codecSupportType = info.Name;
                        break;
                    }

                    if (codecSupportType == null) continue;
                    var encoderArray = (HWEncoder[])Enum.GetValues(typeof(HWEncoder));
                    
                    foreach (var encoder in encoderArray)
                    {
                        if (!mime.Equals(getMimeForHWEncoder(encoder),
                                StringComparison.OrdinalIgnoreCase) ||
                            !codecSupportType.StartsWith(getPrefixForHWEncoder(encoder))) continue;
                        if ((int)Build.VERSION.SdkInt < (int)getMinSDKForHWEncoder(encoder))
                        {
                            Log.Warn(TAG, $"Codec {codecSupportType} is disabled due to SDK version {Build.VERSION.SdkInt}");
                            continue;
                        }
                        Log.Debug(TAG, "Found target encoder for mime " + mime + " : " + codecSupportType);
                        return encoder;
                    }
                }

                // Null covers two cases: no hardware encoder supports mime, or no HWEncoder value
                // matches or is allowed for any encoder that does.
                Log.Warn(TAG, "HW encoder for " + mime + " is not available on this device.");
                return null;
            }
        }
    }
}
