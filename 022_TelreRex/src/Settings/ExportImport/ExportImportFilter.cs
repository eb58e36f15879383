/*
 * Decides, by key name alone, which server setting keys may be exported to or imported from a
 * settings file, according to the switches in an ExportImportParameters object. CanExport and
 * CanImport both run настройкаПроходит, an ordered chain of checks on key prefixes, suffixes and
 * exact names. CanImport also rejects a set of read-only service keys, so some keys can be written
 * out but never written back. Keys under video.input.[N] and audio.input.[N] are tied to channel N
 * and depend on that index in ShouldChannelSettingsBeCopied. The parameters object is held by
 * reference, so later changes to it affect later answers.
 */
using System;

namespace TelreRex.Settings.ExportImport
{
    class ExportImportFilter
    {
        #region private methods

        /// <summary>
        /// Indexes outside the array, including the -1 left by a failed parse, give false. The
        /// array itself must be non-null, or Length throws.
        /// </summary>
        bool камераДолжнаБытьСкопирована(int номерКамеры)
        {
            return номерКамеры >= 0 && номерКамеры < _parameters.ShouldChannelSettingsBeCopied.Length && _parameters.ShouldChannelSettingsBeCopied[номерКамеры];
        }

        /// <summary>
        /// Audio input N follows the flag of video channel N; there is no separate audio selection.
        /// </summary>
        bool звукДолжнБытьСкопирован(int номерЗвука)
        {
            return камераДолжнаБытьСкопирована(номерЗвука);
        }

        bool настройкаПроходитДляСохранения(string настройка)
        {
            return настройкаПроходит(настройка);
        }

        /// <summary>
        /// Stricter than the export check: a key such as video.totalChannels passes export through
        /// the default branch but is refused here.
        /// </summary>
        bool настройкаПроходитДляЗаписи(string настройка)
        {
            if (!настройкаПроходит(настройка))
                return false;
            if (этоСлужебнаяИнформацияНеМожетСохраняться(настройка))
                return false;
            return true;
        }

        /// <summary>
        /// Order matters. Unconditional rejections run first, then the network and registration
        /// checks, then server keys. So server.ip is governed by ShouldNetworkBeCopied rather than
        /// ShouldServerSettingsBeCopied, and server.mac is refused even when network copying is on.
        /// </summary>
        bool настройкаПроходит(string настройка)
        {
            if (этоНеизменяемаяСетеваяНастройка(настройка))
                return false;
            if (этоВременнАяНастройка(настройка))
                return false;
            if (этоИдентификационнаяНастройка(настройка))
                return false;
            if (этоНастройкаБезопасности(настройка))
                return false;
            if (этоНастройкаВинтов(настройка))
                return false;
            if (этоСлужебнаяИнформация(настройка))
                return false;
            if (этоИзменяемаяСетеваяНастройка(настройка))
                return _parameters.ShouldNetworkBeCopied;
            if (этоРегистрационнаяИнформация(настройка))
                return _parameters.ShouldRegisterInfoBeCopied;
            // Remaining keys starting with server, plus video.out and video.archout, need the
            // server flag; their caption keys also need the names flag.
            if (этоНастройкаСервера(настройка))
            {
                if (!_parameters.ShouldServerSettingsBeCopied)
                    return false;
                if (этоНастройкаНазвания(настройка) && !_parameters.ShouldNamesBeCopied)
                    return false;
                return true;
            }
            // Keys starting with hw are never copied.
            if (этоНастройкаВводаВывода(настройка))
                return false;

            int номерКамеры;
            // Example with ShouldChannelSettingsBeCopied = {true, false}: video.input.[0].caption
            // passes when names are copied, video.input.[1].caption fails on the channel flag, and
            // video.input.[5].x fails as out of range.
            if (этоНастройкаКамеры(настройка, out номерКамеры))
            {
                // Monitor cell keys are checked before the channel flag, so they follow only the
                // server switch, even for an unselected channel.
                if (этоНастройкаМонитораСервера(настройка))
                    return _parameters.ShouldServerSettingsBeCopied;
                if (!камераДолжнаБытьСкопирована(номерКамеры))
                    return false;
                if (этоПарольКамеры(настройка))
                    return _parameters.ShouldPasswordsBeCopied;
                // Detector zone and sensitivity keys are never copied, even for a selected
                // channel.
                if (этоЗоныДетектора(настройка))
                    return false;
                if (этоЧувствительностьДетектора(настройка))
                    return false;
                if (этоНастройкаНазвания(настройка) && !_parameters.ShouldNamesBeCopied)
                    return false;
                return true;
            }

            int номерЗвука;
            if (этоНастройкаЗвука(настройка, out номерЗвука))
            {
                if (!звукДолжнБытьСкопирован(номерЗвука))
                    return false;
                // Audio caption keys are refused whatever ShouldNamesBeCopied says.
                if (этоНастройкаНазвания(настройка))
                    return false;
                return true;
            }

            // По умолчанию - Проверяем.
            if (этоНастройкаНазвания(настройка) && !_parameters.ShouldNamesBeCopied)
                return false;
            // Keys matched by no category above end here and are allowed; this includes
            // video.input.[ keys whose number fails to parse.
            return true;
        }

        /// <summary>
        /// This is a prefix match, so any key beginning with server counts. The network, identity,
        /// time and service server keys have already been filtered out before this check is
        /// reached.
        /// </summary>
        bool этоНастройкаСервера(string настройка)
        {
            if (настройка.StartsWith("server"))
                return true;
            if (настройка == "video.out")
                return true;
            if (настройка == "video.archout")
                return true;
            return false;
        }

        bool этоНастройкаВводаВывода(string настройка)
        {
            return настройка.StartsWith("hw");
        }

        /// <summary>
        /// Keys ending in caption, caption.text or title1251 count as names; these are the keys
        /// governed by ShouldNamesBeCopied.
        /// </summary>
        bool этоНастройкаНазвания(string настройка)
        {
            if (настройка.EndsWith("caption"))
                return true;
            if (настройка.EndsWith("caption.text"))
                return true;
            if (настройка.EndsWith("title1251"))
                return true;
            return false;
        }

        /// <summary>
        /// Prefixes include the opening bracket, so keys such as video.inputs or video.input.x do
        /// not match them.
        /// </summary>
        const string AUDIO_INPUT__ = "audio.input.[";
        const string VIDEO_INPUT__ = "video.input.[";

        /// <summary>
        /// Reads the digits right after the prefix and stops at the first non-digit, so
        /// video.input.[12].caption gives 12. With no digits, or a number too large for int,
        /// int.Parse throws; that becomes false, with the index left at -1.
        /// </summary>
        static bool этоНастройкаИсточника(string настройка, string строкаИсточника, out int номерИсточника)
        {
            номерИсточника = -1;
            if (!настройка.StartsWith(строкаИсточника))
                return false;
            var strNo = string.Empty;
            for (int i = строкаИсточника.Length; i < настройка.Length; i++)
            {
                var ch = настройка[i];
                if (!char.IsNumber(ch))
                    break;
                strNo += ch;
            }

            try
            {
                номерИсточника = int.Parse(strNo);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        bool этоНастройкаЗвука(string настройка, out int номерЗвука)
        {
            return этоНастройкаИсточника(настройка, AUDIO_INPUT__, out номерЗвука);
        }

        static bool этоНастройкаКамеры(string настройка, out int номерКамеры)
        {
            return этоНастройкаИсточника(настройка, VIDEO_INPUT__, out номерКамеры);
        }

        /// <summary>
        /// A detector zone key is a video.input.[ key that contains detector and row after the
        /// prefix and ends with ].
        /// </summary>
        bool этоЗоныДетектора(string настройка)
        {
            if (!настройка.StartsWith(VIDEO_INPUT__))
                return false;
            if (настройка.IndexOf("detector", VIDEO_INPUT__.Length) < 0)
                return false;
            if (настройка.IndexOf("row", VIDEO_INPUT__.Length) < 0)
                return false;
            return настройка.EndsWith("]");
        }

        /// <summary>
        /// Sensitivity keys contain detector and diff after the prefix. The search starts past the
        /// prefix, so a found index is always positive.
        /// </summary>
        bool этоЧувствительностьДетектора(string настройка)
        {
            if (!настройка.StartsWith(VIDEO_INPUT__))
                return false;
            if (настройка.IndexOf("detector", VIDEO_INPUT__.Length) < 0)
                return false;
            return настройка.IndexOf("diff", VIDEO_INPUT__.Length) > 0;
        }

        /// <summary>
        /// Keys ending in .cellno or .archcellno are treated as server monitor layout, even though
        /// they sit under a channel prefix.
        /// </summary>
        bool этоНастройкаМонитораСервера(string настройка)
        {
            if (настройка.EndsWith(".cellno"))
                return true;
            if (настройка.EndsWith(".archcellno"))
                return true;
            return false;
        }

        /// <summary>
        /// Registration keys follow ShouldRegisterInfoBeCopied, but only after the earlier
        /// unconditional rejections have passed.
        /// </summary>
        bool этоРегистрационнаяИнформация(string настройка)
        {
            if (настройка.EndsWith("rkey"))
                return true;
            if (настройка.EndsWith("rval"))
                return true;
            return false;
        }

        /// <summary>
        /// Lists keys that CanImport refuses while export may still include them. Examples are
        /// video.devices, anything ending in version, and video.input keys ending in device.
        /// </summary>
        bool этоСлужебнаяИнформацияНеМожетСохраняться(string настройка)
        {
            if (настройка == "video.totalChannels")
                return true;
            if (настройка == "server.DHinvC")
                return true;
            if (настройка == "video.devices")
                return true;
            if (настройка == "video.ipcams")
                return true;
            if (настройка == "video.inputs")
                return true;
            if (настройка == "audio.inputs")
                return true;
            if (настройка.EndsWith("isCX"))
                return true;
            if (настройка == "server.d7")
                return true;
            if (настройка == "server.isDH")
                return true;
            if (настройка == "server.sticker")
                return true;
            if (настройка == "server.NoNet")
                return true;
            if (настройка.EndsWith("version"))
                return true;
            if (настройка.EndsWith("HddHotSwap"))
                return true;
            if (настройка.StartsWith("video.input") && настройка.EndsWith("device"))
                return true;
            return false;
        }

        /// <summary>
        /// Rejected in both directions. server.currenttz is listed here too, but the time check
        /// runs first and catches it.
        /// </summary>
        bool этоСлужебнаяИнформация(string настройка)
        {
            if (настройка.EndsWith("speed"))
                return true;
            if (настройка == "server.currenttz")
                return true;
            if (настройка.StartsWith("server.service"))
                return true;
            if (настройка == "server.savetime")
                return true;
            if (настройка.EndsWith("checkver"))
                return true;
            if (настройка == "server.registrypath")
                return true;
            if (настройка == "server.rtcprevday")
                return true;
            if (настройка == "server.rtcdays")
                return true;
            if (настройка == "server.rtcprevstamp")
                return true;
            if (настройка == "server.sysprevstamp")
                return true;
			
            if (настройка.StartsWith("video.device."))
                return true;
            if (настройка.StartsWith("audio.device."))
                return true;
            if (настройка.StartsWith("video.mode"))
                return true;
            if (настройка.StartsWith("video.input") && настройка.EndsWith("source"))
                return true;
            if (настройка.StartsWith("audio.input") && (настройка.EndsWith("device") || настройка.EndsWith("source")))
                return true;
            return false;
        }

        bool этоНастройкаВинтов(string настройка)
        {
            return настройка.StartsWith("recorder");
        }

        bool этоНастройкаБезопасности(string настройка)
        {
            return настройка.StartsWith("security");
        }

        bool этоПарольКамеры(string настройка)
        {
            return настройка.EndsWith("cam_password");
        }

        bool этоИдентификационнаяНастройка(string настройка)
        {
            if (настройка == "server.id")
                return true;
            if (настройка == "server.inn")
                return true;
            return false;
        }

        /// <summary>
        /// Network keys the user may change; they are copied only when ShouldNetworkBeCopied is
        /// set. Prefix tests also cover numbered or suffixed variants such as server.eth keys.
        /// </summary>
        bool этоИзменяемаяСетеваяНастройка(string настройка)
        {
            if (настройка.StartsWith("server.gateway"))
                return true;
            if (настройка.StartsWith("server.mask"))
                return true;
            if (настройка.StartsWith("server.eth"))
                return true;
            if (настройка.StartsWith("server.ip"))
                return true;
            if (настройка.StartsWith("server.dhcp"))
                return true;
            if (настройка.StartsWith("server.port"))
                return true;
            if (настройка == "server.bcast")
                return true;
            if (настройка == "server.iviusername")
                return true;
            if (настройка == "server.httpiviport")
                return true;
            if (настройка == "server.httpiviport1")
                return true;
            if (настройка == "server.httpiviportauth")
                return true;
            if (настройка == "server.httpiviportauth1")
                return true;
            return false;
        }

        bool этоНеизменяемаяСетеваяНастройка(string настройка)
        {
            return настройка.StartsWith("server.mac");
        }

        bool этоВременнАяНастройка(string настройка)
        {
            if (настройка == "time")
                return true;
            if (настройка == "server.currenttz")
                return true;
            if (настройка == "server.timeoffset")
                return true;
            return false;
        }

        /// <summary>
        /// True only for camera password keys.
        /// </summary>
        bool настройкаШифруется(string настройка)
        {
            if (этоПарольКамеры(настройка))
                return true;
            return false;
        }

        #endregion

        public bool CanExport(string settingName)
        {
            return настройкаПроходитДляСохранения(settingName);
        }

        public bool CanImport(string settingName)
        {
            return настройкаПроходитДляЗаписи(settingName);
        }

        /// <summary>
        /// Static, so callers can get a key's channel index without a filter instance; the index is
        /// -1 when the result is false.
        /// </summary>
        public static bool IsItChannelSetting(string name, out int channelIndex)
        {
            return этоНастройкаКамеры(name, out channelIndex);
        }

        #region private fields

        readonly ExportImportParameters _parameters;

        #endregion

        #region public functions

        public ExportImportFilter(ExportImportParameters parameters) => _parameters = parameters;

        #endregion
    }
}
