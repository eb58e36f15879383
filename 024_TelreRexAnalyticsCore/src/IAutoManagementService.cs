/*
 * Async contract for cars and their reference data. It covers cars, owners, brand models and
 * colors, each with add, edit, delete and list calls, plus a lookup by number and country. Every
 * method takes a CancellationToken, and all four delete calls share DeleteRequest.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IAutoManagementService
    {
        Task<CarProperties> AddCarAsync(CarInfoAddRequest carInfoAddRequest,
            CancellationToken cancellationToken);

        /// <summary>
        /// Batch form: one CarsInfoAddRequest in, a list of CarProperties out.
        /// </summary>
        Task<IReadOnlyList<CarProperties>> AddCarsAsync(CarsInfoAddRequest carInfoAddRequest,
            CancellationToken cancellationToken);

        Task<CarProperties> GetCarAsync(Guid autoID,
            CancellationToken cancellationToken);

        Task<IReadOnlyList<CarProperties>> GetAllCarsAsync(IReadOnlyList<string> fields,
            CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the owner, model and color edits, this returns no entity.
        /// </summary>
        Task EditCarAsync(CarInfoEditRequest carInfoEditRequest,
            CancellationToken cancellationToken);

        Task DeleteCarAsync(DeleteRequest deleteRequest,
            CancellationToken cancellationToken);

        Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(CancellationToken cancellationToken);

        Task<CarOwner> AddCarOwnerAsync(AddCarOwner request,
            CancellationToken cancellationToken);

        Task<CarOwner> EditCarOwnerAsync(EditCarOwner request,
            CancellationToken cancellationToken);

        Task DeleteCarOwnerAsync(DeleteRequest request,
            CancellationToken cancellationToken);

        Task<IReadOnlyList<CarBrandModel>> GetAllCarModelsAsync(CancellationToken cancellationToken);

        Task<CarBrandModel> AddCarModelAsync(AddCarModel model,
            CancellationToken cancellationToken);

        Task<CarBrandModel> EditCarModelAsync(CarModelRequest model,
            CancellationToken cancellationToken);

        Task DeleteCarModelAsync(DeleteRequest model,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes plain number and country strings instead of a request object and answers with a
        /// FindCarResponse.
        /// </summary>
        Task<FindCarResponse> FindCarByNumberAsync(string number,
            string country,
            CancellationToken cancellationToken);

        Task<CarColor> AddCarColorAsync(AddCarColorRequest color,
            CancellationToken cancellationToken);

        Task<CarColor> EditCarColorAsync(EditCarColorRequest color,
            CancellationToken cancellationToken);

        Task DeleteCarColorAsync(DeleteRequest request,
            CancellationToken cancellationToken);

        Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(CancellationToken cancellationToken);
    }
}
