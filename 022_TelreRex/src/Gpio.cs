/*
 * Keeps, for one camera channel, observable lists of visible input pins, output pins and sensors.
 * The pin lists show a prefix of the fixed pin arrays in GpioProps, whose length is recomputed
 * from the media type, the camera model, the description table and the server-reported counts.
 * Changes to MediaType or CamModel rebuild everything, and a pin-count change rebuilds only its
 * own side. Disabling the camera clears pin states. Public lock objects let consumers enumerate
 * the lists while changes are made under the same locks.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TelreRex.IPCamsDesc;
using TelreRex.Settings;
using TelreRex.Utils;

namespace TelreRex
{
    internal static class IPCamGpioHelper
    {
        /// <summary>
        /// True only for HUNT_DET_AUDIO and HUNT_DET_AUDIO_GPIO; each of these contributes one
        /// input pin in GetMaxInPins.
        /// </summary>
        internal static bool IsGpioDepends(this IPCamMediaType mediaType)
        {
            switch (mediaType)
            {
                case IPCamMediaType.HUNT_DET_AUDIO:
                case IPCamMediaType.HUNT_DET_AUDIO_GPIO:
                    return true;
                default:
                    return false;
            }
        }

        internal static int GetMaxInPins(this IPCamMediaType mediaType) { return mediaType.IsGpioDepends() ? 1 : 0; }

        /// <summary>
        /// Model-based fallbacks give one input and one output for models accepted by IsNewSamsung,
        /// and none otherwise. DetectNumPins uses them only when the description table has no
        /// entry.
        /// </summary>
        internal static int GetMaxInPins(this IPCamModelType model) { return model.IsNewSamsung() ? 1 : 0; }

        internal static int GetMaxOutPins(this IPCamModelType model) { return model.IsNewSamsung() ? 1 : 0; }
    }

    // GPIO (pins) availability depends on camera model & media type & are not constant.
    // (Similarly PTZ depends on them too.)
    // Their number can change even if camera is still connected.

    public class Gpio
    {
        private readonly TelreRexChannel _camera;

        /// <summary>
        /// Backing lists; callers see them only through the read-only wrappers below, which reflect
        /// every change.
        /// </summary>
        private readonly ObservableCollection<PinProperties> _inPins;
        private readonly ObservableCollection<PinProperties> _outPins;
        private readonly ObservableCollection<SensorProperties> _sensors;

        public ReadOnlyObservableCollection<PinProperties> InPins { get; }
        public ReadOnlyObservableCollection<PinProperties> OutPins { get; }
        public ReadOnlyObservableCollection<SensorProperties> Sensors { get; }

        /// <summary>
        /// DetectPins, DetectSensors and ResetState take these locks; consumers can lock them too
        /// while enumerating.
        /// </summary>
        public object InPinsSyncRoot { get; } = new object();
        public object OutPinsSyncRoot { get; } = new object();
        public object SensorsSyncRoot { get; } = new object();

        /// <summary>
        /// The lists start empty and are filled on the first MediaType, CamModel or pin-count
        /// change event.
        /// </summary>
        internal Gpio(TelreRexChannel camera)
        {
            _camera = camera;

            _inPins = new ObservableCollection<PinProperties>();
            _outPins = new ObservableCollection<PinProperties>();
            _sensors = new ObservableCollection<SensorProperties>();

            InPins = new ReadOnlyObservableCollection<PinProperties>(_inPins);
            OutPins = new ReadOnlyObservableCollection<PinProperties>(_outPins);
            Sensors = new ReadOnlyObservableCollection<SensorProperties>(_sensors);

            _camera.PropertyChanged += CameraOnPropertyChanged;
            _camera.GpioProps.PropertyChanged += GpioPropsOnPropertyChanged;
        }

        /// <summary>
        /// Indexes the currently visible input pins; an id outside 0 to Count−1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IpCameraPinSettings GetInPinSettings(int inPinId)
        {
            return new IpCameraPinSettings(_camera.ChannelID, inPinId, InPins[inPinId], true);
        }

        public IpCameraPinSettings GetOutPinSettings(int outPinId)
        {
            return new IpCameraPinSettings(_camera.ChannelID, outPinId, OutPins[outPinId], false);
        }

        private static void DetectNumPins(TelreRexChannel camera, out int numInPins, out int numOutPins)
        {
            IPCamMediaType mediaType = (IPCamMediaType)camera.MediaType;
            IPCamModelType model = (IPCamModelType)IPCamDescriptionList.Instance.Translate(camera.CamModel);
            IPCamDescription descr = IPCamDescriptionList.Instance[model];

            // в таблице содержатся не все модели, поэтому
            // для них придется брать параметры контактов из SERVER.xml

            // для Onvif камер:
            // Если устройство, подключенное к серверу, не является ONVIF-камерой PULL-POINT,
            // то количество входов и выходов переводится в нормативное состояние.
            if (model == IPCamModelType.Onvif && mediaType.IsOnvifPullPoint())
            {
                // ONVIF pull-point cameras use the server's counts as they are, with no table or
                // fallback limits.
                numInPins = camera.GpioProps.NumInPins;
                numOutPins = camera.GpioProps.NumOutPins;
                return;
            }

            // A table entry wins when present; otherwise the largest of the media-type, model and
            // server counts is used. Example: no entry, HUNT_DET_AUDIO (1), a non-Samsung model
            // (0) and NumInPins 3 give 3.
            int maxInPins = descr?.MaxInPins ?? Math.Max(
                                Math.Max(mediaType.GetMaxInPins(), model.GetMaxInPins()),
                                camera.GpioProps.NumInPins
                                );
            int maxOutPins = descr?.MaxOutPins ?? Math.Max(model.GetMaxOutPins(), camera.GpioProps.NumOutPins);

            // Adam media types expose the full maximum; others are clamped to the server count.
            // Example: table max 2 with NumInPins 4 gives 2; no entry with NumInPins 0 gives max 1
            // but 0 pins.
            numInPins = mediaType.IsAdam() ? maxInPins : Math.Min(maxInPins, camera.GpioProps.NumInPins);
            numOutPins = mediaType.IsAdam() ? maxOutPins : Math.Min(maxOutPins, camera.GpioProps.NumOutPins);
        }

        /// <summary>
        /// Makes the list equal to the first pinsSourceCount source entries by appending or
        /// trimming at the tail, so pins already shown keep their objects. Example: 5 shown and a
        /// count of 2 removes indices 4, 3 and 2. A negative count empties the list.
        /// </summary>
        private void DetectPins(ObservableCollection<PinProperties> pinsDest, object pinsDestSyncRoot,
            PinProperties[] pinsSource, int pinsSourceCount)
        {
            lock (pinsDestSyncRoot)
            {
                for (int i = pinsDest.Count; i < pinsSourceCount; i++)
                    pinsDest.Add(pinsSource[i]);
                while (pinsDest.Count > 0 && pinsDest.Count > pinsSourceCount)
                    pinsDest.RemoveAt(pinsDest.Count - 1);
            }
        }

        private void CameraOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            int numInPins, numOutPins;
            switch (args.PropertyName)
            {
                case "MediaType":
                case "CamModel":
                    DetectNumPins(_camera, out numInPins, out numOutPins);
                    DetectPins(_inPins, InPinsSyncRoot, _camera.GpioProps.InPins, numInPins);
                    DetectPins(_outPins, OutPinsSyncRoot, _camera.GpioProps.OutPins, numOutPins);
                    DetectSensors(_sensors, SensorsSyncRoot, _camera.MediaType);
                    break;
                case "IsEnabled":
                    if (!_camera.IsEnabled)
                        ResetState();
                    break;
            }
        }

        // Датчики присутствуют не в каждой камере и не все датчики поддерживаются разными камерами.
        private void DetectSensors(
            ObservableCollection<SensorProperties> sensors,
            object sensorsSyncRoot,
            int cameraMediaType)
        {
            // Rebuilt from scratch on every call; only TEMP_HUM_AUDIO_GPIO yields an entry, a
            // single temperature sensor.
            sensors.Clear();
            lock (sensorsSyncRoot)
            {
                if (cameraMediaType == (int)IPCamMediaType.TEMP_HUM_AUDIO_GPIO)
                {
                    sensors.Add(new TemperatureSensorProperties());
                }
            }
        }

        /// <summary>
        /// The count for the other side is computed but discarded.
        /// </summary>
        private void GpioPropsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            int numInPins, numOutPins;
            switch (args.PropertyName)
            {
                case "NumInPins":
                    DetectNumPins(_camera, out numInPins, out int _);
                    DetectPins(_inPins, InPinsSyncRoot, _camera.GpioProps.InPins, numInPins);
                    break;
                case "NumOutPins":
                    DetectNumPins(_camera, out _, out numOutPins);
                    DetectPins(_outPins, OutPinsSyncRoot, _camera.GpioProps.OutPins, numOutPins);
                    break;
            }
        }

        /// <summary>
        /// Sets each visible pin's State to null. GpioProperties.ProcessSignal then overwrites a
        /// null state on the next signal even if that pin's change bit is clear.
        /// </summary>
        private void ResetState()
        {
            lock (InPinsSyncRoot)
            {
                foreach (PinProperties inPin in InPins)
                    inPin.State = default;
            }

            lock (OutPinsSyncRoot)
            {
                foreach (PinProperties outPin in OutPins)
                    outPin.State = default;
            }
        }
    }
}
