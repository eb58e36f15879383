/*
 * Static helpers that answer questions about an IPCamModelType: which camera family it belongs to,
 * whether the given server version supports it, which protocol it uses, and whether it offers PTZ,
 * sound, detectors, MJPEG or fixed URLs. Most family tests go through IPCamAliases.AliasesEqual,
 * so a model aliased to a family member counts as that family, while a few tests compare exact
 * enum values. Many methods first look the model up in the IPCamDescriptionList; a description
 * found there decides the answer, and only models without one fall back to hard-coded family lists
 * and TelreRexServerFeatures flags for the DominationVersion. Supported and IsCamWithSound also
 * retry through the model's autonym when its own description says no. IPCamProtocol combines
 * IsHTTP and IsRTSP, and CanUseProxy is built on IPCamProtocol.
 */
using System;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.IPCamsDesc
{
    /// <summary>
    /// Holds no state; every method reads only its arguments, IPCamAliases and
    /// TelreRexServerFeatures, so calls can come in any order.
    /// </summary>
    static class IPCamModelHelper
    {
        public static IPCamDescription GetDescription(this IPCamModelType model, IPCamDescriptionList descriptionList)
        {
            // With no list the result is null rather than an indexer call; otherwise it is
            // whatever the indexer gives, which other methods here treat as null for a model the
            // list lacks.
            return descriptionList == null ? null : descriptionList[model];
        }

        /// <summary>
        /// A description decides first: its own Supported(version), or failing that the autonym's
        /// answer, found recursively with the same version and list. The per-family feature gates
        /// below run only when there is no list or no description for the model.
        /// </summary>
        public static bool Supported(this IPCamModelType model, DominationVersion version, IPCamDescriptionList descriptionList)
        {
            if (descriptionList != null)
            {
                var desc = descriptionList[model];
                if (desc != null)
                {
                    if (desc.Supported(version))
                        return true;

                    // A model with a description that rejects this version and has no autonym ends
                    // here with false and never reaches the feature gates.
                    var parentModel = IPCamAliases.GetAutonym(model);
                    return parentModel != null && Supported(parentModel.Value, version, descriptionList);
                }
            }

            // Fallback gates: each one only returns false when the server lacks the family's
            // feature, so their order does not change the result.
            if (!TelreRexServerFeatures.IPCams.Arecont(version))
            {
                if (IsArecont(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.DorderixVision892(version))
            {
                if (model == IPCamModelType.DorderixVision_892) return false;
            }

            if (!TelreRexServerFeatures.IPCams.DorderixMpx(version))
            {
                if (IsDorderixVisionMpx(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.GenericRTSP(version))
            {
                // Here the list is null or lacks the model, so IsRTSP uses its hard-coded
                // families. A model that IsSupportMJPEG reports as MJPEG-capable passes this gate
                // even without generic RTSP support.
                if (IsRTSP(model, IPCamProtocolType.RTSP, descriptionList) && !IsSupportMJPEG(model, descriptionList))
                    return false;
            }

            if (!TelreRexServerFeatures.IPCams.DYNACOLOR(version))
            {
                if (IsDynacolor(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Beward_N(version))
            {
                // RTSP is passed explicitly, so Beward N13100 and RVi IPC11 aliases are gated
                // whatever protocol the camera is configured with.
                if (IsBewardN_RTSP_Like(model, IPCamProtocolType.RTSP)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.MicroDigitalAndBrickCom(version))
            {
                if (IsMicroDigital(model) || IsBrickCom(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Panasonic_WV(version))
            {
                if (IsPanasonic_WV(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.GANZ(version))
            {
                if (IsGANZLikeCam(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.ACTi_TCM(version))
            {
                if (IsACTi(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.HUNT(version))
            {
                if (IsHUNTLikeCam(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Sunell(version))
            {
                if (IsSunellLikeCam(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Etrovision(version))
            {
                if (IsEtrovision(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Sony(version))
            {
                if (IsSony(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.NevioHD(version))
            {
                if (IsNEVIO_HD(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Surveon(version))
            {
                if (IsSurveon(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.Dahua(version))
            {
                if (IsDahua(model)) return false;
            }

            if (!TelreRexServerFeatures.IPCams.NewSamsung(version))
            {
                if (IsNewSamsung(model)) return false;
            }

            // XM recorders and encoders are gated, but their channel models (IsXMRegChannel) are
            // not checked here.
            if (IsXMReg(model) && !TelreRexServerFeatures.IPCams.XMRecorders(version))
            {
                return false;
            }

            // Deprecated models are rejected only after every feature gate has passed, and only
            // when no description was found for them.
            if (IsDepricated(model))
            {
                return false;
            }

            return true;
        }

        public static bool IsDefined(this IPCamModelType value, IPCamDescriptionList descriptionList)
        {
            // The list is consulted only for values that are not named members of the enum,
            // because of the short-circuit.
            return Enum.IsDefined(typeof(IPCamModelType), value) || descriptionList[value] != null;
        }

        public static bool IsUnknow(this IPCamModelType value)
        {
            // Three placeholder values count as unknown: the generic one, the MJPEG one and the
            // RTSP/H264 one.
            return value == IPCamModelType.Unknow || value == IPCamModelType.Неизвестная_MJpeg || value == IPCamModelType.Неизвестная_RTSP_H264;
        }

        // depricated не означает, что ее нельзя добавить или изменить! просто поиск и подбор не работают!
        public static bool IsDepricated(IPCamModelType value)
        {
            // Exact enum comparisons, not alias checks, so a model that is only an alias of a
            // listed one is not deprecated by this method.
            return value == IPCamModelType.AXIS_207 ||
                   value == IPCamModelType.AXIS_223M ||
                   value == IPCamModelType.AXIS_211M ||
                   value == IPCamModelType.AXIS_206 ||
                   value == IPCamModelType.AXIS_207MW ||
                   value == IPCamModelType.AXIS_M1011 ||

                   value == IPCamModelType.Samsung_Depricated ||
                   value == IPCamModelType.Sunell_PTZ_Depricated ||
                   value == IPCamModelType.RVi_PTZ_Depricated ||

                   value == IPCamModelType._3S_Vision ||
                   value == IPCamModelType.Beward_BD_Серия ||
                   value == IPCamModelType.Beward_N13100 ||
                   value == IPCamModelType.EverFocus_NEVIO_HD ||
                   value == IPCamModelType.EverFocus_HD_Series ||
                   value == IPCamModelType.Evidence_Dome_M2 ||
                   value == IPCamModelType.Evidence_Apix_Box ||
                   value == IPCamModelType.DorderixVision_892 ||
                   value == IPCamModelType.DorderixVision_Mpx ||
                   value == IPCamModelType.J2000_B_D_P ||
                   value == IPCamModelType.J2000_C ||
                   value == IPCamModelType.J2000_SD ||
                   value == IPCamModelType.Panasonic_WV_SP30X ||
                   value == IPCamModelType.RVi_IPC_21_31 ||
                   value == IPCamModelType.RVi_IPC11 ||
                   value == IPCamModelType.Dahua ||
                   value == IPCamModelType.Hunt ||
                   value == IPCamModelType.LTV_IP ||
                   value == IPCamModelType.Sunell ||
                   value == IPCamModelType.ACTi_TCM ||
                   value == IPCamModelType.DYNACOLOR ||
                   value == IPCamModelType.Etrovision ||
                   value == IPCamModelType.ITX ||
                   value == IPCamModelType.Samsung ||
                   value == IPCamModelType.Sony;
        }

        public static bool IsAXIS_HTTP(IPCamModelType value, IPCamProtocolType protocol)
        {
            // && binds tighter than ||, so AXIS, AXIS_PTZ and AXIS_M1011 need HTTP, while
            // AXIS_207, 223M, 211M, 206 and 207MW match for any protocol; for example AXIS_206
            // with RTSP gives true.
            return (value == IPCamModelType.AXIS || value == IPCamModelType.AXIS_PTZ) && protocol == IPCamProtocolType.HTTP ||
                   (value == IPCamModelType.AXIS_207 || value == IPCamModelType.AXIS_223M || value == IPCamModelType.AXIS_211M || 
                   value == IPCamModelType.AXIS_206  || value == IPCamModelType.AXIS_207MW) ||
                   value == IPCamModelType.AXIS_M1011 && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsPTZ_cmdClient(this IPCamModelType value)
        {
            // Exact match on AXIS_PTZ only; aliases are not included.
            return value == IPCamModelType.AXIS_PTZ;
        }

        public static bool PTZ_Enabled_Always(this IPCamModelType value)
        {
            // PTZ is forced on for the client-side AXIS PTZ model and for anything aliased to
            // J2000_SD.
            return IsPTZ_cmdClient(value) || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD); // J2000_SD чтобы не гасить MJPEG
        }

        /// <summary>
        /// Checks run in three stages: unconditional alias matches (with Dahua and RVi IPC 21/31
        /// also gated by version), then families that return their feature flag outright, then the
        /// description's IPPTZ setting for every other model.
        /// </summary>
        public static bool IsPTZ_cmdServer(this IPCamModelType value, DominationVersion version, IPCamDescriptionList descriptionList)
        {
            if (IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell_PTZ_Depricated) ||
                IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_PTZ_Depricated) ||
                IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD) ||
                (IPCamAliases.AliasesEqual(value, IPCamModelType.Dahua) && TelreRexServerFeatures.IPCams.DahuaPTZ(version)) ||
                (IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC_21_31) && TelreRexServerFeatures.IPCams.RViPTZ(version)) ||
                IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell))
                return true;

            // Each family line returns its flag even when it is false; for example a Sony camera
            // on a server without SonyPTZ gets false and its description is never read.
            if (IsDynacolor(value)) return TelreRexServerFeatures.PTZForIPCameras(version);
            if (IsPanasonic_WV(value)) return TelreRexServerFeatures.PTZForIPCameras(version);
            if (IsEtrovision(value)) return TelreRexServerFeatures.IPCams.EtrovisionPTZ(version);
            if (IsSony(value)) return TelreRexServerFeatures.IPCams.SonyPTZ(version);
            if (IsOnvif(value)) return TelreRexServerFeatures.Onvif(version);
            if(IsNewSamsung(value)) return TelreRexServerFeatures.IPCams.SamsungPTZ(version);

            // Only models outside every family above reach this lookup, and PTZ counts only when
            // IPPTZ is set and IsPTZ_On accepts its value.
            var desc = descriptionList[value];
            if(desc != null)
            {
                if(desc.IPPTZ.HasValue && IPCamMediaTypeHelper.IsPTZ_On(desc.IPPTZ.Value)) return true;
            }
            return false;
        }

        public static bool IsContinuesPTZ(this IPCamModelType value, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList[value];
            if(desc != null)
            {
                // Continuous PTZ from a description needs both PTZBehavior.ContinuesPTZ and PTZ
                // switched on in IPPTZ; a description that fails this still lets the Dynacolor
                // check below return true.
                if(desc.PTZBehavior != null && desc.PTZBehavior.ContinuesPTZ && desc.IPPTZ.HasValue && IPCamMediaTypeHelper.IsPTZ_On(desc.IPPTZ.Value)) return true;
            }
            if(IsDynacolor(value)) return true;
            return false;
        }

        public static bool IsAXIS_RTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            // Exact comparisons on three models, and the protocol must be RTSP.
            return (protocol == IPCamProtocolType.RTSP && (value == IPCamModelType.AXIS || value == IPCamModelType.AXIS_PTZ || value == IPCamModelType.AXIS_M1011));
        }

        public static bool IsAXIS(this IPCamModelType Model)
        {
            // HTTP and RTSP are passed as constants, so this is true for all eight AXIS enum
            // values whatever protocol the camera really uses; aliases are not included.
            return IsAXIS_HTTP(Model, IPCamProtocolType.HTTP) || IsAXIS_RTSP(Model, IPCamProtocolType.RTSP);
        }

        public static bool IsIQeye(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.IQ_eye_702);
        }

        public static bool IsArecont(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Arecont_Vision);
        }

        public static bool IsDorderixVisionMpx(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.DorderixVision_Mpx);
        }

        public static bool IsXMReg(this IPCamModelType value)
        {
            // The recorder and encoder models themselves, as distinct from their per-channel
            // models checked by IsXMRegChannel.
            return value == IPCamModelType.XM_Регистратор || value == IPCamModelType.XM_Encoder;
        }
        public static bool IsXMRegChannel(this IPCamModelType value)
        {
            return value == IPCamModelType.XM_Регистратор_Channel || value == IPCamModelType.XM_Encoder_Channel;
        }

        public static bool IsDahuaReg(this IPCamModelType value)
        {
            return value == IPCamModelType.DAHUA_REGISTRATOR;
        }
        public static bool IsDahuaChannel(this IPCamModelType value)
        {
            return value == IPCamModelType.DAHUA_REGISTRATOR_CHANNEL;
        }

		public static bool IsDominationDahuaEncoder(this IPCamModelType value)
		{
			return value == IPCamModelType.DominationDahuaEncoder;
		}
		public static bool IsDominationDahuaEncoderChannel(this IPCamModelType value)
		{
			return value == IPCamModelType.DominationDahuaEncoderChannel;
		}

		public static bool IsInternal(this IPCamModelType value)
        {
            // Only XM recorder and encoder channel models count as internal.
            return IsXMRegChannel(value);
        }

        public static bool IsSamsungDepricated(this IPCamModelType value)
        {
            return value == IPCamModelType.Samsung_Depricated;
        }

        public static bool IsNewSamsung(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Samsung);
        }

        public static bool IsNewSamsungHTTP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsNewSamsung(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsNewSamsungRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsNewSamsung(value) && protocol == IPCamProtocolType.RTSP;
        }

        public static bool IsDynacolor(this IPCamModelType value)
        {
            // The Dynacolor family also covers Beward BD, Evidence Apix Box and EverFocus HD, each
            // matched through aliases.
            return IPCamAliases.AliasesEqual(value, IPCamModelType.DYNACOLOR) || IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_BD_Серия) ||
                   IPCamAliases.AliasesEqual(value, IPCamModelType.Evidence_Apix_Box) || IPCamAliases.AliasesEqual(value, IPCamModelType.EverFocus_HD_Series);
        }
        public static bool IsBewardN(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_N13100);
        }

        public static bool IsBewardN_RTSP_Like(this IPCamModelType value, IPCamProtocolType protocol)
        {
            // The protocol is checked first, so any non-RTSP protocol gives false before the alias
            // lookups run.
            if(protocol != IPCamProtocolType.RTSP) return false;
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_N13100) || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC11);
        }

        public static bool IsDynacolorHTTP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsDynacolor(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsDynacolorRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsDynacolor(value) && protocol == IPCamProtocolType.RTSP;
        }

        public static bool IsMicroDigital(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.MicroDigital);
        }

        public static bool IsBrickCom(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.BrickCom);
        }

        public static bool IsPanasonic_WV(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Panasonic_WV_SP30X);
        }
        public static bool IsGANZ(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.GANZ_ZN_C);
        }

        public static bool IsITXorLTV(this IPCamModelType value)
        {
            // ITX and LTV IP are grouped together and joined with GANZ by IsGANZLikeCam.
            return IPCamAliases.AliasesEqual(value, IPCamModelType.ITX) ||
                   IPCamAliases.AliasesEqual(value, IPCamModelType.LTV_IP);
        }

        public static bool IsGANZLikeCam(this IPCamModelType value)
        {
            return IsGANZ(value) || IsITXorLTV(value);
        }

        public static bool IsACTi(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.ACTi_TCM);
        }

        public static bool IsHUNTLikeCam(this IPCamModelType value)
        {
            // The HUNT family also covers J2000 C, Evidence Dome M2 and iTech.
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Hunt) || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_C) ||
                   IPCamAliases.AliasesEqual(value, IPCamModelType.Evidence_Dome_M2) || IPCamAliases.AliasesEqual(value, IPCamModelType.iTech);
        }
        public static bool IsMicroDigitalLikeCam(this IPCamModelType value)
        {
            // Groups MicroDigital with BrickCom and Panasonic WV; IsURLFixed uses this group.
            return IsMicroDigital(value) || IsBrickCom(value) || IsPanasonic_WV(value);
        }
        public static bool IsSunellLikeCam(this IPCamModelType value)
        {
            // The Sunell family also covers RVi IPC 21/31, the RVi and Sunell deprecated PTZ
            // models and the J2000 B/D/P and SD models.
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell) || IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell_PTZ_Depricated) ||
                   IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC_21_31) || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_PTZ_Depricated) ||
                   IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_B_D_P) || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD);
        }

        public static bool IsEtrovision(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Etrovision);
        }

        public static bool IsEtrovisionRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsEtrovision(value) && protocol == IPCamProtocolType.RTSP;
        }

        public static bool IsEtrovisionHTTP(IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsEtrovision(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsSony(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Sony);
        }

        public static bool IsNEVIO_HD(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.EverFocus_NEVIO_HD);
        }

        public static bool IsSurveon(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Surveon);
        }

        public static bool IsS3Vision(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType._3S_Vision);
        }

        public static bool IsDahua(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Dahua);
        }

        public static bool IsOnvif(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Onvif);
        }

        public static bool IsRTSP(IPCamModelType value, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            // A null list is allowed here and is treated the same as a model without a
            // description.
            var desc = descriptionList != null ? descriptionList[value] : null;
            // A description with a MediaType decides alone: Adam media types are never RTSP, and
            // any other type is RTSP exactly when the configured protocol is RTSP.
            if (desc != null && desc.MediaType != null)
            {
                if (IPCamMediaTypeHelper.IsAdam(desc.MediaType.Value)) return false;
                return protocol == IPCamProtocolType.RTSP;
            }
            // Without a description, most families count as RTSP for any protocol; only AXIS,
            // Dynacolor, Beward N-like, Etrovision and new Samsung also need RTSP. For example,
            // Sony with HTTP gives true here.
            return (value == IPCamModelType.Неизвестная_RTSP_H264 ||
                    IsOnvif(value) ||
                    IsAXIS_RTSP(value, protocol) ||
                    (IsDynacolor(value) && protocol == IPCamProtocolType.RTSP) ||
                    IsDorderixVisionMpx(value) ||
                    IsBewardN_RTSP_Like(value, protocol) ||
                    IsMicroDigital(value) ||
                    IsBrickCom(value) ||
                    IsPanasonic_WV(value) ||
                    IsGANZLikeCam(value) ||
                    IsACTi(value) ||
                    IsHUNTLikeCam(value) ||
                    IsSunellLikeCam(value) ||
                    IsEtrovisionRTSP(value, protocol) ||
                    IsSony(value) ||
                    IsNEVIO_HD(value) ||
                    IsSurveon(value) ||
                    IsS3Vision(value) ||
                    IsDahua(value) ||
                    IsNewSamsungRTSP(value, protocol));
        }

        public static bool IsRTSPWithDetector(IPCamModelType value, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[value] : null;
            if (desc != null && desc.MediaType != null)
            {
                // Only a detector media type makes the description decisive; a non-detector
                // MediaType falls through to the family list below, which can still give true.
                if (IPCamMediaTypeHelper.IsDetector(desc.MediaType.Value)) return protocol == IPCamProtocolType.RTSP;
            }

            // The same families as IsRTSP, but without the unknown RTSP placeholder and ONVIF.
            return (IsAXIS_RTSP(value, protocol) ||
                    (IsDynacolor(value) && protocol == IPCamProtocolType.RTSP) ||
                    IsDorderixVisionMpx(value) ||
                    IsBewardN_RTSP_Like(value, protocol) ||
                    IsMicroDigital(value) ||
                    IsBrickCom(value) ||
                    IsPanasonic_WV(value) ||
                    IsGANZLikeCam(value) ||
                    IsACTi(value) ||
                    IsHUNTLikeCam(value) ||
                    IsSunellLikeCam(value) ||
                    IsEtrovisionRTSP(value, protocol) ||
                    IsSony(value) ||
                    IsNEVIO_HD(value) ||
                    IsSurveon(value) ||
                    IsS3Vision(value) ||
                    IsDahua(value) ||
                    IsNewSamsungRTSP(value, protocol));
        }

        public static bool IsHTTP(IPCamModelType value, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[value] : null;
            // A description carrying MediaTypeMJPEG decides purely by the configured protocol,
            // whatever the media type is.
            if (desc != null && desc.MediaTypeMJPEG != null)
            {
                return protocol == IPCamProtocolType.HTTP;
            }

            // Without a description, the two unknown placeholders, the deprecated Samsung and
            // IQeye are HTTP for any protocol, and the older AXIS models are too through
            // IsAXIS_HTTP.
            return (value == IPCamModelType.Unknow ||
                    value == IPCamModelType.Неизвестная_MJpeg ||
                    IsDynacolorHTTP(value, protocol) ||
                    IsAXIS_HTTP(value, protocol) ||
                    IsSamsungDepricated(value) ||
                    IsIQeye(value) ||
                    (IsBewardN(value) && protocol == IPCamProtocolType.HTTP) ||
                    IsEtrovisionHTTP(value, protocol));
        }

        public static bool IsHTTPWithDetector(IPCamModelType value, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[value] : null;
            if (desc != null && desc.MediaTypeMJPEG != null)
            {
                // As in IsRTSPWithDetector, a non-detector MJPEG media type falls through to the
                // family list instead of giving false.
                if (IPCamMediaTypeHelper.IsDetector(desc.MediaTypeMJPEG.Value)) return protocol == IPCamProtocolType.HTTP;
            }

            return (IsDynacolorHTTP(value, protocol) ||
                    IsAXIS_HTTP(value, protocol) ||
                    IsSamsungDepricated(value) ||
                    IsIQeye(value) ||
                    (IsBewardN(value) && protocol == IPCamProtocolType.HTTP) ||
                    IsEtrovisionHTTP(value, protocol));
        }

        public static bool IsCamWithSound(IPCamModelType value, DominationVersion version, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            // A description's IsCamWithSound flag wins; otherwise the autonym is checked
            // recursively, and a model with a description but no autonym gets false without
            // reaching the checks below.
            var desc = descriptionList[value];
            if (desc != null)
            {
                if (desc.IsCamWithSound) return true;
                var parentModel = IPCamAliases.GetAutonym(value);
                return parentModel != null && IsCamWithSound(parentModel.Value, version, protocol, descriptionList);
            }

            // This must run before IsAXIS_HTTP, which matches AXIS_206 for any protocol and would
            // otherwise give it the AxisAudio flag.
            if (value == IPCamModelType.AXIS_206 || value == IPCamModelType.AXIS_M1011) return false; // у них есть но не работает
            if (IsAXIS_HTTP(value, protocol)) return TelreRexServerFeatures.IPCams.AxisAudio(version);
            // AXIS and AXIS_PTZ reach this line only with a non-HTTP protocol, since the HTTP case
            // was returned above, and they get sound unconditionally.
            if (value == IPCamModelType.AXIS || value == IPCamModelType.AXIS_PTZ) return true;
            if (value == IPCamModelType.DorderixVision_892) return TelreRexServerFeatures.IPCams.DorderixVision892(version);

            // по умолчанию для RTSP_H264 включаем!
            return protocol == IPCamProtocolType.RTSP && TelreRexServerFeatures.IPCams.AudioOnGenericRTSP(version);
        }

        public static bool IsCamH264(IPCamMediaType mediaType, IPCameraStreamType streamType, IPCamModelType model, ICameraModelDescriptions descriptionList)
        {
            // DORDERIX_VISION_DET_AUDIO always counts as H.264, Arecont only when the stream type
            // is H264, and every other media type is judged by IPCamMediaTypeHelper.IsRTSP_H264.
            return mediaType == IPCamMediaType.DORDERIX_VISION_DET_AUDIO ||
                   (mediaType == IPCamMediaType.Arecont_Vision && streamType == IPCameraStreamType.H264) ||
                    IPCamMediaTypeHelper.IsRTSP_H264(mediaType, model, descriptionList);
        }

        /// <summary>
        /// HTTP is tested before RTSP, so a model matching both is reported as HTTP. DorderixVision_892
        /// and Arecont get their own protocols only when neither matches.
        /// </summary>
        public static IPCamProtocolType IPCamProtocol(IPCamModelType value, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            // A description with MediaTypeMJPEG and protocol RTSP fails IsHTTP, so if it also has
            // a non-Adam MediaType it resolves to RTSP on the next line.
            if (IsHTTP(value, protocol, descriptionList)) return IPCamProtocolType.HTTP;
            if (IsRTSP(value, protocol, descriptionList)) return IPCamProtocolType.RTSP;
            // DorderixVision_892 is matched exactly, while Arecont is matched through aliases.
            if (value == IPCamModelType.DorderixVision_892) return IPCamProtocolType.DorderixVision;
            if (IPCamAliases.AliasesEqual(value, IPCamModelType.Arecont_Vision)) return IPCamProtocolType.Arecont;
            return IPCamProtocolType.Unknow;
        }

        public static bool IsDetector(IPCamMediaType mediaType)
        {
            // A plain membership test over media types; it does not consult descriptions or the
            // server version.
            return  mediaType == IPCamMediaType.AXIS_DET ||
                    mediaType == IPCamMediaType.AXIS_DET_AUDIO ||
                    mediaType == IPCamMediaType.DORDERIX_VISION_DET_AUDIO ||
                    mediaType == IPCamMediaType.RTSP_H264_AXIS_DET ||
                    mediaType == IPCamMediaType.SAMSUNG_MJPEG_DET ||
                    mediaType == IPCamMediaType.RTSP_H264_Dynacolor_DET ||
                    mediaType == IPCamMediaType.Dynacolor_mgpeg_DET ||
                    mediaType == IPCamMediaType.RTSP_DORDERIX_VISION_MPX_DET ||
                    mediaType == IPCamMediaType.BewardN_H264_DET_AUDIO ||
                    mediaType == IPCamMediaType.MicroDigital_H264_DET_AUDIO ||
                    mediaType == IPCamMediaType.BrickCom_DET_AUDIO ||
                    mediaType == IPCamMediaType.Panas_WV_DET_AUDIO ||
                    mediaType == IPCamMediaType.ACTi_TCM_DET_AUDIO ||
                    mediaType == IPCamMediaType.HUNT_DET_AUDIO ||
                    mediaType == IPCamMediaType.HUNT_DET_AUDIO_GPIO ||
                    mediaType == IPCamMediaType.Sunell_DET_AUDIO ||
                    mediaType == IPCamMediaType.Etrovision_DET_AUDIO ||
                    mediaType == IPCamMediaType.Sony_DET_AUDIO ||
                    mediaType == IPCamMediaType.NEVIOHD_DET_AUDIO ||
                    mediaType == IPCamMediaType.Dahua_DET_AUDIO ||
                    mediaType == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO ||
                    mediaType == IPCamMediaType.SAMSUNG_RTSP_ANALITICS;
        }

        public static bool CanUseProxy(IPCamModelType model, IPCamProtocolType protocol, IPCamDescriptionList descriptionList)
        {
            // Proxy use follows the resolved protocol; for example AXIS_206 with RTSP and no
            // description resolves to HTTP through IsAXIS_HTTP, so a proxy is allowed.
            return IPCamProtocol(model, protocol, descriptionList) == IPCamProtocolType.HTTP;
        }

        public static bool IsURLFixed(this IPCamModelType model, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[model] : null;
            // A description's UrlFixed wins, even when it is false for a model in one of the
            // families below.
            if (desc != null) return desc.UrlFixed;

            return // в xml урлы идет подстановка менее очевидная
                   IsAXIS(model) || IsIQeye(model) || IsArecont(model) || IsSamsungDepricated(model) ||
                   model == IPCamModelType.DorderixVision_892 || IsDorderixVisionMpx(model) || IsDynacolor(model) ||
                   IsMicroDigitalLikeCam(model) || IsGANZ(model) || IsACTi(model) || IsEtrovision(model) ||
                   IsSony(model)  || IsNEVIO_HD(model) || IsSurveon(model) || IsS3Vision(model) || IsDahua(model) || 
                   IsSunellLikeCam(model) || IsNewSamsung(model);
        }

        public static bool SupportUrl2(this IPCamModelType model, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[model] : null;
            // With a description, the result is true only if URL2 is set; a missing list or
            // description gives true.
            return desc == null || desc.URL2 != null; // если desc не нашли, то для старых версий сервера оставим так, как есть
        }

        public static bool IsDetectorNotifycationFixed(IPCamModelType model)
        {
            // Only the 3S Vision family has fixed detector notification.
            return IsS3Vision(model);
        }

        public static bool IsSupportMJPEG(this IPCamModelType model, IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList != null ? descriptionList[model] : null;
            // A description without UrlMJPEG falls through to the hard-coded families instead of
            // giving false; Supported uses this test to exempt MJPEG-capable models from its
            // generic RTSP gate.
            if (desc != null && desc.UrlMJPEG != null) return true;

            return IsAXIS_RTSP(model, IPCamProtocolType.RTSP) || IsDynacolorRTSP(model, IPCamProtocolType.RTSP) || IsBewardN(model) || IsEtrovision(model) || IsNewSamsung(model);
        }
    }
}
