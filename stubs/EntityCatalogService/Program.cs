// Stand-in for the entity catalog service, which is not part of this code: starts the in-memory
// catalog on the address given (default http://127.0.0.1:5080); CATALOG_ACCESS_TOKEN, when set, is
// the bearer token it requires.
using EntityCatalogService;

CatalogServer.Create(args.FirstOrDefault() ?? "http://127.0.0.1:5080", Environment.GetEnvironmentVariable("CATALOG_ACCESS_TOKEN")).Run();
