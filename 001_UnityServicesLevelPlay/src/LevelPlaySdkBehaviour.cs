/*
 * Starts the LevelPlay SDK from Inspector values and relays the result of initialization to two
 * UnityEvents. Awake can keep a single instance alive across scene loads. Start subscribes to the
 * SDK's init events and, when InitializeOnStart is set, calls Initialize, which picks the app key
 * for the platform and the user id and calls LevelPlay.Init. The static s_PersistentInstance is
 * the only state shared between instances, and it is cleared when that instance is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Unity.Services.LevelPlay
{
    /// <summary>
    /// Initializes the LevelPlay Unity SDK from an Inspector-configured component.
    /// Add and configure one instance before using any LevelPlay ad behaviour.
    /// </summary>
    [AddComponentMenu("Monetization/LevelPlay SDK")]
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(100)]
    [HelpURL("https://docs.unity.com/grow/levelplay/sdk/unity/")]
    public class LevelPlaySdkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Only instances with PersistAcrossScenes set claim or check this. A non-persistent
        /// instance is therefore never destroyed by Awake.
        /// </summary>
        static LevelPlaySdkBehaviour s_PersistentInstance;

        [SerializeField] string m_AndroidAppKey;
        [SerializeField] string m_IOSAppKey;
        [SerializeField] string m_UserId;
        [SerializeField] bool m_InitializeOnStart = true;
        [SerializeField] bool m_PersistAcrossScenes = true;
        /// <summary>
        /// Read only in Initialize, where it can only switch pausing on. Clearing it later does not
        /// call SetPauseGame(false).
        /// </summary>
        [SerializeField] bool m_PauseGameDuringAd;

        [SerializeField] UnityEvent<LevelPlayConfiguration> m_OnInitSuccess = new UnityEvent<LevelPlayConfiguration>();
        [SerializeField] UnityEvent<LevelPlayInitError> m_OnInitFailed = new UnityEvent<LevelPlayInitError>();

        /// <summary>
        /// Sets or gets an Android app key.
        /// </summary>
        public string AndroidAppKey
        {
            get { return m_AndroidAppKey; }
            set { m_AndroidAppKey = value; }
        }

        /// <summary>
        /// Sets or gets an iOS app key.
        /// </summary>
        public string IOSAppKey
        {
            get { return m_IOSAppKey; }
            set { m_IOSAppKey = value; }
        }

        /// <summary>
        /// Sets or gets the user id used for initialization.
        /// </summary>
        public string UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        /// <summary>
        /// Gets whether the SDK is initialized automatically on Start.
        /// </summary>
        public bool InitializeOnStart
        {
            get { return m_InitializeOnStart; }
            set { m_InitializeOnStart = value; }
        }

        /// <summary>
        /// Gets whether this component keeps the SDK alive between scene loads.
        /// </summary>
        public bool PersistAcrossScenes
        {
            get { return m_PersistAcrossScenes; }
            set { m_PersistAcrossScenes = value; }
        }

        /// <summary>
        /// Gets whether the game should be paused while an ad is shown.
        /// </summary>
        public bool PauseGameDuringAd
        {
            get { return m_PauseGameDuringAd; }
            set { m_PauseGameDuringAd = value; }
        }

        /// <summary>
        /// Gets the event triggered when initialization succeeds.
        /// </summary>
        public UnityEvent<LevelPlayConfiguration> OnInitSuccess => m_OnInitSuccess;

        /// <summary>
        /// Gets the event triggered when initialization fails.
        /// </summary>
        public UnityEvent<LevelPlayInitError> OnInitFailed => m_OnInitFailed;

        /// <summary>
        /// The app key selected for the current platform in the Inspector.
        /// </summary>
        public string AppKey => LevelPlayComponentUtility.SelectByPlatform(m_AndroidAppKey, m_IOSAppKey);

        void Awake()
        {
            if (!m_PersistAcrossScenes)
            {
                return;
            }

            // A later persistent instance destroys its whole GameObject, including other
            // components on it, so the first instance stays in charge.
            if (s_PersistentInstance != null && s_PersistentInstance != this)
            {
                Destroy(gameObject);
                return;
            }

            s_PersistentInstance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            // Subscribes even when InitializeOnStart is off, so the UnityEvents still fire if
            // initialization is started elsewhere.
            SubscribeSdkEvents();

            if (m_InitializeOnStart)
            {
                Initialize();
            }
        }

        void OnDestroy()
        {
            UnsubscribeSdkEvents();

            if (s_PersistentInstance == this)
            {
                s_PersistentInstance = null;
            }
        }

        /// <summary>
        /// Initializes the LevelPlay SDK using the configured app key and user id.
        /// </summary>
        public void Initialize()
        {
            // Repeated calls do nothing once the SDK is up. This return also comes before the
            // subscription below.
            if (LevelPlay.IsInitialized)
            {
                return;
            }

            string appKey = AppKey;

            if (string.IsNullOrEmpty(appKey))
            {
                LevelPlayLogger.LogWarning("LevelPlay SDK cannot initialize without an App Key. "
                    + "Set it on the '" + name + "' GameObject.");
                return;
            }

            // Covers calls made before Start. SubscribeSdkEvents removes the handlers first, so
            // Start plus Initialize still leaves a single subscription of each.
            SubscribeSdkEvents();

            // Pausing is requested before LevelPlay.Init.
            if (m_PauseGameDuringAd)
            {
                LevelPlay.SetPauseGame(true);
            }

            // An empty user id is sent as null, so "" and an unset field behave the same.
            LevelPlay.Init(
                appKey,
                string.IsNullOrEmpty(m_UserId) ? null : m_UserId);
        }

        /// <summary>
        /// Provides control for the developer to pause the app prior to ad display,
        /// and resume once the ad is closed.
        /// </summary>
        /// <param name="pause">true to pause, false to resume</param>
        public void SetPauseGame(bool pause)
        {
            LevelPlay.SetPauseGame(pause);
        }

        void SubscribeSdkEvents()
        {
            // Removing first makes repeated subscription add each handler only once. Removing a
            // handler that is not attached is a no-op for C# events.
            UnsubscribeSdkEvents();
            LevelPlay.OnInitSuccess += HandleInitSuccess;
            LevelPlay.OnInitFailed += HandleInitFailed;
        }

        void UnsubscribeSdkEvents()
        {
            LevelPlay.OnInitSuccess -= HandleInitSuccess;
            LevelPlay.OnInitFailed -= HandleInitFailed;
        }

        void HandleInitSuccess(LevelPlayConfiguration configuration)
        {
            // The destroyed-check runs inside the lambda, so a component destroyed before the
            // lambda runs invokes nothing.
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                if (this == null) { return; }
                m_OnInitSuccess.Invoke(configuration);
            });
        }

        void HandleInitFailed(LevelPlayInitError error)
        {
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                if (this == null) { return; }
                m_OnInitFailed.Invoke(error);
            });
        }
    }
}
