/*
 * Keeps one scene-persistent VideoManager that other code reaches through Instance, plus a list of
 * VideoContainers that survives scene loads. Containers join through RegisterVideoContainer, which
 * ignores repeats, and leave through UnregisterVideoContainer. The two lookups scan that list in
 * registration order, match clips by exact name, and return either the clip or the container that
 * holds it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;


    /// <summary>
    /// This singleton class controls the Video Containers within the game. It will make sure that each VideoContainer is registered only once.
    /// </summary>
    public class VideoManager : MonoBehaviour
    {

        // Static singleton instance
        static VideoManager instance_ = null;

        /// <summary>
        /// Return true if there is an Video **Manager** that has been successfully initialized.
        /// </summary>
        public static bool IsInitialized()
        {

            // When nothing is cached, the scene is searched once, so this can succeed before
            // Instance has ever been read.
            if (null == instance_)
            {
                instance_ = FindObjectOfType(typeof(VideoManager)) as VideoManager;
            }

            return (null != instance_);
        }

        public static bool IsAvailable()
        {
            return Instance != null;
        }

        public static VideoManager Instance
        {

            get
            {
                // The instance is found lazily here if Awake has not cached it yet.
                if (!instance_)
                {
                    instance_ = FindObjectOfType(typeof(VideoManager)) as VideoManager;

                    if (!instance_)
                    {
                        // Instance then returns null, which is what IsAvailable reports as false.
                        GameUtils.LogDebugIfOn("There needs to be one active VideoManager script on a GameObject in your scene.");

                    }
                }

                return instance_;
            }
        }

        private void Awake()
        {
            if (instance_ != null && instance_ != this)
            {
                Destroy(gameObject);
                return;
            }

            instance_ = this;

            // Keeps the manager and its registered container list alive when a new scene loads.
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {

        }

        private void OnDestroy()
        {
            // Clears the cache only when this object is the cached one, so destroying an extra
            // copy leaves the active manager reachable.
            if (instance_ == this)
            {
                instance_ = null;
            }
        }

        /// <summary>
        /// Iterate the Resource Containers looking for a clip with the given name.
        /// </summary>
        /// <param name="videoClipName"></param>
        /// <returns>VideoClip (if found) or NULL</returns>
        public VideoClip SearchContainersForVideoClip(string videoClipName)
        {
            // The first match in registration order wins: if containers A and B both hold a clip
            // named "intro", A's clip is returned.
            for (int i = 0; i < videoContainerList_.Count; ++i)
            {
                if (null != videoContainerList_[i])
                {
                    for (int j = 0; j < videoContainerList_[i].clipList.Count; ++j)
                    {
                        // Null clips are skipped, and the name comparison is exact and
                        // case-sensitive, so "Intro" does not match "intro"; a null name never
                        // matches.
                        if ((null != videoContainerList_[i].clipList[j]) &&
                            videoContainerList_[i].clipList[j].name.Equals(videoClipName))
                        {
                            return videoContainerList_[i].clipList[j];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Iterate the Resource Containers looking for Video Clip with the given name.
        /// </summary>
        /// <param name="videoClipName"></param>
        /// <returns>VideoContainer with video clip (or NULL if not found)</returns>
        public VideoContainer GetContainerForVideoClip(string videoClipName)
        {
            // Uses the same scan as SearchContainersForVideoClip but returns the container instead
            // of the clip.
            for (int i = 0; i < videoContainerList_.Count; ++i)
            {
                if (null != videoContainerList_[i])
                {
                    for (int j = 0; j < videoContainerList_[i].clipList.Count; ++j)
                    {
                        if ((null != videoContainerList_[i].clipList[j]) &&
                            videoContainerList_[i].clipList[j].name.Equals(videoClipName))
                        {
                            return videoContainerList_[i];
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Add the Video container to the internal list
        /// </summary>
        /// <param name="container"></param>
        public void RegisterVideoContainer(VideoContainer container)
        {
            // Check to make sure this is unique
            for (int i = 0; i < videoContainerList_.Count; ++i)
            {
                // The duplicate check compares references, so registering the same container twice
                // keeps a single entry.
                if (videoContainerList_[i] == container)
                {
                    return;
                }
            }

            // not found, add it.
            videoContainerList_.Add(container);
        }

        /// <summary>
        /// Remove the given VideoContainer from the internal list.
        /// </summary>
        /// <param name="container"></param>
        public void UnregisterVideoContainer(VideoContainer container)
        {
            for (int i = 0; i < videoContainerList_.Count; ++i)
            {
                // Only the first match is removed, which is enough because registration never
                // stores a container twice.
                if (videoContainerList_[i] == container)
                {
                    videoContainerList_.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Containers in registration order; both lookups depend on this order.
        /// </summary>
        private List<VideoContainer> videoContainerList_ = new List<VideoContainer>();
    }
