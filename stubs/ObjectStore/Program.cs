// Stand-in for the HTTP object store that the export service uploads to (OBJECT_STORE_URL), which is
// not part of this code: serves the in-memory store on the address given (default http://127.0.0.1:5090).
using ObjectStore;

ObjectStoreServer.Create(args.FirstOrDefault() ?? "http://127.0.0.1:5090").Run();
