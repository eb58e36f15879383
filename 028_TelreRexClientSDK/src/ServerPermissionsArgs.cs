/*
 * Generic record pairing a server identifier with its permissions, written with an explicit
 * constructor and Deconstruct in place of positional record syntax.
 */
namespace TelreRex.Client.SDK
{
    /// <summary>
    /// 权限模式事件信息
    /// </summary>
    /// <typeparam name="TId">服务器类型</typeparam>
    /// <typeparam name="TPermissions">权限类型</typeparam>
    public record ServerPermissionsArgs<TId, TPermissions>
    {
        public ServerPermissionsArgs(TId Server, TPermissions Permissions)
        {
            this.Server = Server;
            this.Permissions = Permissions;
        }

        public TId Server { get; init; }

        public TPermissions Permissions { get; init; }

        /// <summary>
        /// Enables tuple-style unpacking, e.g. var (server, perms) = args;
        /// </summary>
        public void Deconstruct(out TId Server, out TPermissions Permissions)
        {
            Server = this.Server;
            Permissions = this.Permissions;
        }
    }
}
