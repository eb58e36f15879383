/*
 * Converts a channel's automation rules between the editor's observable model and the analytics
 * SDK's ChannelAutomationSettings, and holds the editor-side list for JSON serialization. Each
 * rule pairs an action with a trigger. The private GetActionType and GetTriggerType overloads map
 * one action or trigger in each direction, and the two private Convert overloads combine them per
 * rule. Convert() is the outbound path: it drops rules that are empty or whose trigger lacks a
 * required setting, then maps the rest. The constructor taking an SDK object is the inbound path
 * and keeps every rule. Line, area and zone indices are the SDK ID plus one on the editor side.
 */
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;

namespace ConfigGUI.Model.Data
{
    /// <summary>
    /// Opt-in serialization means Newtonsoft.Json reads and writes only members marked with
    /// [JsonProperty]; of the members declared here, only the AutomationSettings property is
    /// marked, so the conversion helpers never reach the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class ChannelAutomationSettings : NotifyObject
    {
        /// <summary>
        /// Backing field for the rule list, declared non-null with null! but left unassigned by the
        /// parameterless constructor; it must be given a collection before Convert() runs, because
        /// the Where calls there are made directly on it.
        /// </summary>
        private ObservableCollection<AutomationSettings> _automationSettings = null!;
        /// <summary>
        /// The setter passes the field by reference to RaisePropertyChanged together with the new
        /// value and does not assign the field itself; replacing the whole collection goes through
        /// this path, while item additions and removals are reported by the ObservableCollection's
        /// own change events.
        /// </summary>
        [JsonProperty]
        public ObservableCollection<AutomationSettings> AutomationSettings { get => _automationSettings; set => RaisePropertyChanged(ref _automationSettings, value); }
        #region To EC
        /// <summary>
        /// Maps an editor action to its SDK counterpart by runtime type. Only RaiseEventAction is
        /// recognised, and its Name and ID are copied into a new SDK object; any other action, or a
        /// null action (a type test on null is false), yields null, and the rule is then sent with
        /// no action.
        /// </summary>
        private static TelreRex.Analytics.SDK.AutomationAction? GetActionType(IAutomationAction settings)
        {
            if (settings is RaiseEventAction raiseEvent)
                return new TelreRex.Analytics.SDK.RaiseEventAction { Name = raiseEvent.Name, ID = raiseEvent.ID };
            else return null;
        }

        /// <summary>
        /// Maps an editor trigger to an SDK trigger by testing its runtime type in turn and
        /// returning at the first match. Triggers that group several variants hold the chosen
        /// variant in CurrentSetting and are resolved a second time on it, copying parameters such
        /// as group IDs, plate numbers, directions and patterns. Line, intrusion area and zone
        /// triggers subtract one from CurrentSetting.Index, so a line with Index 3 is sent as
        /// LineID 2, and the inbound mapping adds the one back. A null trigger, an unmatched type
        /// or an unmatched variant ends in null.
        /// </summary>
        private static TelreRex.Analytics.SDK.AutomationTrigger? GetTriggerType(IAutomationTrigger settings)
        {
            // Person recognition: the variant held in CurrentSetting selects the SDK trigger. A
            // variant not listed here, including a null CurrentSetting, leaves this block and
            // reaches the final return null.
            if (settings is RecognitionTrigger recognition)
            {
                // Every branch in this group returns, so the plain if here and the else-if chain
                // below behave as a single chain.
                if (recognition.CurrentSetting is GroupRecognitionSettings group)
                    return new TelreRex.Analytics.SDK.PersonGroupTrigger() { GroupID = group.GroupID };
                // ExcludeGroup copies one GroupID, while ExcludePersonGroups further down copies a
                // whole Groups collection, and each goes to its own SDK type.
                if (recognition.CurrentSetting is ExcludeGroupRecognitionSettings excludeGroup)
                    return new TelreRex.Analytics.SDK.ExcludePersonGroupTrigger() { GroupID = excludeGroup.GroupID };
                else if (recognition.CurrentSetting is NotRecognizedSettings)
                    return new TelreRex.Analytics.SDK.NotRecognizedPersonTrigger();
                else if (recognition.CurrentSetting is FakeFaceDetectedSettings)
                    return new TelreRex.Analytics.SDK.FakeFaceDetectedTrigger();
                else if (recognition.CurrentSetting is PersonRecognitionSettings person)
                    return new TelreRex.Analytics.SDK.PersonTrigger() { PersonID = person.PersonID };
                else if (recognition.CurrentSetting is ExcludePersonGroupsRecognitionSettings excludeGroups)
                    return new TelreRex.Analytics.SDK.ExcludePersonGroupsTrigger() { Groups = excludeGroups.Groups };
            }
            else if (settings is LicensePlateRecognitionTrigger licensePlate)
            {
                // Every license plate variant carries Direction, copied together with the group
                // ID, group list, plate number or country name. Unlisted variants fall through to
                // null as in the recognition block.
                if (licensePlate.CurrentSetting is AllCarGroupsRecognitionSettings carGroup)
                    return new TelreRex.Analytics.SDK.CarGroupTrigger() { GroupID = carGroup.GroupID, Direction = carGroup.Direction };
                // KnownCarsExcludingGroups and AnyCarsExcludingGroups copy the same two values,
                // Groups and Direction, but produce different SDK trigger types, so the variant
                // class alone carries the distinction.
                if (licensePlate.CurrentSetting is KnownCarsExcludingGroupsSettings knownCars)
                    return new TelreRex.Analytics.SDK.KnownCarsExcludingGroupsTrigger() { Groups = knownCars.Groups, Direction = knownCars.Direction };
                else if (licensePlate.CurrentSetting is AnyCarsExcludingGroupsSettings anyCars)
                    return new TelreRex.Analytics.SDK.AnyCarsExcludingGroupsTrigger() { Groups = anyCars.Groups, Direction = anyCars.Direction };
                else if (licensePlate.CurrentSetting is CarRecognitionSettings car)
                    return new TelreRex.Analytics.SDK.CarTrigger() { Number = car.Number, Direction = car.Direction };
                else if (licensePlate.CurrentSetting is NumberNotRecognizedSettings numberNotRecognized)
                    return new TelreRex.Analytics.SDK.NumberNotRecognizedTrigger() { Direction = numberNotRecognized.Direction };
                else if (licensePlate.CurrentSetting is CarDetectedSettings carDetected)
                    return new TelreRex.Analytics.SDK.CarDetectedTrigger() { Direction = carDetected.Direction };
                else if (licensePlate.CurrentSetting is CarFromCountrySettings fromCountry)
                    return new TelreRex.Analytics.SDK.CarFromCountryTrigger() { Country = fromCountry.CountryName, Direction = fromCountry.Direction };
            }
            else if (settings is WagonNumberRecognizedTrigger wagon)
            {
                // Wagon number recognition has a single variant; any other CurrentSetting, or
                // none, yields null.
                if (wagon.CurrentSetting is WagonRecognitionSettings wagonSettings)
                    return new TelreRex.Analytics.SDK.WagonNumberRecognizedTrigger() { Number = wagonSettings.Number };
            }
            else if (settings is LineCrossedInTrigger lineIn) return new TelreRex.Analytics.SDK.LineCrossedInTrigger() { LineID = lineIn.CurrentSetting.Index - 1 };
            else if (settings is LineCrossedOutTrigger lineOut) return new TelreRex.Analytics.SDK.LineCrossedOutTrigger() { LineID = lineOut.CurrentSetting.Index - 1 };
            else if (settings is IntrusionEnteredTrigger intrusionEntered) return new TelreRex.Analytics.SDK.IntrusionEnteredTrigger() { AreaID = intrusionEntered.CurrentSetting.Index - 1 };
            else if (settings is IntrusionExitedTrigger intrusionExited) return new TelreRex.Analytics.SDK.IntrusionExitedTrigger() { AreaID = intrusionExited.CurrentSetting.Index - 1 };
            else if (settings is ZoneInactiveTrigger zoneInactive) return new TelreRex.Analytics.SDK.ZoneInactiveTrigger() { ZoneID = zoneInactive.CurrentSetting.Index - 1 };
            else if (settings is ZoneActiveTrigger zoneActive) return new TelreRex.Analytics.SDK.ZoneActiveTrigger() { ZoneID = zoneActive.CurrentSetting.Index - 1 };
            else if (settings is FaceDetectedTrigger) return new TelreRex.Analytics.SDK.FaceDetectedTrigger();
            else if (settings is HumanDetectedTrigger) return new TelreRex.Analytics.SDK.HumanDetectedTrigger();
            else if (settings is ObjectRemovedTrigger) return new TelreRex.Analytics.SDK.ObjectRemovedTrigger();
            else if (settings is ObjectLeftTrigger) return new TelreRex.Analytics.SDK.ObjectLeftTrigger();
            else if (settings is CounterInTrigger) return new TelreRex.Analytics.SDK.CounterInTrigger();
            else if (settings is CounterOutTrigger) return new TelreRex.Analytics.SDK.CounterOutTrigger();
            else if (settings is FireDetectedTrigger) return new TelreRex.Analytics.SDK.FireDetectedTrigger();
            else if (settings is SmokeDetectedTrigger) return new TelreRex.Analytics.SDK.SmokeDetectedTrigger();
            else if (settings is LoudSoundDetectedTrigger) return new TelreRex.Analytics.SDK.LoudSoundDetectedTrigger();
            else if (settings is LowSpeedDetectedTrigger) return new TelreRex.Analytics.SDK.LowSpeedTrigger();
            else if (settings is HighSpeedDetectedTrigger) return new TelreRex.Analytics.SDK.HighSpeedTrigger();
            else if (settings is WrongDirectionTrigger) return new TelreRex.Analytics.SDK.WrongDirectionTrigger();
            else if (settings is FaceHiddenTrigger) return new TelreRex.Analytics.SDK.FaceHiddenTrigger();
            else if (settings is ObjectDetectedTrigger) return new TelreRex.Analytics.SDK.ObjectDetectedTrigger();
            else if (settings is MaxTotalMassTrigger) return new TelreRex.Analytics.SDK.MaxTotalMassTrigger();
            else if (settings is MaxObjectsAmountTrigger) return new TelreRex.Analytics.SDK.MaxObjectsAmountTrigger();
            else if (settings is NoFaceMaskTrigger) return new TelreRex.Analytics.SDK.NoFaceMaskTrigger();
            else if (settings is HumanInDangerTrigger) return new TelreRex.Analytics.SDK.HumanInDangerTrigger();
            else if (settings is MaxObjectViolatedTrigger) return new TelreRex.Analytics.SDK.MaxObjectViolatedTrigger();
            else if (settings is MinObjectViolatedTrigger) return new TelreRex.Analytics.SDK.MinObjectViolatedTrigger();
            else if (settings is DeviceActivatedTrigger) return new TelreRex.Analytics.SDK.DeviceActivatedTrigger();
            else if (settings is DeviceInactivatedTrigger) return new TelreRex.Analytics.SDK.DeviceInactivatedTrigger();
            else if (settings is ObstacleAppearedTrigger) return new TelreRex.Analytics.SDK.ObstacleAppearedTrigger();
            else if (settings is ObstacleDisappearedTrigger) return new TelreRex.Analytics.SDK.ObstacleDisappearedTrigger();
            else if (settings is DefocusTrigger) return new TelreRex.Analytics.SDK.DefocusTrigger();
            else if (settings is FlashTrigger) return new TelreRex.Analytics.SDK.FlashTrigger();
            else if (settings is DarkenTrigger) return new TelreRex.Analytics.SDK.DarkenTrigger();
            else if (settings is TextMatchTrigger textMatch)
            {
                // Text matching variants: both wildcard forms pass Pattern as WildcardPattern, the
                // regex form passes it as RegexPattern, and NotFoundSettings maps to a
                // CodeNotFoundTrigger without parameters.
                if (textMatch.CurrentSetting is ContainsWildcardSettings containsWildcard) return new TelreRex.Analytics.SDK.ContainsWildcardTrigger { WildcardPattern = containsWildcard.Pattern };
                else if (textMatch.CurrentSetting is NotContainsWildcardSettings notContainsWildcard) return new TelreRex.Analytics.SDK.NotContainsWildcardTrigger { WildcardPattern = notContainsWildcard.Pattern };
                else if (textMatch.CurrentSetting is RegexSettings regex) return new TelreRex.Analytics.SDK.MatchRegexTrigger { RegexPattern = regex.Pattern };
                else if (textMatch.CurrentSetting is NotFoundSettings) return new TelreRex.Analytics.SDK.CodeNotFoundTrigger();
            }
            else if (settings is SmokingDetectedTrigger) return new TelreRex.Analytics.SDK.SmokingDetectedTrigger();
            else if (settings is MotobikeDetectedTrigger) return new TelreRex.Analytics.SDK.MotobikeDetectedTrigger();
            else if (settings is BicycleDetectedTrigger) return new TelreRex.Analytics.SDK.BicycleDetectedTrigger();
            else if (settings is BusDetectedTrigger) return new TelreRex.Analytics.SDK.BusDetectedTrigger();
            else if (settings is TrainDetectedTrigger) return new TelreRex.Analytics.SDK.TrainDetectedTrigger();
            else if (settings is PetDetectedTrigger) return new TelreRex.Analytics.SDK.PetDetectedTrigger();
            else if (settings is BirdDetectedTrigger) return new TelreRex.Analytics.SDK.BirdDetectedTrigger();
            else if (settings is StockDetectedTrigger) return new TelreRex.Analytics.SDK.StockDetectedTrigger();
            else if (settings is AirplaneDetectedTrigger) return new TelreRex.Analytics.SDK.AirplaneDetectedTrigger();
            else if (settings is VehicleDetectedTrigger) return new TelreRex.Analytics.SDK.VehicleDetectedTrigger();
            else if (settings is NoHardhatDetectedTrigger) return new TelreRex.Analytics.SDK.NoHardhatDetectedTrigger();
            else if (settings is NoTopCoverallsTrigger) return new TelreRex.Analytics.SDK.NoTopCoverallsTrigger();
            else if (settings is NoBottomCoverallsTrigger) return new TelreRex.Analytics.SDK.NoBottomCoverallsTrigger();
            else if (settings is WeaponDetectedTrigger) return new TelreRex.Analytics.SDK.WeaponDetectedTrigger();
            else if (settings is MaxVolumeViolatedEventTrigger) return new TelreRex.Analytics.SDK.MaxVolumeViolatedEventTrigger();
            else if (settings is MinVolumeViolatedEventTrigger) return new TelreRex.Analytics.SDK.MinVolumeViolatedEventTrigger();
            else if (settings is MaxAreaViolatedEventTrigger) return new TelreRex.Analytics.SDK.MaxAreaViolatedEventTrigger();
            else if (settings is MinAreaViolatedEventTrigger) return new TelreRex.Analytics.SDK.MinAreaViolatedEventTrigger();
            else if (settings is MaxHeightViolatedEventTrigger) return new TelreRex.Analytics.SDK.MaxHeightViolatedEventTrigger();
            else if (settings is MinHeightViolatedEventTrigger) return new TelreRex.Analytics.SDK.MinHeightViolatedEventTrigger();
            else if (settings is GestureReactionEventTrigger) return new TelreRex.Analytics.SDK.GestureReactionEventTrigger();
            else if (settings is PoseDetectedEventTrigger) return new TelreRex.Analytics.SDK.PoseDetectedEventTrigger();
            else if (settings is MaxClassViolatedEventTrigger) return new TelreRex.Analytics.SDK.MaxClassViolatedEventTrigger();
            else if (settings is MinClassViolatedEventTrigger) return new TelreRex.Analytics.SDK.MinClassViolatedEventTrigger();
            else if (settings is HumanLoiteringEventTrigger) return new TelreRex.Analytics.SDK.HumanLoiteringEventTrigger();
            else if (settings is NoGlassesDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoGlassesDetectedEventTrigger();
            else if (settings is NoRespiratorDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoRespiratorDetectedEventTrigger();
            else if (settings is NoGlovesDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoGlovesDetectedEventTrigger();
            else if (settings is NoBootsDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoBootsDetectedEventTrigger();
            else if (settings is NoGasMaskDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoGasMaskDetectedEventTrigger();
            else if (settings is NoBabushkaDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoBabushkaDetectedEventTrigger();
            else if (settings is NoHeadphonesDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoHeadphonesDetectedEventTrigger();
            else if (settings is NoHelmetDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoHelmetDetectedEventTrigger();
            else if (settings is NoSafetyRopeDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoSafetyRopeDetectedEventTrigger();
            else if (settings is NoCapDetectedEventTrigger) return new TelreRex.Analytics.SDK.NoCapDetectedEventTrigger();
            else if (settings is PhoneFoundEventTrigger) return new TelreRex.Analytics.SDK.PhoneFoundEventTrigger();
            else if (settings is KnifeFoundEventTrigger) return new TelreRex.Analytics.SDK.KnifeFoundEventTrigger();
            else if (settings is GunFoundEventTrigger) return new TelreRex.Analytics.SDK.GunFoundEventTrigger();
            else if (settings is StickFoundEventTrigger) return new TelreRex.Analytics.SDK.StickFoundEventTrigger();
            else if (settings is ShockerFoundEventTrigger) return new TelreRex.Analytics.SDK.ShockerFoundEventTrigger();
            else if (settings is SprayFoundEventTrigger) return new TelreRex.Analytics.SDK.SprayFoundEventTrigger();
            else if (settings is BackpackFoundEventTrigger) return new TelreRex.Analytics.SDK.BackpackFoundEventTrigger();
            else if (settings is ArmUnsafeEventTrigger) return new TelreRex.Analytics.SDK.ArmUnsafeEventTrigger();
            else if (settings is LegUnsafeEventTrigger) return new TelreRex.Analytics.SDK.LegUnsafeEventTrigger();
            else if (settings is HeadUnsafeEventTrigger) return new TelreRex.Analytics.SDK.HeadUnsafeEventTrigger();
            else if (settings is BodyUnsafeEventTrigger) return new TelreRex.Analytics.SDK.BodyUnsafeEventTrigger();
            else if (settings is SabotageDetectedEventTrigger) return new TelreRex.Analytics.SDK.SabotageDetectedEventTrigger();
            else if (settings is MotionEventTrigger motion)
            {
                // Motion triggers pass only ClassType from their settings; if CurrentSetting is
                // not MotionTriggerSettings, the chain ends in null.
                if (motion.CurrentSetting is MotionTriggerSettings motionSettings) return new TelreRex.Analytics.SDK.MotionEventTrigger() { ClassType = motionSettings.ClassType };
            }
            else if (settings is ShiftDetectedEventTrigger) return new TelreRex.Analytics.SDK.ShiftDetectedEventTrigger();
            // Reached by a null trigger, a trigger type not tested above, or a grouped trigger
            // whose CurrentSetting matched none of its variants; the outbound Convert then stores
            // a null SDK trigger for that rule.
            return null;
        }
        #endregion
        #region From EC
        /// <summary>
        /// Inbound counterpart of the action mapping: only an SDK RaiseEventAction is rebuilt as an
        /// editor RaiseEventAction with the same Name and ID. Any other action, or null, becomes
        /// null.
        /// </summary>
        private static IAutomationAction? GetActionType(TelreRex.Analytics.SDK.AutomationAction settings)
        {
            if (settings is TelreRex.Analytics.SDK.RaiseEventAction raiseEvent)
                return new RaiseEventAction { Name = raiseEvent.Name, ID = raiseEvent.ID };
            else return null;
        }

        /// <summary>
        /// Rebuilds an editor trigger from an SDK trigger. Grouped variants are wrapped back into
        /// their container trigger with the matching settings object. For example, an SDK
        /// PersonGroupTrigger becomes a RecognitionTrigger holding GroupRecognitionSettings with
        /// the same GroupID, and a CarTrigger becomes a LicensePlateRecognitionTrigger with the
        /// plate number and direction.
        /// </summary>
        private static IAutomationTrigger? GetTriggerType(TelreRex.Analytics.SDK.AutomationTrigger settings)
        {
            // Arms are tried top to bottom. The discard arm returns null for a null input or any
            // SDK type not listed, so unknown triggers do not throw. ID-based arms add one, so
            // ZoneID 0 becomes zone 1 and LineID 2 becomes 3, undoing the outbound minus one.
            return settings switch
            {
                TelreRex.Analytics.SDK.LineCrossedInTrigger trigger => new LineCrossedInTrigger(trigger.LineID + 1),
                TelreRex.Analytics.SDK.LineCrossedOutTrigger trigger => new LineCrossedOutTrigger(trigger.LineID + 1),
                TelreRex.Analytics.SDK.NotRecognizedPersonTrigger _ => new RecognitionTrigger(new NotRecognizedSettings()),
                TelreRex.Analytics.SDK.PersonGroupTrigger trigger => new RecognitionTrigger(new GroupRecognitionSettings(trigger.GroupID)),
                TelreRex.Analytics.SDK.ExcludePersonGroupTrigger trigger => new RecognitionTrigger(new ExcludeGroupRecognitionSettings(trigger.GroupID)),
                TelreRex.Analytics.SDK.ExcludePersonGroupsTrigger trigger => new RecognitionTrigger(new ExcludePersonGroupsRecognitionSettings(trigger.Groups)),
                TelreRex.Analytics.SDK.PersonTrigger trigger => new RecognitionTrigger(new PersonRecognitionSettings(trigger.PersonID)),
                TelreRex.Analytics.SDK.CarTrigger trigger => new LicensePlateRecognitionTrigger(new CarRecognitionSettings(trigger.Number, trigger.Direction)),
                TelreRex.Analytics.SDK.WagonNumberRecognizedTrigger trigger => new WagonNumberRecognizedTrigger(new WagonRecognitionSettings(trigger.Number)),
                TelreRex.Analytics.SDK.CarGroupTrigger trigger => new LicensePlateRecognitionTrigger(new AllCarGroupsRecognitionSettings(trigger.GroupID, trigger.Direction)),
                TelreRex.Analytics.SDK.CarFromCountryTrigger trigger => new LicensePlateRecognitionTrigger(new CarFromCountrySettings(trigger.Country, trigger.Direction)),
                TelreRex.Analytics.SDK.KnownCarsExcludingGroupsTrigger trigger => new LicensePlateRecognitionTrigger(new KnownCarsExcludingGroupsSettings(trigger.Groups, trigger.Direction)),
                TelreRex.Analytics.SDK.AnyCarsExcludingGroupsTrigger trigger => new LicensePlateRecognitionTrigger(new AnyCarsExcludingGroupsSettings(trigger.Groups, trigger.Direction)),
                TelreRex.Analytics.SDK.NumberNotRecognizedTrigger trigger => new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings(trigger.Direction)),
                TelreRex.Analytics.SDK.CarDetectedTrigger trigger => new LicensePlateRecognitionTrigger(new CarDetectedSettings(trigger.Direction)),
                TelreRex.Analytics.SDK.IntrusionEnteredTrigger trigger => new IntrusionEnteredTrigger(trigger.AreaID + 1),
                TelreRex.Analytics.SDK.IntrusionExitedTrigger trigger => new IntrusionExitedTrigger(trigger.AreaID + 1),
                TelreRex.Analytics.SDK.ZoneInactiveTrigger trigger => new ZoneInactiveTrigger(trigger.ZoneID + 1),
                TelreRex.Analytics.SDK.ZoneActiveTrigger trigger => new ZoneActiveTrigger(trigger.ZoneID + 1),
                TelreRex.Analytics.SDK.FaceDetectedTrigger _ => new FaceDetectedTrigger(),
                TelreRex.Analytics.SDK.HumanDetectedTrigger _ => new HumanDetectedTrigger(),
                TelreRex.Analytics.SDK.ObjectRemovedTrigger _ => new ObjectRemovedTrigger(),
                TelreRex.Analytics.SDK.ObjectLeftTrigger _ => new ObjectLeftTrigger(),
                TelreRex.Analytics.SDK.CounterInTrigger _ => new CounterInTrigger(),
                TelreRex.Analytics.SDK.CounterOutTrigger _ => new CounterOutTrigger(),
                TelreRex.Analytics.SDK.FireDetectedTrigger _ => new FireDetectedTrigger(),
                TelreRex.Analytics.SDK.SmokeDetectedTrigger _ => new SmokeDetectedTrigger(),
                TelreRex.Analytics.SDK.LoudSoundDetectedTrigger _ => new LoudSoundDetectedTrigger(),
                TelreRex.Analytics.SDK.LowSpeedTrigger _ => new LowSpeedDetectedTrigger(),
                TelreRex.Analytics.SDK.HighSpeedTrigger _ => new HighSpeedDetectedTrigger(),
                TelreRex.Analytics.SDK.WrongDirectionTrigger _ => new WrongDirectionTrigger(),
                TelreRex.Analytics.SDK.FaceHiddenTrigger _ => new FaceHiddenTrigger(),
                TelreRex.Analytics.SDK.ObjectDetectedTrigger _ => new ObjectDetectedTrigger(),
                TelreRex.Analytics.SDK.MaxTotalMassTrigger _ => new MaxTotalMassTrigger(),
                TelreRex.Analytics.SDK.MaxObjectsAmountTrigger _ => new MaxObjectsAmountTrigger(),
                TelreRex.Analytics.SDK.NoFaceMaskTrigger _ => new NoFaceMaskTrigger(),
                TelreRex.Analytics.SDK.HumanInDangerTrigger _ => new HumanInDangerTrigger(),
                TelreRex.Analytics.SDK.MinObjectViolatedTrigger _ => new MinObjectViolatedTrigger(),
                TelreRex.Analytics.SDK.MaxObjectViolatedTrigger _ => new MaxObjectViolatedTrigger(),
                TelreRex.Analytics.SDK.ObstacleAppearedTrigger _ => new ObstacleAppearedTrigger(),
                TelreRex.Analytics.SDK.ObstacleDisappearedTrigger _ => new ObstacleDisappearedTrigger(),
                TelreRex.Analytics.SDK.DeviceActivatedTrigger _ => new DeviceActivatedTrigger(),
                TelreRex.Analytics.SDK.DeviceInactivatedTrigger _ => new DeviceInactivatedTrigger(),
                TelreRex.Analytics.SDK.DefocusTrigger _ => new DefocusTrigger(),
                TelreRex.Analytics.SDK.FlashTrigger _ => new FlashTrigger(),
                TelreRex.Analytics.SDK.DarkenTrigger _ => new DarkenTrigger(),
                TelreRex.Analytics.SDK.ContainsWildcardTrigger trigger => new TextMatchTrigger(new ContainsWildcardSettings(trigger.WildcardPattern)),
                TelreRex.Analytics.SDK.NotContainsWildcardTrigger trigger => new TextMatchTrigger(new NotContainsWildcardSettings(trigger.WildcardPattern)),
                TelreRex.Analytics.SDK.MatchRegexTrigger trigger => new TextMatchTrigger(new RegexSettings(trigger.RegexPattern)),
                TelreRex.Analytics.SDK.CodeNotFoundTrigger _ => new TextMatchTrigger(new NotFoundSettings()),
                TelreRex.Analytics.SDK.SmokingDetectedTrigger _ => new SmokingDetectedTrigger(),
                TelreRex.Analytics.SDK.MotobikeDetectedTrigger _ => new MotobikeDetectedTrigger(),
                TelreRex.Analytics.SDK.BicycleDetectedTrigger _ => new BicycleDetectedTrigger(),
                TelreRex.Analytics.SDK.BusDetectedTrigger _ => new BusDetectedTrigger(),
                TelreRex.Analytics.SDK.TrainDetectedTrigger _ => new TrainDetectedTrigger(),
                TelreRex.Analytics.SDK.PetDetectedTrigger _ => new PetDetectedTrigger(),
                TelreRex.Analytics.SDK.BirdDetectedTrigger _ => new BirdDetectedTrigger(),
                TelreRex.Analytics.SDK.StockDetectedTrigger _ => new StockDetectedTrigger(),
                TelreRex.Analytics.SDK.AirplaneDetectedTrigger _ => new AirplaneDetectedTrigger(),
                TelreRex.Analytics.SDK.VehicleDetectedTrigger _ => new VehicleDetectedTrigger(),
                TelreRex.Analytics.SDK.NoHardhatDetectedTrigger _ => new NoHardhatDetectedTrigger(),
                TelreRex.Analytics.SDK.NoTopCoverallsTrigger _ => new NoTopCoverallsTrigger(),
                TelreRex.Analytics.SDK.NoBottomCoverallsTrigger _ => new NoBottomCoverallsTrigger(),
                TelreRex.Analytics.SDK.WeaponDetectedTrigger _ => new WeaponDetectedTrigger(),
                TelreRex.Analytics.SDK.MaxVolumeViolatedEventTrigger _ => new MaxVolumeViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MinVolumeViolatedEventTrigger _ => new MinVolumeViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MaxAreaViolatedEventTrigger _ => new MaxAreaViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MinAreaViolatedEventTrigger _ => new MinAreaViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MaxHeightViolatedEventTrigger _ => new MaxHeightViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MinHeightViolatedEventTrigger _ => new MinHeightViolatedEventTrigger(),
                TelreRex.Analytics.SDK.GestureReactionEventTrigger _ => new GestureReactionEventTrigger(),
                TelreRex.Analytics.SDK.PoseDetectedEventTrigger _ => new PoseDetectedEventTrigger(),
                TelreRex.Analytics.SDK.MaxClassViolatedEventTrigger _ => new MaxClassViolatedEventTrigger(),
                TelreRex.Analytics.SDK.MinClassViolatedEventTrigger _ => new MinClassViolatedEventTrigger(),
                TelreRex.Analytics.SDK.HumanLoiteringEventTrigger _ => new HumanLoiteringEventTrigger(),
                TelreRex.Analytics.SDK.NoGlassesDetectedEventTrigger _ => new NoGlassesDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoRespiratorDetectedEventTrigger _ => new NoRespiratorDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoGlovesDetectedEventTrigger _ => new NoGlovesDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoBootsDetectedEventTrigger _ => new NoBootsDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoGasMaskDetectedEventTrigger _ => new NoGasMaskDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoBabushkaDetectedEventTrigger _ => new NoBabushkaDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoHeadphonesDetectedEventTrigger _ => new NoHeadphonesDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoHelmetDetectedEventTrigger _ => new NoHelmetDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoSafetyRopeDetectedEventTrigger _ => new NoSafetyRopeDetectedEventTrigger(),
                TelreRex.Analytics.SDK.NoCapDetectedEventTrigger _ => new NoCapDetectedEventTrigger(),
                TelreRex.Analytics.SDK.PhoneFoundEventTrigger _ => new PhoneFoundEventTrigger(),
                TelreRex.Analytics.SDK.KnifeFoundEventTrigger _ => new KnifeFoundEventTrigger(),
                TelreRex.Analytics.SDK.GunFoundEventTrigger _ => new GunFoundEventTrigger(),
                TelreRex.Analytics.SDK.StickFoundEventTrigger _ => new StickFoundEventTrigger(),
                TelreRex.Analytics.SDK.ShockerFoundEventTrigger _ => new ShockerFoundEventTrigger(),
                TelreRex.Analytics.SDK.SprayFoundEventTrigger _ => new SprayFoundEventTrigger(),
                TelreRex.Analytics.SDK.BackpackFoundEventTrigger _ => new BackpackFoundEventTrigger(),
                TelreRex.Analytics.SDK.ArmUnsafeEventTrigger _ => new ArmUnsafeEventTrigger(),
                TelreRex.Analytics.SDK.LegUnsafeEventTrigger _ => new LegUnsafeEventTrigger(),
                TelreRex.Analytics.SDK.HeadUnsafeEventTrigger _ => new HeadUnsafeEventTrigger(),
                TelreRex.Analytics.SDK.BodyUnsafeEventTrigger _ => new BodyUnsafeEventTrigger(),
                TelreRex.Analytics.SDK.SabotageDetectedEventTrigger _ => new SabotageDetectedEventTrigger(),
                TelreRex.Analytics.SDK.MotionEventTrigger trigger => new MotionEventTrigger(trigger.ClassType),
                TelreRex.Analytics.SDK.ShiftDetectedEventTrigger _ => new ShiftDetectedEventTrigger(),
                _ => null
            };
        }
        #endregion

        /// <summary>
        /// Builds the SDK object for this channel. Rules with both trigger and action null are
        /// dropped first. CanSaveTrigger then drops rules whose trigger is present but not
        /// saveable. The remaining rules are mapped one by one in their list order. A rule with an
        /// action but no trigger passes both filters and is sent with a null trigger.
        /// </summary>
        public TelreRex.Analytics.SDK.ChannelAutomationSettings Convert()
        {
            // Select(Convert) binds to the overload that takes the editor AutomationSettings,
            // chosen by the element type of the sequence. ToList runs the mapping at once, so the
            // SDK object holds a list that later edits to the observable collection do not change.
            return new TelreRex.Analytics.SDK.ChannelAutomationSettings
            {
                AutomationSettings = AutomationSettings
                .Where(x => x.Trigger is not null || x.Action is not null)
                .Where(x => CanSaveTrigger(x.Trigger))
                .Select(Convert)
                .ToList()
            };
        }
        /// <summary>
        /// Decides whether a rule's trigger may be saved. A null trigger is accepted, which keeps
        /// action-only rules. When a setting is chosen, IsCorrectTriggerSettings judges it. When
        /// none is chosen, only trigger types that can work without a setting are accepted.
        /// </summary>
        private static bool CanSaveTrigger(IAutomationTrigger trigger)
        {
            if (trigger is null) return true;
            // Example: a LineCrossedIn trigger with a null CurrentSetting goes to
            // IsNullTriggerSettings, which returns false, so its rule is left out of the SDK
            // object. A trigger whose EventType is not in that list returns true and is kept.
            if (trigger.CurrentSetting is not null)
                return IsCorrectTriggerSettings(trigger);
            else
                return IsNullTriggerSettings(trigger.EventType);
        }

        /// <summary>
        /// Accepts the chosen setting when AvailableSettings reports that it is not filled, or when
        /// the setting is one of the listed options, compared with ==. Otherwise the rule is kept
        /// only if some listed option is a RecognitionSetting, so a choice outside a list of
        /// non-recognition options is rejected.
        /// </summary>
        private static bool IsCorrectTriggerSettings(IAutomationTrigger trigger)
        {
            if (!trigger.AvailableSettings.IsFilled || trigger.AvailableSettings.Any(x => x == trigger.CurrentSetting)) return true;
            // Any over an empty AvailableSettings returns false, so a filled but empty option list
            // rejects the rule at this point.
            return trigger.AvailableSettings.Any(x => x is RecognitionSetting);
        }

        /// <summary>
        /// Returns false for the trigger types that cannot be saved without a setting: line
        /// crossing in and out, intrusion entered and exited, face and license plate recognition,
        /// zone active and inactive, and wagon recognition. Every other EventTriggerType, including
        /// any value not named here, returns true through the discard arm.
        /// </summary>
        private static bool IsNullTriggerSettings(EventTriggerType eventType)
        {
            return eventType switch
            {
                EventTriggerType.LineCrossedIn => false,
                EventTriggerType.LineCrossedOut => false,
                EventTriggerType.IntrusionEntered => false,
                EventTriggerType.IntrusionExited => false,
                EventTriggerType.FaceRecognition => false,
                EventTriggerType.LicensePlateRecognition => false,
                EventTriggerType.ZoneInactive => false,
                EventTriggerType.ZoneActive => false,
                EventTriggerType.WagonRecognized => false,
                _ => true
            };
        }
        /// <summary>
        /// Outbound per-rule mapping. Action and trigger are mapped independently, so either one
        /// may be null in the SDK rule even after the filters in Convert().
        /// </summary>
        private TelreRex.Analytics.SDK.AutomationSettings Convert(AutomationSettings settings)
        {
            return new TelreRex.Analytics.SDK.AutomationSettings
            {
                Action = GetActionType(settings.Action),
                Trigger = GetTriggerType(settings.Trigger)
            };
        }
        /// <summary>
        /// Inbound per-rule mapping used by the SDK-based constructor. SDK types with no editor
        /// equivalent become a null action or trigger rather than an exception, and the rule is
        /// still kept.
        /// </summary>
        private AutomationSettings Convert(TelreRex.Analytics.SDK.AutomationSettings settings)
        {
            return new AutomationSettings
            {
                Action = GetActionType(settings.Action),
                Trigger = GetTriggerType(settings.Trigger)
            };
        }

        /// <summary>
        /// The parameterless constructor leaves the rule list unassigned, so AutomationSettings
        /// must be set before Convert() is called.
        /// </summary>
        public ChannelAutomationSettings() { }
        /// <summary>
        /// Builds the editor model from an SDK object without the filtering that Convert() applies,
        /// so every SDK rule appears in the list, possibly with a null action or trigger. Both
        /// settings and its AutomationSettings list must be non-null, because Select is called on
        /// the list directly.
        /// </summary>
        public ChannelAutomationSettings(TelreRex.Analytics.SDK.ChannelAutomationSettings settings)
        {
            // Here Select(Convert) picks the overload that takes the SDK AutomationSettings.
            // ToList runs the mapping once, before the observable collection is built.
            var converted = settings.AutomationSettings.Select(Convert).ToList();
            // Assigns through the property, so construction takes the same RaisePropertyChanged
            // path as any later replacement. The target-typed new builds an ObservableCollection
            // that copies the items of the converted list.
            this.AutomationSettings = new(converted);
        }
    }
}
