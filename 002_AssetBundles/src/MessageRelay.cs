/// <summary>
/// Every Send method writes its message, and every Receive or Read method returns text, through the
/// same single IKeyValueStore held in the static field store. That store is a SystemClipboardAccess
/// created on first use by whichever getter or the Store property runs first. Because all fifteen
/// private getters share one body and return that same instance, the category in a method's name
/// does not separate anything. A write from any Send method replaces what any Receive method reads
/// next; for example, SendPaymentMessage("a") followed by ReceiveDebugMessage() reads from the
/// store that received "a". Creation is not locked, and the field is never reset.
/// </summary>
public class MessageRelay
{
  private static IKeyValueStore store;

  public static void SendInfoMessage(string message)
  {
    MessageRelay.GetInfoStore().WriteValue(message);
  }

  public static void SendWarningMessage(string message)
  {
    MessageRelay.GetWarningStore().WriteValue(message);
  }

  private static IKeyValueStore Store
  {
    get
    {
      if (MessageRelay.store == null)
        MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
      return MessageRelay.store;
    }
  }

  public static string ReceiveDebugMessage()
  {
    return MessageRelay.Store.ReadValue();
  }

  public static string ReceiveTraceMessage() => MessageRelay.GetTraceStore().ReadValue();

  public static string ReceiveUserMessage() => MessageRelay.GetErrorStore().ReadValue();

  public static string ReceiveAuditMessage() => MessageRelay.GetAuditStore().ReadValue();

  public static string ReceiveTelemetryMessage() => MessageRelay.GetTelemetryReadStore().ReadValue();

  public static string ReceiveLatestMessage() => MessageRelay.Store.ReadValue();

  public static string ReceiveNoticeMessage() => MessageRelay.GetSessionStore().ReadValue();

  public static string ReceiveSessionMessage() => MessageRelay.GetMetricStore().ReadValue();

  public static string ReceiveSystemMessage() => MessageRelay.GetNetworkStore().ReadValue();

  public static string ReceiveNetworkMessage() => MessageRelay.GetSessionStore().ReadValue();

  public static string ReceiveEventMessage() => MessageRelay.GetTelemetryStore().ReadValue();

  public static string ReadMessage() => MessageRelay.Store.ReadValue();

  public static string ReceiveErrorMessage() => MessageRelay.GetFaultStore().ReadValue();

  public static void WriteMessage(string message)
  {
    MessageRelay.Store.WriteValue(message);
  }

  public static void SendTraceMessage(string message)
  {
    MessageRelay.GetWarningStore().WriteValue(message);
  }

  public static void SendEventMessage(string message)
  {
    MessageRelay.GetErrorStore().WriteValue(message);
  }

  public static void SendSystemMessage(string message)
  {
    MessageRelay.GetErrorStore().WriteValue(message);
  }

  public static void SendSessionMessage(string message)
  {
    MessageRelay.GetSessionStore().WriteValue(message);
  }

  public static void SendStorageMessage(string message)
  {
    MessageRelay.GetStorageStore().WriteValue(message);
  }

  public static void SendSocialMessage(string message)
  {
    MessageRelay.GetPaymentStore().WriteValue(message);
  }

  public static void SendErrorMessage(string message)
  {
    MessageRelay.GetErrorStore().WriteValue(message);
  }

  public static void SendTelemetryMessage(string message)
  {
    MessageRelay.GetTelemetryStore().WriteValue(message);
  }

  public static void SendUserMessage(string message)
  {
    MessageRelay.GetSessionStore().WriteValue(message);
  }

  public static void SendCacheMessage(string message)
  {
    MessageRelay.GetAuditStore().WriteValue(message);
  }

  public static void SendDebugMessage(string message)
  {
    MessageRelay.GetDebugStore().WriteValue(message);
  }

  public static void SendPaymentMessage(string message)
  {
    MessageRelay.GetPaymentStore().WriteValue(message);
  }

  public static void SendAlertMessage(string message)
  {
    MessageRelay.GetAlertStore().WriteValue(message);
  }

  public static void SendMetricMessage(string message)
  {
    MessageRelay.GetMetricStore().WriteValue(message);
  }

  public static void SendNetworkMessage(string message)
  {
    MessageRelay.GetNetworkStore().WriteValue(message);
  }

  public static void SendReplayMessage(string message)
  {
    MessageRelay.GetAlertStore().WriteValue(message);
  }

  private static IKeyValueStore GetTraceStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetAuditStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetAlertStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetInfoStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetTelemetryReadStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetWarningStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetErrorStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetDebugStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetFaultStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetPaymentStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetNetworkStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetSessionStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetStorageStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetMetricStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }

  private static IKeyValueStore GetTelemetryStore()
  {
    if (MessageRelay.store == null)
      MessageRelay.store = (IKeyValueStore) new SystemClipboardAccess();
    return MessageRelay.store;
  }
}
