/*
 * Produces random missing-protective-equipment demo events from the equipment flags configured in
 * the settings. Create delegates to GenerateEv for a typed event, then sets the timestamp, a
 * region from RandomRect03, a new GUID and a random object ID. GenerateEv turns the flags mask
 * into an ordered list of candidate items and draws one index into it. It then builds the matching
 * No…Event subclass with a random confidence. Each equipment flag has one mask check and one event
 * branch, and the candidates keep the order of the mask checks.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class NoProtectiveEquipmentEventGenerator: IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly ProtectiveEquipmentDetectorSettings _settings;

		public NoProtectiveEquipmentEventGenerator(ProtectiveEquipmentDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{
			
			// Casting the settings value to the ProtectiveEquipment flags enum lets GenerateEv
			// test each bit separately.
			var ev = GenerateEv((ProtectiveEquipment)_settings.Equipments);
			ev.EventTime = timestamp;
			// The region comes from RandomRect03, as in the item generator, while the other
			// generators here use RandomRect.
			ev.Region = _random.RandomRect03();
			ev.ID = Guid.NewGuid();

			ev.ObjectID = _random.RandomID();
			return ev;
		}

		private NoProtectiveEquipmentEvent GenerateEv(ProtectiveEquipment equipment)
		{
			var equipmentVariant = new List<ProtectiveEquipment>();
			// NoEquipment is a candidate only when the whole mask equals it. Every other check
			// needs all of that flag's bits to be set. For example, a mask of Glasses|Helmet gives
			// the list [Glasses, Helmet], and one of those two is drawn.
			if (equipment == ProtectiveEquipment.NoEquipment) equipmentVariant.Add(ProtectiveEquipment.NoEquipment);
			if ((equipment & ProtectiveEquipment.Glasses) == ProtectiveEquipment.Glasses) equipmentVariant.Add(ProtectiveEquipment.Glasses);
			if ((equipment & ProtectiveEquipment.Respirator) == ProtectiveEquipment.Respirator) equipmentVariant.Add(ProtectiveEquipment.Respirator);
			if ((equipment & ProtectiveEquipment.Gloves) == ProtectiveEquipment.Gloves) equipmentVariant.Add(ProtectiveEquipment.Gloves);
			if ((equipment & ProtectiveEquipment.Boots) == ProtectiveEquipment.Boots) equipmentVariant.Add(ProtectiveEquipment.Boots);
			if ((equipment & ProtectiveEquipment.GasMask) == ProtectiveEquipment.GasMask) equipmentVariant.Add(ProtectiveEquipment.GasMask);
			if ((equipment & ProtectiveEquipment.Babushka) == ProtectiveEquipment.Babushka) equipmentVariant.Add(ProtectiveEquipment.Babushka);
			if ((equipment & ProtectiveEquipment.Headphones) == ProtectiveEquipment.Headphones) equipmentVariant.Add(ProtectiveEquipment.Headphones);
			if ((equipment & ProtectiveEquipment.Helmet) == ProtectiveEquipment.Helmet) equipmentVariant.Add(ProtectiveEquipment.Helmet);
			if ((equipment & ProtectiveEquipment.SafetyRope) == ProtectiveEquipment.SafetyRope) equipmentVariant.Add(ProtectiveEquipment.SafetyRope);
			if ((equipment & ProtectiveEquipment.Cap) == ProtectiveEquipment.Cap) equipmentVariant.Add(ProtectiveEquipment.Cap);

			// Index into the variant list, with an exclusive upper bound. The name variantIndex is reused
			// here from the variantIndex generator.
			var variantIndex = _random.RandomPercent(0, equipmentVariant.Count);
			NoProtectiveEquipmentEvent ev = null;
			// The branches are separate ifs, not else-ifs, so the last branch matching the drawn
			// item decides ev.
			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Glasses)
			{
				// NoEquipmentConfidence is a whole-number draw from RandomPercent(0, 101) divided
				// by 100f; for example, 42 becomes 0.42.
				ev = new NoGlassesEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Respirator)
			{
				ev = new NoRespiratorEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Gloves)
			{
				ev = new NoGlovesEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Boots)
			{
				ev = new NoBootsEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.GasMask)
			{
				ev = new NoGasMaskEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Babushka)
			{
				ev = new NoBabushkaEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Headphones)
			{
				ev = new NoHeadphonesEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Helmet)
			{
				ev = new NoHelmetEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.SafetyRope)
			{
				ev = new NoSafetyRopeEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			if (equipmentVariant[variantIndex] == ProtectiveEquipment.Cap)
			{
				ev = new NoCapEvent
				{
					NoEquipmentConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}

			return ev;
		}
	}
}
