/*
 * Specializes AutoLoader to fill in person photos. It matches view models by ID against
 * PersonData.PersonID and fetches the missing persons in one FaceRecognition.GetPersonsAsync call,
 * using the stored request parameters. A returned photo is applied through SetPhoto.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

using JetBrains.Annotations;

using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel
{
    public class PersonAutoLoader : AutoLoader<PersonDataVM, PersonData>
    {

        /// <summary>
        /// Throws ArgumentNullException for a null service or null request parameters. The view
        /// itself is passed on to the base constructor unchecked here.
        /// </summary>
        public PersonAutoLoader([NotNull] CollectionView personView, [NotNull] AnalyticServiceHttp analyticServiceHttp, [NotNull] RequestParameters requestParameters)
            : base(personView)
        {
            AnalyticServiceHttp = analyticServiceHttp ?? throw new ArgumentNullException(nameof(analyticServiceHttp));
            RequestParameters = requestParameters ?? throw new ArgumentNullException(nameof(requestParameters));
        }

        [NotNull]
        private AnalyticServiceHttp AnalyticServiceHttp { get; }

        [NotNull]
        private RequestParameters RequestParameters { get; }

        protected override string GetID(PersonData data) => data.PersonID;

        protected override string GetID(PersonDataVM personDataVm) => personDataVm.ID;

        protected override Task<IReadOnlyList<PersonData>> GetNewData(IReadOnlyList<string> ids, CancellationToken cancellationToken) => AnalyticServiceHttp.FaceRecognition.GetPersonsAsync(ids, RequestParameters, cancellationToken);

        /// <summary>
        /// Any non-null Photo counts as loaded, so a person holding an empty photo array is not
        /// requested again.
        /// </summary>
        protected override bool HasContent(PersonDataVM item) => item.Photo != null;

        protected override void ApplyContent(PersonDataVM personDataVm, PersonData data) => personDataVm.SetPhoto(data.Photo);
    }
}
