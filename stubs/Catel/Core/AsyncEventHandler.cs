// Stands in for Catel's Catel.AsyncEventHandler<TEventArgs>: an event whose handlers return a task.
using System.Threading.Tasks;

namespace Catel;

public delegate Task AsyncEventHandler<in TEventArgs>(object sender, TEventArgs e);
