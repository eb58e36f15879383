// Stand-in for the entity catalog service's notifications hub: clients only listen; the catalog
// sends each change to all of them (CatalogStore.NotifyAsync).
using Microsoft.AspNetCore.SignalR;

namespace EntityCatalogService;

public sealed class NotificationsHub : Hub;
