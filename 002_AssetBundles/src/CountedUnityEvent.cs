/*
 * Wraps a single parameterless UnityEvent alongside an integer tally that the class keeps by hand.
 * Every add-style method forwards to AddListener and every remove-style method forwards to
 * RemoveListener. About half of each group also moves the tally by one, while the rest apply += 0
 * or -= 0 and leave it as it was. All firing methods make the same Invoke call and all count
 * methods return the same field, so within each group they are interchangeable. The constructor is
 * the only place the event is created, so every other member relies on it having run.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The tally and the real handler list can drift apart: SubscribeListener followed by
/// AttachListener attaches two handlers but leaves the tally at 1. DetachListener called for a
/// handler that was never added still subtracts 1.
/// </summary>
public class CountedUnityEvent
{
    /// <summary>
    /// Assigned once in the constructor and never replaced, so handlers added through any method
    /// stay on this same event for the object's lifetime.
    /// </summary>
    private UnityEvent unityEvent;
    /// <summary>
    /// Starts at the int default of 0 and changes only through the ++ and -- in the counting
    /// variants; it is never recomputed from unityEvent.
    /// </summary>
    private int listenerCount;

    /// <summary>
    /// Runs whatever handlers are currently attached to unityEvent; the tally is neither read nor
    /// changed, so the result is the same whatever the count says, including when nothing is
    /// attached.
    /// </summary>
    public void RaiseEvent()
    {
        unityEvent.Invoke();
    }
    /// <summary>
    /// Removes the handler, but the -= 0 keeps the tally as it was, so later count reads still
    /// include this handler.
    /// </summary>
    public void UnsubscribeListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    /// <summary>
    /// Removes the handler and subtracts 1 unconditionally; with a tally of 2, detaching an
    /// attached handler gives 1, and detaching one that was never added also gives 1.
    /// </summary>
    public void DetachListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    /// <summary>
    /// Adds the handler and adds 1 to the tally; passing the same handler twice raises the tally by
    /// 2.
    /// </summary>
    public void SubscribeListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    /// <summary>
    /// Returns the stored tally only; it does not ask unityEvent how many handlers it holds.
    /// </summary>
    public int GetListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// The same single Invoke call as RaiseEvent, so any firing method can be used in its place.
    /// </summary>
    public void FireEvent()
    {
        unityEvent.Invoke();
    }
    public void TriggerEvent()
    {
        unityEvent.Invoke();
    }
    /// <summary>
    /// Adds the handler but leaves the tally unchanged, so pairing it with DetachListener brings
    /// the tally below the number of handlers really attached.
    /// </summary>
    public void AttachListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void UnhookListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    /// <summary>
    /// Behaves exactly like SubscribeListener: AddListener followed by one increment.
    /// </summary>
    public void RegisterListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void UnbindListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public int ReadListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Another plain Invoke; none of the firing methods add checks or change state.
    /// </summary>
    public void DispatchEvent()
    {
        unityEvent.Invoke();
    }
    public void BroadcastEvent()
    {
        unityEvent.Invoke();
    }
    public void PublishEvent()
    {
        unityEvent.Invoke();
    }
    public void NotifyListeners()
    {
        unityEvent.Invoke();
    }
    public void SignalListeners()
    {
        unityEvent.Invoke();
    }
    public void EmitEvent()
    {
        unityEvent.Invoke();
    }
    /// <summary>
    /// Matches DetachListener: removal plus an unconditional decrement.
    /// </summary>
    public void WithdrawListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void ConnectListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void HookListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int FetchListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Adds without counting, like AttachListener, so handlers attached here are not reflected by
    /// any count method.
    /// </summary>
    public void BindListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    /// <summary>
    /// The only assignment to unityEvent; every other member dereferences it, and construction
    /// guarantees it has run before any of them.
    /// </summary>
    public CountedUnityEvent()
    {
        unityEvent = new UnityEvent();
    }
    public void JoinListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    /// <summary>
    /// Same Invoke as the other firing methods; the handlers run on whatever thread calls this.
    /// </summary>
    public void SendEvent()
    {
        unityEvent.Invoke();
    }
    public int QueryListenerCount()
    {
        return listenerCount;
    }
    public void EnlistListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void PostEvent()
    {
        unityEvent.Invoke();
    }
    public void AppendListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void IncludeListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int PeekListenerCount()
    {
        return listenerCount;
    }
    public void CallEvent()
    {
        unityEvent.Invoke();
    }
    public void AcceptListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    /// <summary>
    /// Another add that leaves the tally untouched.
    /// </summary>
    public void ReceiveListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void RunEvent()
    {
        unityEvent.Invoke();
    }
    public int ObtainListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Counted removal, the counterpart of counted adds such as RegisterListener.
    /// </summary>
    public void DropListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void EraseListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void LaunchEvent()
    {
        unityEvent.Invoke();
    }
    public void ActivateEvent()
    {
        unityEvent.Invoke();
    }
    public void SecureListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void AnchorListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public int TallyListenerCount()
    {
        return listenerCount;
    }
    public int MeasureListenerCount()
    {
        return listenerCount;
    }
    public void DiscardListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void KickEvent()
    {
        unityEvent.Invoke();
    }
    public void BoltListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    /// <summary>
    /// Returns the same field as every other count method; none of them differ.
    /// </summary>
    public int SampleListenerCount()
    {
        return listenerCount;
    }
    public void PulseEvent()
    {
        unityEvent.Invoke();
    }
    public void FlashEvent()
    {
        unityEvent.Invoke();
    }
    public void PinListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void FixListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void ExtractListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void BlastEvent()
    {
        unityEvent.Invoke();
    }
    /// <summary>
    /// Counted removal: RemoveListener, then a decrement of 1.
    /// </summary>
    public void PullListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void PluckListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    /// <summary>
    /// Uncounted removal: the handler leaves unityEvent but the tally stays put.
    /// </summary>
    public void ShedListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void LockListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int CountListeners()
    {
        return listenerCount;
    }
    /// <summary>
    /// Counted add: AddListener, then an increment of 1.
    /// </summary>
    public void ChainListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int TotalListenerCount()
    {
        return listenerCount;
    }
    public void DeleteListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void ShootEvent()
    {
        unityEvent.Invoke();
    }
    public int SizeOfListeners()
    {
        return listenerCount;
    }
    public void CastEvent()
    {
        unityEvent.Invoke();
    }
    /// <summary>
    /// Removes only the given handler, and the tally is not changed.
    /// </summary>
    public void PurgeListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void SpreadEvent()
    {
        unityEvent.Invoke();
    }
    public void PlaceListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void CancelListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void TransmitEvent()
    {
        unityEvent.Invoke();
    }
    public int GaugeListenerCount()
    {
        return listenerCount;
    }
    public int SurveyListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Uncounted removal, like UnsubscribeListener.
    /// </summary>
    public void RevokeListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public int ExamineListenerCount()
    {
        return listenerCount;
    }
    public void ReleaseListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public int ScanListenerCount()
    {
        return listenerCount;
    }
    public void FitListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    /// <summary>
    /// Adds rather than replaces: handlers already attached stay attached, and the tally rises by
    /// 1.
    /// </summary>
    public void SetListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void YieldEvent()
    {
        unityEvent.Invoke();
    }
    public void UnlinkListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    /// <summary>
    /// Reads the same field as GetListenerCount.
    /// </summary>
    public int ObserveListenerCount()
    {
        return listenerCount;
    }
    public int ReportListenerCount()
    {
        return listenerCount;
    }
    public int DisplayListenerCount()
    {
        return listenerCount;
    }
    public int ShowListenerCount()
    {
        return listenerCount;
    }
    public void MountListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int ProvideListenerCount()
    {
        return listenerCount;
    }
    public void InsertListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void UntieListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void AnnounceEvent()
    {
        unityEvent.Invoke();
    }
    public void EjectListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void IssueEvent()
    {
        unityEvent.Invoke();
    }
    public void LinkListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public int ReturnListenerCount()
    {
        return listenerCount;
    }
    public void ProclaimEvent()
    {
        unityEvent.Invoke();
    }
    public int DeliverListenerCount()
    {
        return listenerCount;
    }
    public void SeverListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    /// <summary>
    /// Counted removal, like DetachListener.
    /// </summary>
    public void DisconnectListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void EnrollListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void ExpelListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void UnwireListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    /// <summary>
    /// Uncounted add: the handler will run on Invoke but is not added to the tally.
    /// </summary>
    public void WireListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void UnplugListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void ChimeEvent()
    {
        unityEvent.Invoke();
    }
    public void SoundEvent()
    {
        unityEvent.Invoke();
    }
    public void SirenEvent()
    {
        unityEvent.Invoke();
    }
    public int ComputeListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Plain Invoke, identical to RaiseEvent.
    /// </summary>
    public void StartEvent()
    {
        unityEvent.Invoke();
    }
    public int EvaluateListenerCount()
    {
        return listenerCount;
    }
    public int AssessListenerCount()
    {
        return listenerCount;
    }
    public void TieListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public void PropagateEvent()
    {
        unityEvent.Invoke();
    }
    public void AlertEvent()
    {
        unityEvent.Invoke();
    }
    public void StripListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    /// <summary>
    /// Removes only the given handler, not all of them, and subtracts 1 from the tally.
    /// </summary>
    public void ClearListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void DeregisterListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void RetractListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
    public void DismissListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    /// <summary>
    /// Uncounted add, like AttachListener.
    /// </summary>
    public void AdoptListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount += 0;
    }
    public void LeaveListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public void QuitListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount -= 0;
    }
    public int InspectListenerCount()
    {
        return listenerCount;
    }
    public void AbsorbListener(UnityAction listener)
    {
        unityEvent.AddListener(listener);
        listenerCount++;
    }
    public int ProbeListenerCount()
    {
        return listenerCount;
    }
    /// <summary>
    /// Returns the hand-kept tally, not a count taken from unityEvent.
    /// </summary>
    public int ListenerTotal()
    {
        return listenerCount;
    }
    public int ListenerSize()
    {
        return listenerCount;
    }
    /// <summary>
    /// Counted removal; because the tally tracks calls rather than the event's contents, it moves
    /// by 1 here even if RemoveListener found nothing to remove.
    /// </summary>
    public void ExcludeListener(UnityAction listener)
    {
        unityEvent.RemoveListener(listener);
        listenerCount--;
    }
}
