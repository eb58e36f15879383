/*
 * Loads camera model descriptions from an XML description file, either embedded in the assembly or
 * found in a directory on disk, and turns each cam entry into an IPCamDescription whose index is
 * shifted by IPCamDescriptionList.IPCamIndexOffset. Each loader deserializes the file with
 * XmlSerializer and builds descriptions through CreateIPCamDescription, which first fills gaps
 * from autonym entries and registers aliases. The two CameraModelDescriptions loaders also check
 * the version, then ProcessAutonyms copies data between finished descriptions.
 * BuildTranslationTable then maps old model indexes to new ones. Aliases live in the shared
 * IPCamAliases state, so descriptions must be created before ProcessAutonyms runs, and most
 * failures go to the optional reporter and yield empty results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using JetBrains.Annotations;

namespace TelreRex.IPCamsDesc
{
    internal class IPCamDescriptionsReader
    {
        /// <summary>
        /// Name of the description file looked for inside the directory passed to Read.
        /// </summary>
        private const string FileName = "ipcams.desc";
        /// <summary>
        /// LoadFromResources and Read(path) require the ipcams root's ver attribute to equal this;
        /// any other or non-numeric value makes them return empty descriptions.
        /// </summary>
        private const int Ver = 5;

        /// <summary>
        /// Reads the description file embedded as a manifest resource. A missing resource, a
        /// deserialization error or a version mismatch is reported and returns an empty
        /// CameraModelDescriptions instead of null.
        /// </summary>
        [NotNull]
        public static CameraModelDescriptions LoadFromResources(
            [CanBeNull] IErrorsReporter reporter)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceStreamName = "TelreRex.IPCamsDesc.ipcams.desc";
            Domination.AutoGen.ipcams ipCams;
            using (var stream = assembly.GetManifestResourceStream(resourceStreamName))
            {
                if (stream == null)
                {
                    reporter?.FileNotFound("resources://" + resourceStreamName);
                    return new CameraModelDescriptions();
                }

                try
                {
                    var xmlSerializer = new XmlSerializer(typeof(Domination.AutoGen.ipcams));
                    using (var xmlReader = XmlReader.Create(stream))
                        ipCams = (Domination.AutoGen.ipcams)xmlSerializer.Deserialize(xmlReader);
                }
                catch (Exception exception)
                {
                    reporter?.FileReadError(resourceStreamName, exception);
                    return new CameraModelDescriptions();
                }
            }

            // Here the version is checked only after full deserialization. If ver is not a number,
            // TryParse leaves it at 0 and 0 is what the reporter receives.
            if (!int.TryParse(ipCams.ver, out var ver) || ver != Ver)
            {
                reporter?.CheckVersionError(ver, Ver);
                return new CameraModelDescriptions();
            }

            // Flattens every brand's cam entries into one array; entries that
            // CreateIPCamDescription rejects come back null and are dropped, so the array can be
            // shorter than the number of cam elements.
            var descList = ipCams.models
                .SelectMany(brand =>
                    brand.cam.Select(camDesc =>
                        CreateIPCamDescription(ipCams, camDesc, brand.Название, reporter)))
                .Where(item => item != null).ToArray();
            // Runs only after all descriptions exist, because an alias target may appear later in
            // the list than the alias.
            ProcessAutonyms(descList);
            var translationTable = BuildTranslationTable(ipCams.OldModels, descList, reporter);
            return new CameraModelDescriptions(descList, translationTable);
        }

        /// <summary>
        /// path is a directory and the file name is appended to it. The version attribute is
        /// checked with a lightweight reader before the full deserialization is attempted.
        /// </summary>
        [NotNull]
        public static CameraModelDescriptions Read([NotNull] string path, [CanBeNull] IErrorsReporter reporter)
        {
            path = Path.Combine(path, FileName);
            if (!File.Exists(path))
            {
                reporter?.FileNotFound(path);
                return new CameraModelDescriptions();
            }

            if (!CheckVersion(path, reporter))
                return new CameraModelDescriptions();

            Domination.AutoGen.ipcams ipCams;
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(Domination.AutoGen.ipcams));
                using (var xmlReader = XmlReader.Create(path))
                    ipCams = (Domination.AutoGen.ipcams)xmlSerializer.Deserialize(xmlReader);
            }
            catch (Exception exception)
            {
                reporter?.FileReadError(path, exception);
                return new CameraModelDescriptions();
            }

            var descList = ipCams.models
                .SelectMany(brand => brand.cam.Select(camDesc =>
                    CreateIPCamDescription(ipCams, camDesc, brand.Название, reporter)))
                .Where(item => item != null).ToArray();
            ProcessAutonyms(descList);
            var translationTable = BuildTranslationTable(ipCams.OldModels, descList, reporter);
            return new CameraModelDescriptions(descList, translationTable);
        }

        /// <summary>
        /// Maps old model indexes to new description indexes. A rule with NewIndex gets the same
        /// offset as description indexes, e.g. NewIndex "7" gives 7 + IPCamIndexOffset, while
        /// OldIndex is stored as parsed. A rule without NewIndex is resolved by matching Brand and
        /// Model against the built descriptions, whose Index already includes the offset.
        /// Unparsable or unresolved rules are reported and skipped, and a repeated OldIndex keeps
        /// the last rule.
        /// </summary>
        [NotNull]
        private static Dictionary<int, int> BuildTranslationTable(
            Domination.AutoGen.ipcamsTranslation[] oldModels,
            [NotNull] IReadOnlyList<IPCamDescription> descList,
            [CanBeNull] IErrorsReporter reporter)
        {
            var dict = new Dictionary<int, int>();
            foreach (var translation in oldModels)
            {
                try
                {
                    var oldIndex = int.Parse(translation.OldIndex);
                    int newIndex;
                    if (string.IsNullOrEmpty(translation.NewIndex))
                    {
                        var newDesc = descList.FirstOrDefault(desc =>
                            desc.Brand == translation.Brand && desc.Name == translation.Model);
                        if (newDesc == null)
                        {
                            if (reporter != null)
                                reporter.FindModelError(translation.Brand, translation.Model);
                            continue;
                        }

                        newIndex = newDesc.Index;
                    }
                    else
                    {
                        newIndex = int.Parse(translation.NewIndex) + IPCamDescriptionList.IPCamIndexOffset;
                    }

                    dict[oldIndex] = newIndex;
                }
                catch (Exception exception)
                {
                    if (reporter != null)
                        reporter.TranslationRuleParseError(translation.OldIndex, exception);
                }
            }

            return dict;
        }

        /// <summary>
        /// For each description whose index has an alias in IPCamAliases, copies data from the
        /// description carrying the autonym's index via CopyFromAutonym. Aliases whose target was
        /// not loaded are left alone. Each lookup scans the whole list, so cost grows with the
        /// square of its size.
        /// </summary>
        private static void ProcessAutonyms([NotNull] IReadOnlyList<IPCamDescription> descList)
        {
            foreach (var desc in descList)
            {
                var autonym = IPCamAliases.GetAutonym((IPCamModelType)desc.Index);
                if (!autonym.HasValue)
                    continue;
                var autonymIndex = (int)autonym;
                var desc1 = descList.FirstOrDefault(item => item.Index == autonymIndex);
                if (desc1 != null)
                    desc.CopyFromAutonym(desc1);
            }
        }

        /// <summary>
        /// Reads only the ver attribute of the first ipcams element with DTD processing prohibited,
        /// without deserializing the file. Read errors and mismatches are reported and return
        /// false.
        /// </summary>
        private static bool CheckVersion([NotNull] string path, [CanBeNull] IErrorsReporter reporter)
        {
            string ver;
            try
            {
                using (var textReader = new XmlTextReader(path))
                {
                    textReader.DtdProcessing = DtdProcessing.Prohibit;
                    textReader.ReadToFollowing("ipcams");
                    ver = textReader.GetAttribute("ver");
                }
            }
            catch (Exception exception)
            {
                if (reporter != null)
                    reporter.FileReadError(path, exception);
                return false;
            }

            if (!int.TryParse(ver, out var intVer) || intVer != Ver)
            {
                if (reporter != null)
                    reporter.CheckVersionError(intVer, Ver);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a raw list and translation dictionary from the embedded resource, with no
        /// version check and no ProcessAutonyms pass. On a read error the list is empty and the
        /// dictionary stays the empty one created first.
        /// </summary>
        internal static void Read([NotNull] out List<IPCamDescription> descList,
            [NotNull] out Dictionary<int, int> oldModelsTranslation,
            [CanBeNull] IErrorsReporter reporter)
        {
            // Assigned first so the out parameter is already set when the error path returns
            // early.
            oldModelsTranslation = new Dictionary<int, int>();

            var executingAssembly = Assembly.GetExecutingAssembly();
            var resourceStreamName = "TelreRex.IPCamsDesc.ipcams.desc";
            Domination.AutoGen.ipcams ipCams;
            using (var stream = executingAssembly.GetManifestResourceStream(resourceStreamName))
            {
                try
                {
                    var xmlSerializer = new XmlSerializer(typeof(Domination.AutoGen.ipcams));
                    using (var xmlReader = XmlReader.Create(stream))
                        ipCams = (Domination.AutoGen.ipcams)xmlSerializer.Deserialize(xmlReader);
                }
                catch (Exception exception)
                {
                    if (reporter != null)
                        reporter.FileReadError(resourceStreamName, exception);
                    descList = new List<IPCamDescription>();
                    return;
                }
            }

            descList = ipCams.models
                .SelectMany(brand => brand.cam.Select(camDesc =>
                    CreateIPCamDescription(ipCams, camDesc, brand.Название, reporter)))
                .Where(item => item != null).ToList();

            oldModelsTranslation = BuildTranslationTable(ipCams.OldModels, descList, reporter);
        }

        private static IPCamDescription CreateIPCamDescription(Domination.AutoGen.ipcams ipCams,
            Domination.AutoGen.cam camDesc, string brand,
            [CanBeNull] IErrorsReporter reporter)
        {
            // Any exception while building one camera, such as a bad Номер, an unknown autonym or
            // a malformed server version, is reported and turns into null, so only that camera is
            // skipped.
            try
            {
                if (!int.TryParse(camDesc.Номер, out var index))
                    throw new Exception("Ошибка чтения номера у камеры " + brand + " " + camDesc.Название);
                // Description indexes live in a range shifted by the offset: Номер "12" becomes
                // IPCamIndexOffset + 12.
                index = IPCamDescriptionList.IPCamIndexOffset + index;
                // Must run before the fields below are read, since it fills null properties of
                // camDesc from its autonym entry or registers an alias for this index.
                CopyPropertiesFromAutonym(ipCams.types, camDesc, index);
                var mediaType = GetMediaType(camDesc.MediaType, reporter);
                // A missing version means VersionsRange.Any; a present one must pass Version.Parse
                // or the camera is dropped, and becomes a range from that version with null as the
                // second bound.
                Func<string, VersionsRange> getServerVersionRange = s => s != null
                    ? new VersionsRange(new DominationVersion(Version.Parse(s)), null)
                    : VersionsRange.Any;
                // Optional numbers and flags stay null when absent, except UrlFixed, MaxInPins,
                // MaxOutPins and IsAnalytic, which default to false or 0. ServerVersion2x is fed
                // from the ServerVersion20 attribute.
                var desc = new IPCamDescription(index)
                {
                    Brand = brand,
                    DetectorNotification = GetDetectorNotification(mediaType),
                    IPPTZ = GetMediaType(camDesc.IPPTZ, reporter),
                    MediaType = mediaType,
                    MediaTypeMJPEG = GetMediaType(camDesc.MediaTypeMJPEG, reporter),
                    Name = camDesc.Название,
                    PortHTTP = GetInt(camDesc.PortHTTP),
                    PortRTSP = GetInt(camDesc.PortRTSP),
                    ServerVersion16 = getServerVersionRange(camDesc.ServerVersion16),
                    ServerVersion17 = getServerVersionRange(camDesc.ServerVersion17),
                    ServerVersion18 = getServerVersionRange(camDesc.ServerVersion18),
                    ServerVersion19 = getServerVersionRange(camDesc.ServerVersion19),
                    ServerVersion2x = getServerVersionRange(camDesc.ServerVersion20),
                    Sound = GetBool(camDesc.Звук),
                    PortOnVif = GetInt(camDesc.PortOnVif),
                    URL = camDesc.URL,
                    URL2 = camDesc.URL2,
                    UrlMJPEG = camDesc.URLMJPEG,
                    UrlFixed = GetBool(camDesc.URLFixed) ?? false,
                    MaxInPins = GetInt(camDesc.MaxInPins) ?? 0,
                    MaxOutPins = GetInt(camDesc.MaxOutPins) ?? 0,
                    IsAnalytic = GetBool(camDesc.IsAnalytic) ?? false,
                    OnvifEventsUrl = camDesc.OnvifEventsUrl,
                    AudioSender = camDesc.AudioSender
                };
                // desc's members are passed by ref, so they must stay fields; an empty URL is
                // filled from the first listed alternative.
                ProcessPossibleUrls(camDesc.urls, ref desc.PossibleUrls, ref desc.URL);
                ProcessPossibleUrls(camDesc.urls2, ref desc.PossibleUrls2, ref desc.URL2);
                if (camDesc.PTZBehavior != null)
                    desc.PTZBehavior = GetPTZBehavior(camDesc.PTZBehavior);
                return desc;
            }
            catch (Exception e)
            {
                if (reporter != null)
                    reporter.ProcessDescriptionError(camDesc.Название, e);
                return null;
            }
        }

        /// <summary>
        /// With null urls both targets stay untouched. Otherwise possibleUrls is replaced and url
        /// is set to the first entry only when null or empty: URL empty with urls a then b gives a,
        /// URL x keeps x.
        /// </summary>
        private static void ProcessPossibleUrls(IEnumerable<Domination.AutoGen.url> urls,
            ref IReadOnlyList<IPCamURLDescription> possibleUrls, ref string url)
        {
            if (urls == null)
                return;
            possibleUrls = urls.Select(item => new IPCamURLDescription(item.value, item.desc, GetBool(item.Звук)))
                .ToArray();
            if (!string.IsNullOrEmpty(url))
                return;
            var firstOrDefault = possibleUrls.FirstOrDefault();
            if (firstOrDefault != null)
                url = firstOrDefault.Url;
        }

        /// <summary>
        /// Presence means true: any non-empty text yields true, and null or empty yields null,
        /// which callers may turn into false with ??.
        /// </summary>
        private static bool? GetBool(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            return true;
        }

        /// <summary>
        /// Null or non-numeric text yields null instead of an exception.
        /// </summary>
        private static int? GetInt(string s)
        {
            if (!int.TryParse(s, out var r))
                return null;
            return r;
        }

        /// <summary>
        /// ContinuesPTZ is set only when its element exists, and then it is true only for text
        /// bool.TryParse reads as true. Each speeds element feeds both its speed list and its
        /// interval.
        /// </summary>
        private static PTZBehaviorSettings GetPTZBehavior(
            Domination.AutoGen.camPTZBehavior ptzBehavior)
        {
            var settings = new PTZBehaviorSettings();
            if (ptzBehavior.ContinuesPTZ != null)
                settings.ContinuesPTZ = bool.TryParse(ptzBehavior.ContinuesPTZ.value, out var b) && b;
            settings.ZoomSpeeds = GetSpeeds(ptzBehavior.ZoomSpeeds);
            settings.ZoomIncrementInterval = GetIncrementInterval(ptzBehavior.ZoomSpeeds);
            settings.PanTiltSpeeds = GetSpeeds(ptzBehavior.PanTiltSpeeds);
            settings.PanTiltIncrementInterval = GetIncrementInterval(ptzBehavior.PanTiltSpeeds);
            settings.FocusSpeeds = GetSpeeds(ptzBehavior.FocusSpeeds);
            settings.FocusIncrementInterval = GetIncrementInterval(ptzBehavior.FocusSpeeds);
            return settings;
        }

        private static int? GetIncrementInterval(Domination.AutoGen.camPTZBehaviorSpeeds speeds)
        {
            if (speeds == null)
                return null;
            return GetInt(speeds.interval);
        }

        /// <summary>
        /// Splits on ';' and drops parts that are not integers, e.g. "1;2;x;4" gives [1,2,4]; a
        /// missing element gives an empty array.
        /// </summary>
        private static int[] GetSpeeds([CanBeNull] Domination.AutoGen.camPTZBehaviorSpeeds speeds) =>
            speeds?.value.Split(';')
                .Select(GetInt).Where(item => item.HasValue).Select(item => item.Value)
                .ToArray() ?? Array.Empty<int>();

        /// <summary>
        /// Only the two notification RTSP types enable detector notification; null or any other
        /// type gives Disabled.
        /// </summary>
        internal static DetectorNotification GetDetectorNotification(IPCamMediaType? mediaType)
        {
            if (mediaType == IPCamMediaType.RTSP_TCP_NOTIFICATION)
                return DetectorNotification.TCP;
            if (mediaType == IPCamMediaType.RTSP_UDP_NOTIFICATION)
                return DetectorNotification.UDP;
            return DetectorNotification.Disabled;
        }

        /// <summary>
        /// Accepts an enum member name or a number, and a number is cast even when no member has
        /// that value. Empty text gives null silently, while unparsable text is reported and also
        /// gives null.
        /// </summary>
        private static IPCamMediaType? GetMediaType(string mediaTypeString, [CanBeNull] IErrorsReporter reporter)
        {
            if (string.IsNullOrEmpty(mediaTypeString))
                return null;
            if (!Enum.TryParse(mediaTypeString, out IPCamMediaType mediaType))
            {
                if (!int.TryParse(mediaTypeString, out var newMediaTypeValue))
                {
                    if (reporter != null)
                        reporter.MediaTypeParseError(mediaTypeString);
                    return null;
                }

                mediaType = (IPCamMediaType)newMediaTypeValue;
            }

            return mediaType;
        }

        /// <summary>
        /// Resolves the autonym by name in types. When found, that entry is first completed from
        /// its own autonym recursively, in place, then each null public property of camDesc is
        /// copied from it, so values set on camDesc win. When not found, the name must parse as an
        /// IPCamModelType and index is registered as its alias for ProcessAutonyms; otherwise the
        /// exception drops the camera.
        /// </summary>
        private static void CopyPropertiesFromAutonym(Domination.AutoGen.cam[] types,
            Domination.AutoGen.cam camDesc, int index)
        {
            if (string.IsNullOrEmpty(camDesc.Autonym))
                return;

            var autonym = types.FirstOrDefault(c => c.Название == camDesc.Autonym);
            if (autonym == null)
            {
                if (!Enum.TryParse(camDesc.Autonym, out IPCamModelType ipCamModelType))
                    throw new Exception("Для камеры Номер = " + camDesc.Номер + " указан несуществующий автоним.");
                IPCamAliases.AddAlias((IPCamModelType)index, ipCamModelType);
                return;
            }

            CopyPropertiesFromAutonym(types, autonym, index);
            foreach (var propertyInfo in camDesc.GetType().GetProperties())
            {
                var value = propertyInfo.GetValue(camDesc, null);
                if (value != null)
                    continue;
                value = propertyInfo.GetValue(autonym, null);
                propertyInfo.SetValue(camDesc, value, null);
            }
        }
    }
}
