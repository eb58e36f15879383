/*
 * Converts a diagnostics JSON object into a ServerStatus by walking its top-level properties and
 * passing each recognised section to a dedicated reader. The server section, matched by name
 * suffix, feeds three readers: channels (each with source and processor statistics), start time
 * and message bus. Every reader scans properties by name, converts the values it knows and ignores
 * other names. A section that is absent leaves its field unset rather than raising an error.
 * Number and TimeSpan conversions throw on malformed text instead of skipping the field.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core
{
    class ServerStatusConverter
    {
        /// <summary>
        /// Walks only the top-level properties, and a later section with a matching name overwrites
        /// an earlier result. For example, two names ending in "AnalyticsServer" leave the second
        /// one's data. Fields for absent sections stay as ServerStatus constructs them.
        /// </summary>
        public ServerStatus ToServerStatus(JObject diagnosticJson)
        {
            var diagnosticStatus = new ServerStatus();

            var processStatisticName = "ProcessMetricsService";
            var serverName = "AnalyticsServer";
            var systemInfostatisticName = "SystemInfoProvider";


            foreach (var item in diagnosticJson.Children())
            {
                // Children of a JObject are JProperty instances, so this cast holds for object
                // input.
                JProperty jproperty = (JProperty)item;

                if (!jproperty.HasValues)
                    continue;

                if (jproperty.Name == processStatisticName)
                {
                    diagnosticStatus.ProcessStatus =  SetupProcessStatistic(jproperty.Value);
                }
                else if (jproperty.Name == systemInfostatisticName) 
                {
                    diagnosticStatus.SystemInfo = SystemInfoStatistic(jproperty.Value);
                }
                else if (jproperty.Name.EndsWith(serverName))
                {
                    // This is a suffix test, so any prefix before "AnalyticsServer" is accepted.
                    // The same token is read three times, once per reader.
                    diagnosticStatus.Channels = SetupServerStatistic(jproperty.Value);
                    diagnosticStatus.ServerStartTime = SetupServerStartTimeStatistic(jproperty.Value);
                    diagnosticStatus.MessageBus = SetupMessageBusStatus(jproperty.Value);
                }
            }

            return diagnosticStatus;
        }

        /// <summary>
        /// Substring patterns tested against each channel property name to recognise the source
        /// entry. For example, "MainRtspSource" matches through "RtspSource". They are checked only
        /// after the channel ID and channel name tests.
        /// </summary>
        static readonly IReadOnlyList<string> VideoSource = new List<string>() 
        { 
            "TelreRexSource", 
            "TelreRexArchiveSource", 
            "OverlayMediaSource",
            "CaptureVideoFileSource",
            "Images",
            "RtspSource",
            "CaptureFileSource",
            "Camera3DSource",
            "FakeSource"
        };

        /// <summary>
        /// Returns the parsed "Channels" value, or an empty array when no such property is seen, so
        /// callers never get null.
        /// </summary>
        static ChannelStatus[] SetupServerStatistic(JToken serverToken)
        {
            ChannelStatus[] channels = default;
            
            foreach (var item in serverToken.Children())
            {
                JProperty jproperty = (JProperty)item;

                if (!jproperty.HasValues)
                    continue;

                if (jproperty.Name == "Channels")
                {
                    channels = SetupChannels(jproperty.Value);
                }
            }
            return channels ?? Array.Empty<ChannelStatus>();
        }
        /// <summary>
        /// Метод заполняет данные о источнике и процессорах
        /// </summary>
        static ChannelStatus[] SetupChannels(JToken channelsToken)
        {
            // The array is sized by counting children first, then filled in the same order. A
            // child without values still gets an empty ChannelStatus so indexes line up: three
            // entries where the second is {} give three channels, the second one empty.
            var countOfChannels = channelsToken.Count();

            var channels = new ChannelStatus[countOfChannels];

            int channelCounter = 0;
            foreach (var item in channelsToken.Children())
            {
                var channel = new ChannelStatus();

                if (item.HasValues)
                {
                    // Each non-empty channel entry must be a JObject. Its property names are
                    // tested in the order below, and the first test that matches wins.
                    JObject sourceInfo = (JObject)item;

                    // Просматриваем дочерние элементы: Source и Process objects  
                    foreach (var sourceInfoItem in sourceInfo.Children())
                    {
                        var jproperty = (JProperty)sourceInfoItem;

                        if (!jproperty.HasValues)
                            continue;

                        // Сохраняем информацию о канале
                        if (jproperty.Name.Contains("AnalyticsChannelID"))
                        {
                            // JValue.Value holds the raw number, a long for JSON integers.
                            // Convert.ToInt32 narrows it, so 7 becomes 7, and throws
                            // OverflowException outside the int range.
                            var value = (JValue)jproperty.Value;
                            channel.AnalyticsChannelID = Convert.ToInt32(value.Value);
                        }
                        // Сохраняем название канала
                        else if (jproperty.Name.Contains("AnalyticsChannelName"))
                        {
                            var value = (JValue)jproperty.Value;
                            channel.AnalyticsChannelName = Convert.ToString(value.Value);
                        }
                        // Сохраняем параметры источников
                        else if (VideoSource.Any(jproperty.Name.Contains))
                        {
                            // If several properties match a source pattern, the last one read
                            // replaces Source.
                            channel.Source = GetSourceStatus(jproperty.Value);
                        }
                        // Сохраняем параметры процессоров
                        else if (jproperty.Name == "Processors")
                        {
                            channel.Processors = GetProcessors(jproperty.Value);
                        }
                        else if (jproperty.Name == "LastError")
                        {
                            // Stores the string form of whatever value LastError holds.
                            channel.LastError = Convert.ToString(jproperty.Value);
                        }
                    }
                }

                channels[channelCounter] = channel;
                channelCounter++;
            }

            return channels;
        }
        /// <summary>
        /// Метод сохраняет параметры процессоров
        /// </summary>
        static ProcessorStatus[] GetProcessors(JToken processorsToken)
        {
            // Uses the same count-then-fill pattern as the channel reader, keeping processors in
            // document order; an empty collection gives an empty array.
            var countOfProcessors = processorsToken.Count();

            var processors = new ProcessorStatus[countOfProcessors];

            int processorCounter = 0;
            foreach (var item in processorsToken.Children())
            {
                var processor = GetProcessorStatus(item);

                processors[processorCounter] = processor;
                processorCounter++;
            }
            return processors;
        }

        static ProcessorStatus GetProcessorStatus(JToken processorToken)
        {
            // Reads in two passes. First it takes TotalFrameCount from the processor object
            // itself, then the remaining metrics from any object nested one level below it.
            ProcessorStatus processor = new ProcessorStatus();

            foreach (var item in processorToken.Children())
            {
                var parameter = (JProperty)item;

                if (parameter.Name == "TotalFrameCount")
                {
                    // TotalFrameCount must be non-negative integer text; a negative or fractional
                    // value throws during the UInt64 conversion.
                    processor.TotalFrameCount = Convert.ToUInt64(parameter.Value.ToString());
                }
            }

            // Values() yields the value of each property of the processor, and only values that
            // are objects are searched. So {"TotalFrameCount":100,"Stats":{"FPS":25}} gives
            // TotalFrameCount 100 and FPS 25. If two nested objects share a key, the later one
            // wins.
            foreach (var childToken in processorToken.Values())
            {
                if (childToken is JObject parameters)
                {
                    foreach (var child in parameters.Properties())
                    {
                        switch (child?.Name)
                        {
                            case "AverageProcessingTime":
                                // Expects TimeSpan text such as "00:00:00.0150000", which gives 15
                                // ms. Invariant culture keeps the separators fixed.
                                processor.AverageProcessingTime = TimeSpan.Parse(child.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case "ProcessedFrameCount":
                                processor.ProcessedFrameCount = Convert.ToInt32(child.Value.ToString());
                                break;
                            case "ProcessedFrameRate":
                                processor.ProcessedFrameRate = Convert.ToDouble(child.Value.ToString());
                                break;
                            case "PassedThroughFrameRate":
                                processor.PassedThroughFrameRate = Convert.ToDouble(child.Value.ToString());
                                break;
                            case "DroppedFrameCount":
                                processor.DroppedFrameCount = Convert.ToInt32(child.Value.ToString());
                                break;
                            case "FPS":
                                processor.FPS = Convert.ToInt32(child.Value.ToString());
                                break;
                            case "FrameWidth":
                                processor.FrameWidth = Convert.ToInt32(child.Value.ToString());
                                break;
                            case "FrameHeight":
                                processor.FrameHeight = Convert.ToInt32(child.Value.ToString());
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return processor;
        }

        /// <summary>
        /// File-source fields come from the source object's own properties, while decoding
        /// statistics come from objects nested one level inside it. Both result objects are always
        /// created and returned, even when no name matches.
        /// </summary>
        static TelreRexSourceStatus GetSourceStatus(JToken sourceToken)
        {
            var sourceStatistics = new TelreRexSourceStatistics();
            var fileSourceStatistics = new FileVideoSourceStatistics();

            // Values() yields each property value, and its parent JProperty supplies the name used
            // for the top-level file fields.
            foreach (var item in sourceToken.Values())
            { 
                var parent = item.Parent as JProperty;
                if (parent != null)
                {
                    switch (parent.Name)
                    {
                        case "Duration":
                            fileSourceStatistics.Duration = TimeSpan.Parse(parent.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Timestamp":
                            // Timestamp is whole milliseconds, so 1500 becomes a position of 1.5
                            // seconds; a fractional value fails long.Parse.
                            fileSourceStatistics.Position = TimeSpan.FromMilliseconds(long.Parse(parent.Value.ToString()));
                            break;
                        case "IsEnded":
                            // Boolean.Parse accepts "True" or "False" in any letter case, which
                            // matches how a JSON boolean prints.
                            fileSourceStatistics.IsEnded = Boolean.Parse(parent.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }                

                // Children<JProperty>() is empty for plain values, so only nested objects
                // contribute here. For example, {"Stats":{"CountFrames":300}} sets CountFrames to
                // 300.
                foreach (var child in item.Children<JProperty>())
                {
                    switch (child.Name)
                    {
                        case "AverageTimeDecoding":
                            sourceStatistics.AverageTimeDecoding = TimeSpan.Parse(child.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "CountDisposedFrames":
                            sourceStatistics.CountDisposedFrames = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "CountFrames":
                            sourceStatistics.CountFrames = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "CountQueue":
                            sourceStatistics.CountQueue = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "CountReconnect":
                            sourceStatistics.CountReconnect = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "FramesInSecond":
                            sourceStatistics.FramesInSecond = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "FramesInSecondFractional":
                            sourceStatistics.FramesInSecondFractional = Convert.ToDouble(child.Value.ToString());
                            break;
                        case "SourceFramesInSecond":
                            sourceStatistics.SourceFramesInSecond = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "RealTimeLag":
                            sourceStatistics.RealTimeLag = TimeSpan.Parse(child.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "FramesDroppedPerInterval":
                            sourceStatistics.FramesDroppedPerInterval = Convert.ToInt32(child.Value.ToString());
                            break;
                        case "HasDroppedFramesOnMultipleInterval":
                            sourceStatistics.HasDroppedFramesOnMultipleInterval = Convert.ToBoolean(child.Value.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }
            return new TelreRexSourceStatus 
            {
                SourceStatistics = sourceStatistics,
                FileVideoSourceStatistics = fileSourceStatistics,
            };
        }

        /// <summary>
        /// Returns the first ServerStartTime whose text parses as a date, using the current
        /// culture. Unparsable values are passed over, and null means no value parsed.
        /// </summary>
        static DateTime? SetupServerStartTimeStatistic(JToken serverToken)
        {
            foreach (var item in serverToken.Children())
            {
                JProperty serverParams = (JProperty)item;

                if (!serverParams.HasValues)
                    continue;

                if (serverParams.Name == "ServerStartTime")
                {
                    if (DateTime.TryParse(serverParams.Value.ToString(), out DateTime datetime))
                        return datetime;
                }
            }

            return null;
        }


        /// <summary>
        /// Always returns an object. ProcessorStastics is filled only when a property whose name
        /// ends in "MessageBus" is found, and a later match replaces an earlier one.
        /// </summary>
        static MessageBusInfoStatus SetupMessageBusStatus(JToken messagebusToken)
        {
            var messageBus = new MessageBusInfoStatus();

            foreach (var item in messagebusToken.Children())
            {
                JProperty messagebusParams = (JProperty)item;
                if (messagebusParams.Name.EndsWith("MessageBus") && messagebusParams.HasValues)
                {
                    // Takes the first property inside the bus object, whatever its name. Its value
                    // is turned into text and parsed again, so it may be a nested object or a
                    // string holding JSON such as {"ProcessorStastics":[]}.
                    JProperty FirstChild = (JProperty)messagebusParams.First.First;
                    var innerJsonString = FirstChild.First.ToString();
                    var innerJsonObject = JObject.Parse(innerJsonString);
                    JArray analytic_analyticsProcessorStastics = (JArray)innerJsonObject["ProcessorStastics"];
                    // Deserialises the array elements into ProcessorStastics items using
                    // Json.NET's default property mapping.
                    messageBus.ProcessorStastics = analytic_analyticsProcessorStastics.ToObject<IReadOnlyList<ProcessorStastics>>();
                }
            }

            return messageBus;
        }


        static ProcessStatus SetupProcessStatistic(JToken processToken)
        {
            var processStatus = new ProcessStatus();

            foreach (var item in processToken.Children())
            {
                JProperty processParam = (JProperty)item;

                switch (processParam.Name)
                {
                    case "MemoryUsage":
                        // MemoryUsage must be non-negative integer text; a negative or fractional
                        // value throws.
                        processStatus.MemoryUsage = Convert.ToUInt64(processParam.Value.ToString());
                        break;
                    case "ProcessorUsage":
                        // Rounds to two decimals, so 12.3456 becomes 12.35.
                        processStatus.ProcessorUsage = Math.Round(Convert.ToDouble(processParam.Value.ToString()), 2);
                        break;
                    default:
                        break;
                }
            }

            return processStatus;
        }

        /// <summary>
        /// Dispatches each known section to its reader. Unknown or missing sections leave the
        /// matching field as SystemInfoStatus constructs it.
        /// </summary>
        private SystemInfoStatus SystemInfoStatistic(JToken systemInfoToken)
        {
            var systemInfoStatus = new SystemInfoStatus();

            foreach (var item in systemInfoToken.Children())
            {
                JProperty systemInfoParam = (JProperty)item;

                switch (systemInfoParam.Name)
                {
                    case "GpuInfo":
                        systemInfoStatus.GpuInfo = GetGpuInfoStatus(systemInfoParam.Value);
                        break;
                    case "CpuInfo":
                        systemInfoStatus.CpuInfo = GetCpuInfoStatus(systemInfoParam.Value);
                        break;
                    case "WindowsInfo":
                        systemInfoStatus.WindowsInfo = GetWindowsInfoStatus(systemInfoParam.Value);
                        break;
                    case "EthernetInfo":
                        systemInfoStatus.EthernetInfo = GetEthernetInfoStatus(systemInfoParam.Value);
                        break;
                    case "MemoryInfo":
                        systemInfoStatus.MemoryInfo = GetMemoryInfoStatus(systemInfoParam.Value);
                        break;
                    default:
                        break;
                }
            }

            return systemInfoStatus;
        }

        private TelreRex.Analytics.Core.Services.GpuInfo[] GetGpuInfoStatus(JToken allGpuToken)
        {
            // Maps each element of the GPU collection in order; an empty collection gives an empty
            // array.
            return allGpuToken.Children().Select(GetSingleGpuInfoStatus).ToArray();
        }

        private TelreRex.Analytics.Core.Services.GpuInfo GetSingleGpuInfoStatus(JToken singleGpuToken)
        {
            // Every field is copied as text, Capacity included, and unmatched names are ignored.
            var singleGpuInfo = new TelreRex.Analytics.Core.Services.GpuInfo();

            foreach (var item in singleGpuToken.Children())
            {
                JProperty Param = (JProperty)item;

                switch (Param.Name)
                {
                    case "Name":
                        singleGpuInfo.Name = Param.Value.ToString();
                        break;
                    case "Capacity":
                        singleGpuInfo.Capacity = Param.Value.ToString();
                        break;
                    case "Status":
                        singleGpuInfo.Status = Param.Value.ToString();
                        break;
                    case "DriverVersion":
                        singleGpuInfo.DriverVersion = Param.Value.ToString();
                        break;
                    case "AdapterType":
                        singleGpuInfo.AdapterType = Param.Value.ToString();
                        break;
                    case "CudaVersion":
                        singleGpuInfo.CudaVersion = Param.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
            return singleGpuInfo;
        }

        private TelreRex.Analytics.Core.Services.CpuInfo GetCpuInfoStatus(JToken cpuToken)
        {
            // Only the name is kept as text; both counts are parsed as Int32 and throw on
            // non-integer text.
            var cpuInfo = new TelreRex.Analytics.Core.Services.CpuInfo();

            foreach (var item in cpuToken.Children())
            {
                JProperty cpuParam = (JProperty)item;

                switch (cpuParam.Name)
                {
                    case "Name":
                        cpuInfo.Name = cpuParam.Value.ToString();
                        break;
                    case "NumberOfCores":
                        cpuInfo.NumberOfCores = Convert.ToInt32(cpuParam.Value.ToString());
                        break;
                    case "NumberOfProcessors":
                        cpuInfo.NumberOfProcessors = Convert.ToInt32(cpuParam.Value.ToString());
                        break;
                    default:
                        break;
                }
            }
            return cpuInfo;
        }

        private TelreRex.Analytics.Core.Services.WindowsInfo GetWindowsInfoStatus(JToken windowToken)
        {
            // All five fields are copied as text without parsing, so the version strings keep
            // whatever format the source sent.
            var windowInfo = new TelreRex.Analytics.Core.Services.WindowsInfo();

            foreach (var item in windowToken.Children())
            {
                JProperty windowParam = (JProperty)item;

                switch (windowParam.Name)
                {
                    case "Caption":
                        windowInfo.Caption = windowParam.Value.ToString();
                        break;
                    case "Version":
                        windowInfo.Version = windowParam.Value.ToString();
                        break;
                    case "VersionCore":
                        windowInfo.VersionCore = windowParam.Value.ToString();
                        break;
                    case "Architecture":
                        windowInfo.Architecture = windowParam.Value.ToString();
                        break;
                    case "ProcessArchitecture":
                        windowInfo.ProcessArchitecture = windowParam.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
            return windowInfo;
        }

        private TelreRex.Analytics.Core.Services.EthernetInfo[] GetEthernetInfoStatus(JToken allEthernetToken)
        {
            // Same mapping as the GPU list: one EthernetInfo per element, in document order.
            return allEthernetToken.Children().Select(GetSingleEthernetInfoStatus).ToArray();
        }

        private TelreRex.Analytics.Core.Services.EthernetInfo GetSingleEthernetInfoStatus(JToken ethernetToken)
        {
            var singleEthernetInfo = new TelreRex.Analytics.Core.Services.EthernetInfo();

            foreach (var item in ethernetToken.Children())
            {
                JProperty ethernetParam = (JProperty)item;

                switch (ethernetParam.Name)
                {
                    case "Name":
                        singleEthernetInfo.Name = ethernetParam.Value.ToString();
                        break;
                    case "Ip":
                        singleEthernetInfo.Ip = ethernetParam.Value.ToString();
                        break;
                    case "Mask":
                        singleEthernetInfo.Mask = ethernetParam.Value.ToString();
                        break;
                    case "Gateway":
                        singleEthernetInfo.Gateway = ethernetParam.Value.ToString();
                        break;
                    case "Speed":
                        singleEthernetInfo.Speed = ethernetParam.Value.ToString();
                        break;
                    case "SpeedValue":
                        // Speed is kept as text while SpeedValue is parsed to Int64, so both forms
                        // are available.
                        singleEthernetInfo.SpeedValue = Convert.ToInt64(ethernetParam.Value.ToString());
                        break;
                    case "Type":
                        singleEthernetInfo.Type = ethernetParam.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
            return singleEthernetInfo;
        }

        private TelreRex.Analytics.Core.Services.MemoryInfo GetMemoryInfoStatus(JToken memoryToken)
        {
            // Both capacities are kept in their text form, with no unit conversion.
            var memoryInfo = new TelreRex.Analytics.Core.Services.MemoryInfo();

            foreach (var item in memoryToken.Children())
            {
                JProperty memoryParam = (JProperty)item;

                switch (memoryParam.Name)
                {
                    case "Capacity":
                        memoryInfo.Capacity = memoryParam.Value.ToString();
                        break;
                    case "EngagedCapacity":
                        memoryInfo.EngagedCapacity = memoryParam.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
            return memoryInfo;
        }
    }
}
