/*
 * Answers, feature by feature, whether a server version supports something by comparing it against
 * fixed thresholds. Most checks go through IsNewer, which compares major, minor, build and
 * revision in that order and lets an exact match pass. A few first use the Branch checks to pick a
 * separate threshold for versions on the 1.7 or 1.8 line. Bugs holds inverted checks that are true
 * below a threshold, and IPCams holds per-camera gates. Nvr has its own comparison that ignores
 * the major number. The versions seen here are already translated by DominationVersion, so a
 * 64-bit odd minor is checked as the even minor below it.
 */
namespace TelreRex
{
    /// <summary>
    /// Feature checks for version-3 servers; IsNvr tells whether a version belongs here, and the
    /// threshold checks never look at the major number.
    /// </summary>
    internal static class Nvr
    {
        /// <summary>
        /// Only minor, build and revision are compared, in that order; major is ignored, so 3.1.0
        /// passes a check for 3.0.6.
        /// </summary>
        public static bool IsNvrNewerThan(this DominationVersion version, 
                                          int major, int minor, int build, int revision = 0)
        {
            // A null version passes no check here.
            if (version is null)
                return false;

            if (version.Minor != minor)
                return version.Minor > minor;
            if (version.Build != build)
                return version.Build > build;
            return version.Revision >= revision; 
        }
        
        public static bool IsNvr(DominationVersion version)
        {
            // Only the major number decides: any 3.x version counts, whatever its minor, build or
            // revision.
            return version.Major == 3;
        }
        
        public static bool IsNvrWithArchive(DominationVersion version)
        {
            // Passes from x.0.6.0 on with any major, so pair it with IsNvr when the major is not
            // known to be 3.
            return version.IsNvrNewerThan(3, 0, 6, 0);
        }

        public static bool ComPortDevices(DominationVersion version)
        {
            return version.IsNvrNewerThan(3, 0, 6, 0);
        }

        public static bool Max32Cams(DominationVersion version)
        {
            return version.IsNvrNewerThan(3, 2, 0, 0);
        }

        public static int ItemRecordVersion(DominationVersion version)
        {
            // Returns 3 for every version, without looking at it.
            return 3;
        }
    }

    /// <summary>
    ///  Contains Domination server features supported by version
    /// </summary>
    public static class TelreRexServerFeatures
    {
        /// <summary>
        /// Is caller version newer then provided one
        /// </summary>
        private static bool IsNewer(this DominationVersion version, 
                                    int major, int minor, int build, int revision = 0)
        {
            // A null version is never newer, so the plain feature checks return false for null and
            // the negated ones, such as IsFullFrameSubscriptionRequired, return true.
            if (version is null)
                return false;
            
            // major
            if (version.Major > major)
                return true;
            if (version.Major < major)
                return false;
            
            // minor
            if (version.Minor > minor)
                return true;
            if (version.Minor < minor)
                return false;

            // build
            var all = (version.Build < 0) ? 0 : version.Build;
            if (all > build)
                return true;
            if (all < build)
                return false;

            // revision
            var rev = (version.Revision < 0) ? 0 : version.Revision;
            // Ties pass: a version equal to the threshold in all four parts returns true.
            if (rev >= revision)
                return true;
            
            return false;
        }
        
        /// <summary>
        /// The Branch checks match on major and minor only and dereference the version, so unlike
        /// IsNewer they throw for null; every method here that starts with one throws for null too.
        /// </summary>
        internal static bool Branch16(DominationVersion version)
        {
            return version.Major == 1 && version.Minor == 6;
        }
        internal static bool Branch17(DominationVersion version)
        {
            return version.Major == 1 && version.Minor == 7;
        }
        internal static bool Branch18(DominationVersion version)
        {
            return version.Major == 1 && version.Minor == 8;
        }

        internal static bool Branch19(DominationVersion version)
        {
            return version.Major == 1 && version.Minor == 9;
        }

        internal static bool Branch2x(DominationVersion version)
        {
            return version.Major == 2;
        }
        
        internal static int ItemRecordVersion(DominationVersion version)
        {
            // Picks the newest record format the version supports: 1.2.3 and later give 3, 1.1.0
            // up to below 1.2.3 give 2, and older versions and null give 1.
            if (version.IsNewer(1, 2, 3))  
            {
                return 3;
            }
            if (version.IsNewer(1, 1, 0))  
            {
                return 2;
            }
            return 1;
        }

        public static bool IPCamGPIO(DominationVersion version)
        {
            if (Branch18(version))
            {
                return version.IsNewer(1, 8, 2, 3);
            }

            if (Branch17(version))
            {
                return version.IsNewer(1, 7, 4, 25);
            }
            
            return version.IsNewer(1, 6, 9, 25);
        }
        public static bool RtspOverTcp(DominationVersion version)
        {
            if (Branch18(version))
            {
                return version.IsNewer(1, 8, 8, 0);
            }

            if (Branch17(version))
            {
                return version.IsNewer(1, 7, 5, 0);
            }
            
            return version.IsNewer(1, 6, 10, 0);
        }

        /// <summary>
        /// Declared as an extension method, so callers can also write version.PTZ(); the same holds
        /// for the other members declared with this.
        /// </summary>
        public static bool PTZ(this DominationVersion version)
        {
            return version.IsNewer(1, 0, 1, 0);
        }

        public static bool AlarmSignal(DominationVersion version)
        {
            return version.IsNewer(1, 0, 6, 0);
        }

        public static bool PTZ2(this DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }

        public static bool Macros(DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }

        public static bool ExportMode1(DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }

        public static bool MotionGraph(DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }
        
        public static bool ComPortDevices(DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }

        public static bool DetectionZones(DominationVersion version)
        {
            return version.IsNewer(1, 1, 0, 0);
        }

        public static bool SecurityPolicy(DominationVersion version)
        {
            return version.IsNewer(1, 1, 1, 0);
        }

        public static bool Player(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool StorageFlush(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool PortChange(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool SoundVolume(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool RaiseAlarmOnCamera(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool PreRecording(DominationVersion version)
        {
            return version.IsNewer(1, 2, 0, 0);
        }

        public static bool SATA(DominationVersion version)
        {
            return version.IsNewer(1, 2, 3, 0);
        }

        public static bool ExportMode2(DominationVersion version)
        {
            return version.IsNewer(1, 3, 0, 0);   
        }

        public static bool IPCameras(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);   
        }

        public static bool ExtendedDriveInfo(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);
        }

        public static bool PortableDrive(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0) && !version.IsNewer(1, 8, 0, 0);
        }

        public static bool NetworkAdapter2(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);
        }

        public static bool SmartCardService(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);
        }

        public static bool PTZ3(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);
        }

        public static bool SignalLost(DominationVersion version)
        {
            return version.IsNewer(1, 4, 0, 0);
        }

        public static bool SMART(DominationVersion version)
        {
            return version.IsNewer(1, 4, 4, 0);
        }

        public static bool PortableDriveMoreThanDay(DominationVersion version)
        {
            return version.IsNewer(1, 4, 7, 0);
        }

        public static bool PrivacyZone(DominationVersion version)
        {
            return version.IsNewer(1, 5, 8, 0);
        }

        public static bool IsFullFrameSubscriptionRequired(DominationVersion version)
        {
            return !version.IsNewer(1, 6, 0, 0);
        }

        public static bool AnalogChannelToIPConversion(DominationVersion version)
        {
            return version.IsNewer(1, 6, 0, 0);
        }

        public static bool PTZForIPCameras(DominationVersion version)
        {
            return version.IsNewer(1, 6, 2, 0);
        }

        public static bool URL2(DominationVersion version)
        {
            return version.IsNewer(1, 6, 5, 0);
        }

        public static bool DetectorNotification(DominationVersion version)
        {
            return version.IsNewer(1, 6, 5, 0);
        }

        public static int MaxCams(this DominationVersion version)
        {
            if (!version.IsNewer(1, 8, 0))
            {
                return 16;
            }   
            return !version.IsNewer(1, 9, 1, 0) ? 32 : 128;
        }

        public static bool MDR(DominationVersion version)
        {
            return version.IsNewer(1, 8, 0, 0);
        }

        public static bool ManyDeltaMode(DominationVersion version)
        {
            return version.IsNewer(1, 8, 2, 0);
        }

        public static bool Onvif(DominationVersion version)
        {
            return Onvif1(version) || Onvif2(version);
        }

        public static bool Onvif1(DominationVersion version)
        {
            return version.IsNewer(1, 8, 4, 4) && !version.IsNewer(1, 8, 4, 8);
        }
        
        public static bool Onvif2(DominationVersion version)
        {
            return version.IsNewer(1, 8, 4, 8);
        }

        public static bool HddHotExchange(DominationVersion version)
        {
            return version.IsNewer(1, 8, 4, 5);
        }

        public static bool VideoAnalitics(DominationVersion version)
        {
            return version.IsNewer(1, 8, 4, 6);
        }

        public static bool ConnectedClientsList(DominationVersion version)
        {
            return version.IsNewer(1, 8, 4, 7);
        }

        public static bool ManyDeltaModeWithURL2(DominationVersion version)
        {
            return version.IsNewer(1, 8, 5, 0);
        }

        public static bool EthernetSpeedStatistic(DominationVersion version)
        {
            return version.IsNewer(1, 8, 5, 0);
        }

        public static bool UserMessages(DominationVersion version)
        {
            return version.IsNewer(1, 8, 7, 0);
        }

        public static bool TxLimit(DominationVersion version)
        {
            return version.IsNewer(1, 8, 7, 2);
        }

        public static bool FirmwareUpdate(DominationVersion version)
        {
            return version.IsNewer(1, 8, 9, 0);   
        }

        public static bool SNMP(DominationVersion version)
        {
            return version.IsNewer(1, 8, 9, 4);
        }

        public static bool VideoAnalyticsForestalling(DominationVersion version)
        {
            return version.IsNewer(1, 8, 9, 5);
        }

        public static bool Tunnel(DominationVersion version)
        {
            return version.IsNewer(1, 8, 9, 6);
        }

        static public bool CanOnvifPtzThroughtIPPTZ(DominationVersion version)
        {
            return version.IsNewer(2, 0, 0, 5);
        }

        public static bool IsLicenseUpdateSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 1);
        }
        
        public static bool Is64Bit(DominationVersion version)
        {
            // Unlike the threshold checks, this reads the version directly, so it throws for null.
            return version.Is64Bit;
        }

        public static bool IsIpPtzPresetsSupported(this DominationVersion version)
        {
            return version.IsNewer(2, 0, 1);
        }

        public static bool IsFlushStorageProtected(DominationVersion version)
        {
            return version.IsNewer(2, 0, 1);
        }
	
        public static bool IsOnvifEventsUrlIgnored(DominationVersion version)
        {
            return version.IsNewer(2, 0, 0, 5);
        }

        public static bool IsOnvifRelayMediaTypeSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 1, 2);
        }

        public static bool IsMacInfoSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 2, 1);
        }

        public static bool IsSaveAudioSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 2, 4);
        }

        public static bool IsArchiveEncryptionSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 2, 6);
        }

        public static bool IsDiscoveredOnvifCamerasSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 2) && version.Is64Bit;
        }

        public static bool IsRestartRequiredInCaseCamerasAdaptersChanging(DominationVersion version)
        {
            return !version.IsNewer(2, 0, 2, 7);
        }

        public static bool IsTVTInterComSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 3, 2);
        }

        public static bool IsOnvifPTZTourSupported(this DominationVersion version)
        {
            return version.IsNewer(2, 0, 3, 4);
        }

        public static bool IsVideoDeviceObsoleted(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 2);
        }
        
        public static bool IsDHCPSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 2);
        }
        
        public static bool IsEthSettingResetRequired(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 2);
        }

        public static bool IsMaxFrameSizeActual(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 2);
        }

        public static bool IsRaySharpAudioBackChannelSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 4);
        }
        
        public static bool IsRtspBackAudioSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 4);
        }

        public static bool IsGatewaysOnSecondaryAdaptersSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 4);
        }

        public static bool IsAlarmMaskSupported(this DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 4);
        }

        public static bool IsAuthServerSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 6);
        }

        public static bool IsIpPtzRemoveCurrentPositionSupported(this DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 6);
        }

        public static bool IsUserActionSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 4, 8);
        }

        public static bool IsIntegrationSettingsSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 2);
        }

        public static bool IsRtspPortSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 3);
        }

        public static bool IsDisableWebInterfaceSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 11);
        }

        public static bool IsExcludeSubnetsSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 11);
        }

        public static bool IsNATSettingsSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 8);
        }

        public static bool StreamCodecTypeSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 10);
        }

        public static bool IsMjpegOverRtspSupported(DominationVersion version)
        {
            return version.IsNewer(2, 0, 6, 10);
        }

        /// <summary>
        /// Each check here is the negation of a threshold and is true for versions below it and for
        /// null, except RemoveUser, whose branch tests throw for null.
        /// </summary>
        internal static class Bugs
        {
            public static bool Timegap(DominationVersion version)
            {
                return !version.IsNewer(1,6,5,0);
            }
            public static bool RemoveUser(DominationVersion version)
            {
                if (Branch18(version))
                {
                    return !version.IsNewer(1, 8, 4, 2);
                }

                if (Branch17(version))
                {
                    return !version.IsNewer(1,7,4,10);
                }
                return !version.IsNewer(1,6,9,5);
            }
            public static bool PlayerJumpPlay(DominationVersion version)
            {
                // True for every version below 1.9.0, including all 1.8 releases.
                return !version.IsNewer(1, 9, 0);
            }
            public static bool PlayerDoubleJumpPlay(DominationVersion version)
            {
                // True below 2.0.1, which after translation also covers 64-bit 2.1.0.x builds.
                return !version.IsNewer(2, 0, 1);
            }
            public static bool UsersWrongIndexes(DominationVersion version)
            {
                return !version.IsNewer(2, 0, 1, 2);
            }
        }

        /// <summary>
        /// Support gates keyed by camera family. Each is a plain threshold up to XMRecorders; every
        /// gate from EtrovisionPTZ on picks its threshold per branch like IPCamGPIO.
        /// </summary>
        internal static class IPCams
        {
            public static bool Arecont(DominationVersion version)
            {
                return version.IsNewer(1, 4, 7, 0);
            }
            public static bool AxisAudio(DominationVersion version)
            {
                return version.IsNewer(1, 4, 8, 0);
            }
            public static bool DorderixVision892(DominationVersion version)
            {
                return version.IsNewer(1, 5, 2, 0);
            }
            public static bool ArecontH264(DominationVersion version)
            {
                return version.IsNewer(1, 5, 2, 0);
            }
            public static bool Samsung(DominationVersion version)
            {
                return version.IsNewer(1, 5, 3, 0);
            }
            public static bool GenericRTSP(DominationVersion version)
            {
                return version.IsNewer(1, 5, 5, 0);
            }
            public static bool DYNACOLOR(DominationVersion version)
            {
                return version.IsNewer(1, 5, 6, 0);
            }
            public static bool DorderixMpx(DominationVersion version)
            {
                return version.IsNewer(1, 5, 6, 0);
            }
            public static bool AudioOnGenericRTSP(DominationVersion version)
            {
                return version.IsNewer(1, 5, 6, 0);
            }
            public static bool Beward_N(DominationVersion version)
            {
                return version.IsNewer(1, 5, 7, 0);
            }            
            public static bool MicroDigitalAndBrickCom(DominationVersion version)
            {
                return version.IsNewer(1, 5, 8, 0);
            }
            public static bool Panasonic_WV(DominationVersion version)
            {
                return version.IsNewer(1, 5, 8, 0);
            }
            public static bool GANZ(DominationVersion version)
            {
                return version.IsNewer(1, 6, 1, 0);
            }
            public static bool ACTi_TCM(DominationVersion version)
            {
                return version.IsNewer(1, 6, 1, 0);
            }
            public static bool HUNT(DominationVersion version)
            {
                return version.IsNewer(1, 6, 2, 0);
            }
            public static bool Sunell(DominationVersion version)
            {
                return version.IsNewer(1, 6, 2, 0);
            }
            public static bool Etrovision(DominationVersion version)
            {
                return version.IsNewer(1, 6, 2, 0);
            }
            public static bool Sony(DominationVersion version)
            {
                return version.IsNewer(1, 6, 2, 0);
            }
            public static bool GovLengthOnArecont(DominationVersion version)
            {
                return version.IsNewer(1, 6, 3, 0);
            }
            public static bool NevioHD(DominationVersion version)
            {
                return version.IsNewer(1, 6, 4, 0);
            }
            public static bool Surveon(DominationVersion version)
            {
                return version.IsNewer(1, 6, 5, 0);
            }
            public static bool Dahua(DominationVersion version)
            {
                return version.IsNewer(1, 6, 6, 6);
            }
            public static bool DahuaNew(DominationVersion version)
            {
                return version.IsNewer(1, 7, 0);
            }            
            public static bool NewSamsung(DominationVersion version)
            {
                return version.IsNewer(1, 6, 6, 7);
            }
            public static bool XMRecorders(DominationVersion version)
            {
                return version.IsNewer(1, 8, 4, 5);
            }
            public static bool EtrovisionPTZ(DominationVersion version)
            {
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 1, 0);
                }

                return version.IsNewer(1, 6, 7, 0);
            }
            public static bool SonyPTZ(DominationVersion version)
            {
                if (Branch17(version))
                {
                    // SonyPTZ, DahuaPTZ, RViPTZ, Beward_N_MJPEG and SamsungPTZ follow the
                    // EtrovisionPTZ pattern, each with its own two thresholds.
                    return version.IsNewer(1, 7, 2, 5);
                }
                
                return version.IsNewer(1, 6, 7, 7);
            }
            public static bool DahuaPTZ(DominationVersion version)
            {
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 2, 0);
                }
                
                return version.IsNewer(1, 6, 7, 3);
            }
            public static bool RViPTZ(DominationVersion version)
            {
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 2, 0);
                }
                
                return version.IsNewer(1, 6, 7, 3);
            }
            public static bool Beward_N_MJPEG(DominationVersion version)
            {
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 2, 8);
                }
                return version.IsNewer(1, 6, 8, 0);
            }

            public static bool SamsungPTZ(DominationVersion version)
            {
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 2, 9);
                }
                return version.IsNewer(1, 6, 8, 1);
            }
            public static bool NewSunnelCamsAPI(DominationVersion version)
            {
                if (Branch18(version))
                {
                    return version.IsNewer(1, 8, 6, 7);
                }
                if (Branch17(version))
                {
                    return version.IsNewer(1, 7, 4, 20);
                }
                return version.IsNewer(1, 6, 9, 20);
            }
        }
    }
}
