/*
 * Wraps a non-null parking group as a checkable item and tests parking view models against it by
 * their parking ID.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;

namespace TelreRex.EventFeed.ViewModels
{
    public class SelectableParking : SelectableObject
    {
        public IParkingGroup Parking { get; }

        private SelectableParking(IParkingGroup parking)
        {
            Parking = parking ?? throw new ArgumentNullException(nameof(parking));
        }

        /// <summary>
        /// Chains to the private constructor so its null check runs first, and a null group throws
        /// before IsChecked is set.
        /// </summary>
        public SelectableParking(IParkingGroup parking, bool isChecked) : this(parking)
        {
            IsChecked = isChecked;
        }

        public bool Matches(ParkingViewModel parkingViewModel)
        {
            return Parking.Matches(parkingViewModel.ParkingID);
        }
    }
}
