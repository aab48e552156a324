/*
 * Keeps one loaded Unity AssetBundle together with a count of its users and an Unloaded
 * notification. The constructor stores the bundle and starts the count at 1, and no method here
 * changes the count afterwards. The Add and Remove methods all edit the same Unloaded delegate
 * list through a lock-free compare-and-swap loop, so listeners can be attached or detached from
 * any thread. The unload methods come in two kinds: those passing false free only the bundle, and
 * those passing true also destroy every asset already loaded from it. Each unload method then
 * invokes Unloaded once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	/// <summary>
	/// Only the subscriber list is updated atomically. Bundle and ReferenceCount are plain public
	/// fields that callers read and write directly, with no lock around them.
	/// </summary>
	public class AssetBundleHandle
	{
		/// <summary>
		/// Set by the constructor. Every unload method dereferences it, so if it is set to null
		/// those methods throw NullReferenceException before Unloaded is raised.
		/// </summary>
		public UnityEngine.AssetBundle Bundle;
		/// <summary>
		/// Starts at 1 for the holder that created the handle. Nothing in this class reads it
		/// later, so the code that shares the handle decides when the count has dropped far enough
		/// and which unload method to call.
		/// </summary>
		public int ReferenceCount;
		/// <summary>
		/// Passes false, so Unity frees the bundle's own data while meshes, textures and other
		/// objects already loaded from it stay usable. Subscribers are told only after the bundle
		/// is released, so a listener can no longer load from Bundle.
		/// </summary>
		internal void UnloadBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			// Unloaded is null when nobody has subscribed, and the check skips the call in that
			// case.
			if (Unloaded != null)
			{
				// Listeners run synchronously in the order they were added. If one throws, the
				// later ones are skipped and the exception reaches whoever called the unload
				// method.
				Unloaded();
			}
		}

		/// <summary>
		/// Detaches handler without a lock. The loop takes a snapshot of the current list, builds a
		/// new list without handler, and stores it only if the field still equals the snapshot.
		/// Delegate.Remove drops the last matching occurrence, so removing A from [A, B, A] leaves
		/// [A, B]. If handler is absent the list is unchanged, and removing the only entry leaves
		/// null.
		/// </summary>
		internal void RemoveUnloadedHandler(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				// CompareExchange returns what the field held before the call. Example: the
				// snapshot is [A], but another thread has meanwhile stored [A, C]. The call
				// returns [A, C], which differs from the snapshot, so the loop repeats and removes
				// handler from [A, C] instead.
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal as RemoveUnloadedHandler. Every Remove method in this
		/// class edits the one Unloaded list, so a handler attached through any Add method can be
		/// detached through any Remove method.
		/// </summary>
		internal void RemoveUnloadedCallback(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same snapshot, remove and swap loop on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedListener(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Attaches handler with the same snapshot and swap loop. Delegate.Combine appends, so
		/// adding B to [A] gives [A, B], and A runs first when Unloaded fires. Adding one handler
		/// twice makes it run twice, and it then needs two removals. A null handler leaves the list
		/// as it was.
		/// </summary>
		internal void AddUnloadedHandler(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal, retrying until no other thread has changed the list
		/// between the read and the swap.
		/// </summary>
		internal void RemoveUnloadedObserver(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append as AddUnloadedHandler, so the new handler runs after
		/// those already attached.
		/// </summary>
		internal void AddUnloadedCallback(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal; removing a handler that was never added returns the
		/// list unchanged and the loop ends after one pass.
		/// </summary>
		internal void RemoveUnloadedSubscriber(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append; on the first subscription the field goes from null to a
		/// list holding only handler.
		/// </summary>
		internal void AddUnloadedListener(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedReceiver(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal; after the last handler is removed the field becomes
		/// null and unload methods skip notification.
		/// </summary>
		internal void RemoveUnloadedRecipient(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedWatcher(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves exactly like UnloadBundle: it keeps already-loaded objects alive, then notifies
		/// listeners.
		/// </summary>
		internal void ReleaseBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// This is a field-like event, so inside this class the name refers to its backing delegate
		/// field. That is why the Add and Remove methods can pass it by ref to
		/// Interlocked.CompareExchange. It starts null, which means no subscribers.
		/// </summary>
		internal event Action Unloaded;

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedNotifier(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedObserver(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Passes true, so Unity also destroys every object already loaded from this bundle, and
		/// any remaining references to those assets then point at destroyed objects. Listeners are
		/// called after that destruction, so they must not use those assets.
		/// </summary>
		internal void UnloadBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedDelegate(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedTarget(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle: it passes false and then raises Unloaded.
		/// </summary>
		internal void DisposeBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets: it passes true, so loaded assets are destroyed
		/// before listeners run.
		/// </summary>
		internal void ReleaseBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedAction(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedSubscriber(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets: loaded assets are destroyed, then listeners are
		/// notified.
		/// </summary>
		internal void DisposeBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundle: loaded assets survive, then listeners are notified.
		/// </summary>
		internal void FreeBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedReceiver(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedRecipient(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void CloseBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedWatcher(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void CloseBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedHook(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void FreeBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedNotifier(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedDelegate(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false. Nothing records that an unload has happened,
		/// so each later unload call reaches Unity again and raises Unloaded again.
		/// </summary>
		internal void DropBundle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedSink(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void UnloadBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void ReleaseBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedConsumer(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedTarget(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedAction(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void ReleaseBundleAndAssetsHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedResponder(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedHook(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedSink(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void DropBundleAndAssets()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void UnloadBundleAndAssetsHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void DisposeBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedConsumer(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedResponder(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void CloseBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedReporter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void FreeBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedReporter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedMonitor(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedMonitor(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedTracker(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedWaiter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void DropBundleHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void UnloadBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedTracker(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedCaller(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void ReleaseBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedSender(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedWaiter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedEmitter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedCatcher(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Wraps a bundle that is already loaded and counts the caller as its first user. The
		/// argument is not checked: null is stored as given and fails only later, when an unload
		/// method dereferences it.
		/// </summary>
		public AssetBundleHandle(UnityEngine.AssetBundle bundle)
		{
			Bundle = bundle;
			ReferenceCount = 1;
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedBinding(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void DisposeBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedCaller(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedSlot(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundleAndAssets, passing true.
		/// </summary>
		internal void DisposeBundleAndAssetsHandle()
		{
			Bundle.Unload(unloadAllLoadedObjects: true);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedSender(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedLink(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void CloseBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedEmitter(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void FreeBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Uses the same lock-free removal on the shared Unloaded list.
		/// </summary>
		internal void RemoveUnloadedRelay(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Remove(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Uses the same lock-free append on the shared Unloaded list.
		/// </summary>
		internal void AddUnloadedCatcher(Action handler)
		{
			Action action = Unloaded;
			Action action2;
			do
			{
				action2 = action;
				Action value = (Action)Delegate.Combine(action2, handler);
				action = Interlocked.CompareExchange(ref Unloaded, value, action2);
			}
			while ((object)action != action2);
		}

		/// <summary>
		/// Behaves like UnloadBundle, passing false.
		/// </summary>
		internal void DropBundleFile()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}

		/// <summary>
		/// Behaves like UnloadBundle: it frees only the bundle data, keeps loaded assets, and then
		/// raises Unloaded once.
		/// </summary>
		internal void UnloadBundleData()
		{
			Bundle.Unload(unloadAllLoadedObjects: false);
			if (Unloaded != null)
			{
				Unloaded();
			}
		}
	}
}
