/*
 * Keeps a read-only observable list of sound descriptions that can be found by name, loaded from a
 * file path or removed by name.
 */
using System;
using System.Collections.ObjectModel;
using LazyCache.Providers;

namespace TelreRex.Client.Models.Sound
{
    public interface ISoundDescriptionManager : IDisposable
    {
        ReadOnlyObservableCollection<SoundDescription> SoundDescriptions { get; }
        
        ISoundDescription FindSoundDescription(string name);

        SoundDescription LoadSoundDescription(string filePath);

        void RemoveSoundDescription(string name);
    }
}
