namespace TelreRex
{
    /// <summary>
    /// The ONVIF preset tours that the server keeps for a channel under numbered keys
    /// ("tour.[n].title1251", "tour.[n].token"); an index not seen yet is added when set.
    /// </summary>
    internal sealed class PresetToursPropertiesCollection : NotifyObject
    {
        private readonly List<PresetTourProperties> _tours = new();

        public IReadOnlyList<PresetTourProperties> Tours => _tours;

        public PresetTourProperties GetOrCreateNew(int index)
        {
            lock (_tours)
            {
                while (_tours.Count <= index)
                    _tours.Add(new PresetTourProperties());
                return _tours[index];
            }
        }

        internal sealed class PresetTourProperties : NotifyObject
        {
            private string _title;
            private string _token;

            [ServerSetting("title1251", IsEncoding1251 = true)]
            public string Title
            {
                get => _title;
                private set => SetProperty(ref _title, value);
            }

            [ServerSetting("token")]
            public string Token
            {
                get => _token;
                private set => SetProperty(ref _token, value);
            }
        }
    }
}
