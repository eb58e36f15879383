/*
 * Wraps ReaderWriterLockSlim's enter and exit calls in disposable LockContext objects: each
 * extension method enters a read, write or upgradeable read lock and returns a context whose
 * Dispose runs the matching exit, so a using block releases the lock even when its body throws.
 */
using System;
using System.Threading;

namespace TelreRex.Archive {
	internal static class Synchronization {
		public static LockContext ReadLock(this ReaderWriterLockSlim syncRoot) {
			var result = new LockContext(syncRoot, l => l.ExitReadLock(), false);
			result.SyncRoot.EnterReadLock();
			return result;
		}

		public static LockContext WriteLock(this ReaderWriterLockSlim syncRoot) {
			var result = new LockContext(syncRoot, l => l.ExitWriteLock(), false);
			result.SyncRoot.EnterWriteLock();
			return result;
		}
		public static LockContext UpgradeableReadLock(this ReaderWriterLockSlim syncRoot) {
			var result = new LockContext(syncRoot, l => l.ExitUpgradeableReadLock(), true);
			result.SyncRoot.EnterUpgradeableReadLock();
			return result;
		}

		public class LockContext : IDisposable {
			readonly Action<ReaderWriterLockSlim> onDispose;
			readonly bool isUpgradeable;
			internal readonly ReaderWriterLockSlim SyncRoot;

			public LockContext(ReaderWriterLockSlim syncRoot, Action<ReaderWriterLockSlim> onDispose, bool isUpgradeable) {
				SyncRoot = syncRoot;
				this.onDispose = onDispose;
				this.isUpgradeable = isUpgradeable;
			}

			/// <summary>
			/// Only a context from UpgradeableReadLock may upgrade; each of the two contexts
			/// releases only its own lock, so both must be disposed, the inner write one first.
			/// </summary>
			public LockContext UpgradeToWriteLock() {
				if (!isUpgradeable)
					throw new InvalidOperationException("This instance isn't upgradeable");

				var result = new LockContext(SyncRoot, l => l.ExitWriteLock(), false);
				result.SyncRoot.EnterWriteLock();
				return result;
			}

			public void Dispose() {
				onDispose(SyncRoot);
			}
		}
	}
}
