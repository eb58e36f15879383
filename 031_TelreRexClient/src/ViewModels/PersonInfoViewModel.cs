using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A person of the face dictionary as the client shows it; the photo may come later
    /// (SetPhoto).
    /// </summary>
    public class PersonInfoViewModel : NotifyObject
    {
        private BitmapSource _photo;

        public PersonInfoViewModel(PersonInfo person, BitmapSource photo)
        {
            Person = person ?? throw new ArgumentNullException(nameof(person));
            _photo = photo;
        }

        /// <summary>
        /// A person with no record behind it.
        /// </summary>
        protected PersonInfoViewModel()
        {
            Person = new PersonInfo { GroupList = [] };
        }

        public PersonInfo Person { get; }

        public string PersonID => Person.PersonID;

        public string Name => Person.Name;

        public string Surname => Person.Surname;

        public string Patronymic => Person.Patronymic;

        public IReadOnlyList<GroupList> GroupList => Person.GroupList;

        public string Information => Person.Information;

        public Gender Gender => Person.Gender;

        public DateTime Birthday => Person.Birthday;

        public DateTime AddedDate => Person.AddedDate;

        public bool IsDeleted => Person.IsDeleted;

        public Marker Source => Person.Source;

        /// <summary>
        /// Surname, name and patronymic, those that are set.
        /// </summary>
        public virtual string Readable => string.Join(" ", new[] { Surname, Name, Patronymic }.Where(x => !string.IsNullOrWhiteSpace(x)));

        public BitmapSource Photo
        {
            get => _photo;
            private set => SetProperty(ref _photo, value);
        }

        public void SetPhoto(BitmapSource photo)
        {
            Photo = photo;
        }

        public override string ToString() => Readable;
    }
}
