/*
 * A Country subtype that adds nothing and passes both constructor values to its base.
 */
using System;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    public class UnknownCountry : Country
    {
        public UnknownCountry(String twoAlphaName, String description) : base(twoAlphaName, description)
        {

        }
    }
}
