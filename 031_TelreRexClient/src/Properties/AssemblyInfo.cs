using System.Runtime.InteropServices;

// SingleAppInstanceGuard.MutexID reads this id: the client's single-instance mutex and the pipe
// that the client listens on and the IpcBridge sends to are named after it.
[assembly: Guid("4969d0c7-ae07-432d-a251-b144c859f257")]
