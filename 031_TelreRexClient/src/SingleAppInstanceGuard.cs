/*
 * Keeps a second copy of the application from running by holding a named mutex for the guard's
 * lifetime. Construction waits up to a timeout to acquire it and throws MutexIsOwnedException if
 * another holder keeps it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace TelreRex.Client;

public class SingleAppInstanceGuard : IDisposable
{
    private readonly bool _hasHandle;
    private readonly Mutex _mutex;
    private int _disposed;

    public static string GlobalMutexID => "Global\\{" + MutexID + "}";

    /// <summary>
    /// Read from the executing assembly's GuidAttribute. GlobalMutexID wraps it in braces under the
    /// Global\ prefix, the Windows namespace shared across sessions.
    /// </summary>
    public static string MutexID => Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>().Value;

    public SingleAppInstanceGuard(string mutexID, TimeSpan waitTimeout)
    {
        _mutex = new Mutex(false, mutexID);

        // Grants full control to the Everyone SID so that processes under other accounts can open
        // the same mutex.
        var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);

        var securitySettings = new MutexSecurity();
        securitySettings.AddAccessRule(allowEveryoneRule);

        _mutex.SetAccessControl(securitySettings);

        _hasHandle = false;

        try
        {
            try
            {
                _hasHandle = _mutex.WaitOne(waitTimeout, false);
                if (!_hasHandle)
                    throw new TimeoutException("Timeout waiting for exclusive access");
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to this thread, so it counts as
                // acquired.
                _hasHandle = true;
            }
        }
        catch (TimeoutException exception)
        {
            throw new MutexIsOwnedException(exception);
        }
    }

    public SingleAppInstanceGuard(TimeSpan waitTimeout) : this(MutexID, waitTimeout)
    {
    }

    public void Dispose()
    {
        // Interlocked.Exchange makes the body run once. ReleaseMutex has to be called on the
        // thread that acquired the mutex.
        if (Interlocked.Exchange(ref _disposed, 1) == 1) 
            return;

        if (_hasHandle)
            _mutex.ReleaseMutex();

        _mutex.Dispose();
    }


}

[Serializable]
public class MutexIsOwnedException : Exception
{
    public MutexIsOwnedException()
    {
    }
    public MutexIsOwnedException(Exception innerException) : base("Another instance of application is running!", innerException)
    {
    }
}
