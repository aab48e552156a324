// Stands in for Unity Gaming Services Core (namespaces Unity.Services.Core and
// Unity.Services.Core.Environments): InitializeAsync with its options and the environment name.
// Nothing is contacted; initialization completes at once and is logged.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public class InitializationOptions
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public InitializationOptions SetOption(string key, object value) { Values[key] = value; return this; }
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }
        public static string EnvironmentName { get; private set; }

        public static Task InitializeAsync(InitializationOptions options = null)
        {
            object env = null;
            options?.Values.TryGetValue(Environments.EnvironmentsOptionsExtensions.EnvironmentNameKey, out env);
            EnvironmentName = env as string ?? "production";
            State = ServicesInitializationState.Initialized;
            UnityEngine.Debug.Log("UnityServices: initialized (environment " + EnvironmentName + ")");
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        internal const string EnvironmentNameKey = "com.unity.services.core.environment-name";

        public static InitializationOptions SetEnvironmentName(this InitializationOptions options, string environmentName)
        {
            return options.SetOption(EnvironmentNameKey, environmentName);
        }
    }
}
