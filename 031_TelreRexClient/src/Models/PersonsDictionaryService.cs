/*
 * Supplies face-recognition person records as view models and keeps each one in a shared cache for
 * two minutes under a key built from the person ID. Single lookups reuse a cached entry or fetch
 * it from the network on a miss. The bulk call fetches the whole list and adds a cache entry for
 * every person it returns. Photos are decoded through the image decoder with a task factory bound
 * to the constructing thread's synchronization context, and the raw bytes are dropped once
 * decoding succeeds. Errors in the public lookups become null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Decoding;
using TelreRex.UICommon;
using LazyCache;
using System.Windows.Media.Imaging;

namespace TelreRex.Client.Models
{
    public class PersonsDictionaryService : IPersonsDictionaryService
    {
        /// <summary>
        /// The prefix separates person entries from other keys in the shared cache; for example, ID
        /// "42" is stored as "person-42".
        /// </summary>
        private const string PersonsKeyPrefix = "person-";

        /// <summary>
        /// Its token goes to every network fetch and decode, so all of them share one cancellation
        /// source.
        /// </summary>
        private readonly Lifetime _lifeTime = new Lifetime();
        /// <summary>
        /// This captures the synchronization context current at construction, and
        /// FromCurrentSynchronizationContext throws when none is set, so the service must be
        /// created on a thread that has one, such as the UI thread.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory = new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext());

        private IFaceRecognitionService FaceRecognitionService
        {
            get;
        }

        private IBitmapSourceDecoder ImageDecoder
        {
            get;
        }

        private IAppCache PersonsCache
        {
            get;
        }

        private TimeSpan CachePeriod
        {
            // Expiry used for every cache entry added here, both on lookup misses and on bulk
            // loads.
            get;
        } = TimeSpan.FromMinutes(2.0);

        public PersonsDictionaryService(IAppCache cache, IFaceRecognitionService faceRecognitionService, IBitmapSourceDecoder imageDecoder)
        {
            PersonsCache = cache ?? throw new ArgumentNullException(nameof(cache));
            FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
            ImageDecoder = imageDecoder ?? throw new ArgumentNullException(nameof(imageDecoder));
        }

        /// <summary>
        /// Attempt to get person data from cache or fetch from network
        /// </summary>
        public async Task<PersonInfoViewModel?> GetPersonDataAsync(string personID, Marker source, bool withPhoto = true)
        {
            try
            {
                string cacheKey = GetCacheKey(personID);

                // The cache key ignores withPhoto. If the fetch yields null (no recognition for
                // the source), the Photo access below throws, and the catch turns that into a null
                // result.
                PersonInfoViewModel person = await PersonsCache.GetOrAddAsync(
                    cacheKey,
                    () => FetchPersonAsync(personID, source, withPhoto),
                    CachePeriod).ConfigureAwait(continueOnCapturedContext: false);

                // An entry cached by GetAllPersonsAsync or by a photo-less lookup may have no
                // photo, so one is fetched into the cached view model itself, which later readers
                // share.
                if (withPhoto && person.Photo == null)
                {
                    await FetchPhotoTaskAsync(person, source, CancellationToken.None);
                }

                return person;
            }
            catch (Exception)
            {
                // Any failure, including cancellation and network errors, becomes null for the
                // caller.
                return null;
            }
        }

        private async Task<PersonInfoViewModel?> FetchPersonAsync(string personID, Marker source, bool withPhoto)
        {
            var faceRecognition = FaceRecognitionService.TryGetRecognition(source);
            if (faceRecognition == null)
            {
                return null;
            }

            // Only the service-wide token governs this fetch; no caller token reaches it.
            var response = await faceRecognition.GetPersonAsync(personID, withPhoto, _lifeTime.Token)
                .ConfigureAwait(continueOnCapturedContext: false);

            PersonInfo person = response.Person;
            BitmapSource? photoViewModelData = null;

            if (withPhoto)
            {
                photoViewModelData = await DecodeImageAsync(person)
                    .ConfigureAwait(continueOnCapturedContext: true);
            }

            return new PersonInfoViewModel(person, photoViewModelData);
        }

        // Fetch FullSize Photo
        public async Task FetchPhotoTaskAsync(PersonInfoViewModel personViewModel, Marker source, CancellationToken cancellationToken)
        {
            // Returns without work when no recognition exists for the source or the view model
            // already has a photo. Exceptions from the network call, including cancellation by
            // either linked token, propagate to the caller.
            var faceRecognition = FaceRecognitionService.TryGetRecognition(source);
            if (faceRecognition == null)
            {
                return;
            }

            if (personViewModel.Photo != null)
            {
                return;
            }

            using CancellationTokenSource linkedCts =
                CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _lifeTime.Token);

            // Fetch Photo
            var response = await faceRecognition.GetPersonAsync(personViewModel.PersonID, withPhoto: true, linkedCts.Token)
                .ConfigureAwait(continueOnCapturedContext: true);

            // The decoded image goes to SetPhoto on the existing view model, so a cached instance
            // is updated in place rather than replaced.
            BitmapSource? photoViewModelData = await DecodeImageAsync(response.Person)
                .ConfigureAwait(continueOnCapturedContext: true);
            personViewModel.SetPhoto(photoViewModelData);
        }

        public async Task<IReadOnlyList<PersonInfoViewModel>> GetAllPersonsAsync(Marker source)
        {
            try
            {
                var faceRecognition = FaceRecognitionService.TryGetRecognition(source);
                if (faceRecognition == null)
                {
                    return Array.Empty<PersonInfoViewModel>();
                }

                // The list is requested without photos, so the decoding below produces an image
                // only if the server still sends image data.
                var persons = await faceRecognition.GetAllPersonsAsync(new GetPersonsRequest(withPhoto: false), _lifeTime.Token)
                    .ConfigureAwait(continueOnCapturedContext: false);
                if (persons.Persons == null || persons.Persons.Count == 0)
                {
                    return Array.Empty<PersonInfoViewModel>();
                }
                var personsData = new List<PersonInfoViewModel>(persons.Persons.Count);
                // Photos are decoded one after another only for short lists; for example, 499
                // persons are decoded and 500 are not.
                bool needPhoto = persons.Persons.Count < 500;
                foreach (PersonInfo person in persons.Persons)
                {
                    string cacheKey = GetCacheKey(person.PersonID);

                    BitmapSource? photoViewModelData = null;
                    if (needPhoto)
                    {
                        photoViewModelData = await DecodeImageAsync(person)
                            .ConfigureAwait(continueOnCapturedContext: false);
                    }

                    var personViewModel = new PersonInfoViewModel(person, photoViewModelData);
                    // Deleted persons are cached as well, even though the check below leaves them
                    // out of the returned list.
                    PersonsCache.Add(cacheKey, personViewModel, CachePeriod);

                    // Deleted person
                    if (!personViewModel.IsDeleted)
                    {
                        personsData.Add(personViewModel);
                    }
                }

                return personsData;
            }
            catch (Exception)
            {
                return Array.Empty<PersonInfoViewModel>();
            }
        }


        /// <summary>
        /// Decodes through the decoder on the UI task factory. On success it clears PhotoData on
        /// the given PersonInfo, so decoding the same object again returns null. A missing photo or
        /// any decoder error returns null, and an error leaves the bytes in place.
        /// </summary>
        private async Task<BitmapSource?> DecodeImageAsync(PersonInfo personData)
        {
            try
            {
                if (personData?.PhotoData == null)
                {
                    return null;
                }

                BitmapSource? photoViewModelData = await ImageDecoder.DecodeAsync(personData.PhotoData, _uiTaskFactory, _lifeTime.Token)
                    .ConfigureAwait(continueOnCapturedContext: false);

                // free data after decoding
                personData.PhotoData = null;
                return photoViewModelData;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetCacheKey(string personID) => $"{PersonsKeyPrefix}{personID}";
    }
}
