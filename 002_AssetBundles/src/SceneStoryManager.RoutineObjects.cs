/*
 * Runs timed story-scene sequences as coroutine enumerators nested in SceneStoryManager. Each
 * class keeps an integer state and an owner reference; each MoveNext call runs one step, puts a
 * yield instruction in current and moves the state on, so Unity resumes it after that wait. The
 * character-removal routines start exit animations, wait for the time the character manager
 * reports, then release render-texture pool slots or destroy the objects, and most of them raise
 * activeOverlayCount while they run. The other routines fade out tap prompts, swap environment
 * layers or environments behind fades, and show connecting hints before retrying downloads or
 * queuing the reward-scene bundle. Callers must set owner and any public fields before the first
 * MoveNext, and no routine can be reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Slides non-player characters out to the right, then frees each one by returning its pool
    /// slot or destroying it. Unlike the other removal routines it leaves activeOverlayCount
    /// unchanged and skips null targets in both steps. State 0 is the first call, 1 resumes after
    /// the animation wait, 2 finishes, and -1 marks a step in progress or a finished routine.
    /// </summary>
    private sealed class DeleteObjectsStateMachine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        /// <summary>
        /// Holds the yield instruction for Unity to read after a true MoveNext; null makes Unity
        /// resume on the next frame.
        /// </summary>
        private object current;
        /// <summary>
        /// Read by index in both steps, so any change to this list between the two calls changes
        /// which objects are freed.
        /// </summary>
        public System.Collections.Generic.List<BundleViewHolder> _objectsToDelete;
        public SceneStoryManager owner;
        [System.Diagnostics.DebuggerHidden]
        public DeleteObjectsStateMachine(int state)
        {
            // Passing 0 starts at the first step; a value with no case makes the first MoveNext
            // return false.
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                case 0:
                {
                    // Setting -1 before the work means an exception inside the step leaves the
                    // routine finished, because the default case returns false.
                    this.state = -1;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // UnityEngine.Object's null comparison also treats destroyed objects as
                        // null, so targets already destroyed elsewhere are skipped here.
                        if (null != this._objectsToDelete[i].Target)
                        {
                            // Every exit animation starts in the same call, so all the characters
                            // leave together and one wait covers them all.
                            this._objectsToDelete[i].Target.GetComponent<NonPlayerCharacterManager>().AnimateDisappearance(StoryTransitionType.animationStoryDisappearToRight);
                        }
                    }
                    // The wait length comes from NonPlayerCharacterManager, so the objects stay
                    // alive until their exit animation has played.
                    this.current = new WaitForSeconds(NonPlayerCharacterManager.GetAnimationDisappearTime());
                    this.state = 1;
                    return true;
                }
                // Second call, made once the wait has elapsed.
                case 1:
                {
                    this.state = -1;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        CharacterRenderTexturePool.CharacterSlot slotByCharacterObject = null;
                        // With no pool, slotByCharacterObject stays null and every non-null target
                        // falls through to Destroy.
                        if (null != manager.characterRenderTexturePool)
                        {
                            slotByCharacterObject = manager.characterRenderTexturePool.GetSlotByCharacterObject(this._objectsToDelete[i].Target);
                        }
                        // A character that owns a render-texture slot goes back through
                        // ReleaseSlot and is not destroyed; only targets with no slot are
                        // destroyed.
                        if (slotByCharacterObject != null)
                        {
                            manager.characterRenderTexturePool.ReleaseSlot(slotByCharacterObject);
                        }
                        else if (null != this._objectsToDelete[i].Target)
                        {
                            UnityEngine.Object.Destroy(this._objectsToDelete[i].Target);
                        }
                    }
                    // A null yield delays the end by one frame, so the routine reports completion
                    // the frame after cleanup.
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    // The third call ends the coroutine; any later call takes the default branch
                    // and also returns false.
                    this.state = -1;
                    return false;
                }
                default:
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Both Current properties return the same field, so generic and non-generic callers see
        /// the same yield instruction.
        /// </summary>
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            // Reset always throws, so each instance runs once; repeating the sequence needs a new
            // instance.
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Slides player-character objects out to the left with the flag false, waits the
    /// PlayerCharacterManager animation time, then destroys every object directly and never uses
    /// the render-texture pool. activeOverlayCount stays one higher from the first step until the
    /// objects are gone.
    /// </summary>
    private sealed class RemovePlayerObjectsLeftRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        public System.Collections.Generic.List<BundleViewHolder> _objectsToDelete;
        [System.Diagnostics.DebuggerHidden]
        public RemovePlayerObjectsLeftRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                case 0:
                {
                    this.state = -1;
                    // The matching decrement runs only in the second step, after the wait, so the
                    // count stays raised for the whole exit animation.
                    manager.activeOverlayCount++;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // There is no null check here: every entry must have a live Target that
                        // carries a PlayerCharacterManager.
                        this._objectsToDelete[i].Target.GetComponent<PlayerCharacterManager>().AnimateDisappearance(StoryTransitionType.animationStoryDisappearToLeft, false);
                    }
                    this.current = new WaitForSeconds(PlayerCharacterManager.GetAnimationDisappearTime());
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // Destroyed outright, even for characters that may hold a pool slot;
                        // compare DeleteNonPlayerStateMachine, which releases slots.
                        UnityEngine.Object.Destroy(this._objectsToDelete[i].Target);
                    }
                    // Decremented only after all destroys have been issued in this step.
                    manager.activeOverlayCount--;
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    this.state = -1;
                    return false;
                }
                default:
                {
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Calls PlayerCharacterManager.AnimateDisappearance to the right with the flag true, waits the
    /// PlayerCharacterManager animation time, then frees each object through the pool or Destroy,
    /// as DeleteObjectsStateMachine does. Both steps run while activeOverlayCount is raised.
    /// </summary>
    private sealed class DeleteNonPlayerStateMachine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        public System.Collections.Generic.List<BundleViewHolder> _objectsToDelete;
        [System.Diagnostics.DebuggerHidden]
        public DeleteNonPlayerStateMachine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                case 0:
                {
                    this.state = -1;
                    manager.activeOverlayCount++;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // This step has no null check, although the cleanup step has one, so every
                        // entry needs a live Target when the routine starts.
                        this._objectsToDelete[i].Target.GetComponent<PlayerCharacterManager>().AnimateDisappearance(StoryTransitionType.animationStoryDisappearToRight, true);
                    }
                    this.current = new WaitForSeconds(PlayerCharacterManager.GetAnimationDisappearTime());
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // Same choice as in DeleteObjectsStateMachine: a pooled character gets its
                        // slot released; anything else that is still alive is destroyed.
                        CharacterRenderTexturePool.CharacterSlot slotByCharacterObject = null;
                        if (null != manager.characterRenderTexturePool)
                        {
                            slotByCharacterObject = manager.characterRenderTexturePool.GetSlotByCharacterObject(this._objectsToDelete[i].Target);
                        }
                        if (slotByCharacterObject != null)
                        {
                            manager.characterRenderTexturePool.ReleaseSlot(slotByCharacterObject);
                        }
                        else if (null != this._objectsToDelete[i].Target)
                        {
                            UnityEngine.Object.Destroy(this._objectsToDelete[i].Target);
                        }
                    }
                    // Lowered only after every entry has been handled, matching the increment in
                    // the first step.
                    manager.activeOverlayCount--;
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    this.state = -1;
                    return false;
                }
                default:
                {
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Slides non-player characters out to the left, waits the NonPlayerCharacterManager animation
    /// time, then destroys them directly without consulting the render-texture pool.
    /// activeOverlayCount stays raised between the two steps.
    /// </summary>
    private sealed class RemoveNpcObjectsLeftRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        public System.Collections.Generic.List<BundleViewHolder> _objectsToDelete;
        [System.Diagnostics.DebuggerHidden]
        public RemoveNpcObjectsLeftRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                case 0:
                {
                    this.state = -1;
                    manager.activeOverlayCount++;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // There is no null check: every entry must hold a live Target with a
                        // NonPlayerCharacterManager, or the step throws after the count was
                        // already raised.
                        this._objectsToDelete[i].Target.GetComponent<NonPlayerCharacterManager>().AnimateDisappearance(StoryTransitionType.animationStoryDisappearToLeft);
                    }
                    this.current = new WaitForSeconds(NonPlayerCharacterManager.GetAnimationDisappearTime());
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    for (int i = 0; i < this._objectsToDelete.Count; i++)
                    {
                        // Destroys every Target without checking the pool, unlike the right-hand
                        // non-player routine.
                        UnityEngine.Object.Destroy(this._objectsToDelete[i].Target);
                    }
                    manager.activeOverlayCount--;
                    this.current = null;
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    this.state = -1;
                    return false;
                }
                default:
                {
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Takes over every object in owner.ChoiceObjects, empties that list at once, starts FadeOut on
    /// each taken object, waits a fixed 0.45 seconds and then destroys them. The routine uses only
    /// states 0 and 1 and ends in the same call that destroys the objects.
    /// </summary>
    private sealed class FadeOutTapPromptsRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        /// <summary>
        /// Private copy that exists only between the two steps; it is created on the first call and
        /// emptied on the second.
        /// </summary>
        private System.Collections.Generic.List<GameObject> fadingObjects;
        [System.Diagnostics.DebuggerHidden]
        public FadeOutTapPromptsRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            // An if/else chain in place of a switch: state 1 runs the cleanup, state 0 runs the
            // start, and any other value returns false.
            if (this.state != 0)
            {
                if (this.state != 1)
                {
                    return false;
                }
                this.state = -1;
                for (int i = 0; i < this.fadingObjects.Count; i++)
                {
                    // The prompts are destroyed only after the fade wait, so their fade can finish
                    // first.
                    UnityEngine.Object.Destroy(this.fadingObjects[i]);
                }
                this.fadingObjects.Clear();
                // Returns false in the same call, so there is no extra frame after the destroys.
                return false;
            }
            else
            {
                this.state = -1;
                // Copying before clearing means prompts added to ChoiceObjects while this routine
                // runs are not faded or destroyed by it.
                this.fadingObjects = new System.Collections.Generic.List<GameObject>();
                foreach (GameObject item in manager.ChoiceObjects)
                {
                    this.fadingObjects.Add(item);
                }
                manager.ChoiceObjects.Clear();
                foreach (GameObject item2 in this.fadingObjects)
                {
                    // Every collected object must carry a TapToContinueManager, or this call
                    // throws after ChoiceObjects has already been cleared.
                    item2.GetComponent<TapToContinueManager>().FadeOut();
                }
                // A fixed 0.45 seconds, not scaled by the debug-settings multiplier that
                // ChangeEnvironmentRoutine uses.
                this.current = new WaitForSeconds(0.45f);
                this.state = 1;
                return true;
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Fades one named environment layer in and another out at the same time, records both changes
    /// on the active story, waits one second and dispatches the layer-change-complete event. Either
    /// name may be null or empty to skip that half; the wait and the event happen even if both
    /// halves are skipped.
    /// </summary>
    private sealed class ShowHideLayersRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        public string _layerToShow;
        public SceneStoryManager owner;
        public string _layerToHide;
        private object current;
        [System.Diagnostics.DebuggerHidden]
        public ShowHideLayersRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                default:
                {
                    return false;
                }
                case 0:
                {
                    this.state = -1;
                    if (this._layerToShow != null && this._layerToShow.Length > 0)
                    {
                        // Shown with 0f, 1f, 1f, true and hidden below with 1f, 0f, 1f, false; the
                        // third value matches the one-second wait further down.
                        manager.ShowHideEnvironmentLayer3(this._layerToShow, 0f, 1f, 1f, true, false);
                        // Besides the on-screen change, the name is passed through ToggleEntry on
                        // the active story's Body, and the hidden layer goes through
                        // ApplyItem.
                        Account.Instance2.GetActiveStory2(-1).Body.ToggleEntry(this._layerToShow, true);
                    }
                    if (this._layerToHide != null && this._layerToHide.Length > 0)
                    {
                        manager.ShowHideEnvironmentLayer3(this._layerToHide, 1f, 0f, 1f, false, false);
                        Account.Instance2.GetActiveStory2(-1).Body.ApplyItem(this._layerToHide, true);
                    }
                    // Always one second, even when neither layer changed.
                    this.current = new WaitForSeconds(1f);
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    // Sent only after the wait, so listeners run once both layer changes have had
                    // their full second.
                    EventDispatcher.Instance.Dispatch(onStoryScreenChoiceExtendedManagerLayerChangeComplete, 0f);
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Switches the scene to a named environment, either at once or hidden behind a fade out and a
    /// fade back in. Each switch slides characters to the narrator slot, shows the environment,
    /// centres it at once and records its name plus the value 2 on the active story. Every path,
    /// errors included, ends with an end-of-frame wait and then dispatches the
    /// environment-change-complete event, so listeners always hear back.
    /// </summary>
    private sealed class ChangeEnvironmentRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        public string _environmentToSet;
        public bool _instantChange;
        public SceneStoryManager owner;
        private object current;
        [System.Diagnostics.DebuggerHidden]
        public ChangeEnvironmentRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                default:
                {
                    return false;
                }
                case 0:
                {
                    this.state = -1;
                    // An empty or null name and an unknown environment only log; control breaks to
                    // the shared tail below, so the completion event still fires.
                    if (this._environmentToSet != null && this._environmentToSet.Length > 0)
                    {
                        if (manager.HasEnvironment(this._environmentToSet))
                        {
                            // The instant path does the whole switch in this call and then breaks
                            // to the shared tail, skipping both fades.
                            if (this._instantChange)
                            {
                                manager.SlideCharactersToSlot(SpeakerRole.narrator, 0f);
                                manager.ShowEnvironment2(this._environmentToSet);
                                manager.MoveEnvironmentTo(this._environmentToSet, ScreenSide.center, global::TextSpeed.immediate, Ease.InOutCubic);
                                Account.Instance2.GetActiveStory2(-1).Body.AvatarName2 = this._environmentToSet;
                                Account.Instance2.GetActiveStory2(-1).Body.Gender = 2;
                            }
                            else
                            {
                                if (manager.pendingChoice != null)
                                {
                                    // The fade target is the pending choice's FadeColor layer,
                                    // or "black" when there is no pending choice. The duration is
                                    // 0.35 times debugSettings.GetDurationMultiplier(1f): if that call
                                    // returns 1, the fade lasts 0.35 seconds, and if it returns 2,
                                    // it lasts 0.7 seconds.
                                    manager.FadeToLayer2(manager.pendingChoice.FadeColor, 0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                                }
                                else
                                {
                                    manager.FadeToLayer2("black", 0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                                }
                                // The same product is recomputed for the wait, so the next step
                                // begins as the fade-out ends, provided GetDurationMultiplier returns the
                                // same value each time.
                                this.current = new WaitForSeconds(0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                                this.state = 1;
                                return true;
                            }
                        }
                        else
                        {
                            GameUtils.LogDebugIfOn("Error. OnChoiceExtendedEnvironmentChangePart2(), environment not found:" + this._environmentToSet);
                        }
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("Error. OnChoiceExtendedEnvironmentChangePart2(), environmentToSet is null or length is 0:" + this._environmentToSet);
                    }
                    break;
                }
                case 1:
                {
                    this.state = -1;
                    // This switch runs while the screen is covered by the first fade, with the
                    // same steps as the instant path.
                    manager.SlideCharactersToSlot(SpeakerRole.narrator, 0f);
                    manager.ShowEnvironment2(this._environmentToSet);
                    manager.MoveEnvironmentTo(this._environmentToSet, ScreenSide.center, global::TextSpeed.immediate, Ease.InOutCubic);
                    Account.Instance2.GetActiveStory2(-1).Body.AvatarName2 = this._environmentToSet;
                    Account.Instance2.GetActiveStory2(-1).Body.Gender = 2;
                    // The second fade goes through FadeToLayer rather than FadeToLayer2, with the
                    // same target choice and the same scaled duration.
                    if (manager.pendingChoice != null)
                    {
                        manager.FadeToLayer(manager.pendingChoice.FadeColor, 0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                    }
                    else
                    {
                        manager.FadeToLayer("black", 0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                    }
                    this.current = new WaitForSeconds(0.35f * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    this.state = -1;
                    // After the second fade's wait, control breaks to the shared tail below.
                    break;
                }
                case 3:
                {
                    this.state = -1;
                    EventDispatcher.Instance.Dispatch(onStoryScreenChoiceExtendedManagerEnvironmentChangeComplete, 0f);
                    return false;
                }
            }
            // Shared tail reached from the instant path, both error branches and the end of the
            // faded path. The one-frame wait means the completion event in state 3 always comes at
            // least one frame later.
            this.current = new WaitForEndOfFrame();
            this.state = 3;
            return true;
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Holds an owner and a QueueEntry for two callbacks. ResetStep only calls Advance(0f, 1)
    /// on the entry; CompleteStep may first snap the owner to a layer taken from the entry, then
    /// makes the same call. Both fields must be set before either method runs.
    /// </summary>
    private sealed class MorphCaptureContext
    {
        public SceneStoryManager owner;

        public QueueEntry stepDesc;

        internal void ResetStep()
        {
            this.stepDesc.Advance(0f, 1);
        }

        internal void CompleteStep()
        {
            // Fades when the active story's GetRank() is below 2, or when either transition time
            // of the environment step is at least 0.001. For example, a result of 3 with
            // both values at 0 skips the fade, while a result of 1 always fades. The 0.001 limit
            // treats tiny float values as zero.
            if (Account.Instance2.GetActiveStory2(-1).Body.GetRank() < 2 || this.stepDesc.GetEnvironmentSet().TransitionInTime >= 0.001f || this.stepDesc.GetEnvironmentSet().TransitionOutTime >= 0.001f)
            {
                // A duration of 0 makes the layer change at once, before the entry is updated on
                // the next line.
                this.owner.FadeToLayer2(this.stepDesc.GetEnvironmentSet().Fade.PrimaryLabel, 0f);
            }
            // Runs whether or not the fade happened, so both callbacks leave the entry in the same
            // state.
            this.stepDesc.Advance(0f, 1);
        }
    }
    /// <summary>
    /// Clears the scene for a pause. It applies the disappear state, hides the header if there is
    /// one, shows the connecting animation and blurs the image when allowed. After one second it
    /// hides the animation and opens the rate-game popup.
    /// </summary>
    private sealed class ChoiceRetryEnumerator : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        [System.Diagnostics.DebuggerHidden]
        public ChoiceRetryEnumerator(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                default:
                {
                    return false;
                }
                case 0:
                {
                    this.state = -1;
                    manager.ApplyDisappearState();
                    if (null != manager.storyInterfaceHeaderManager)
                    {
                        manager.storyInterfaceHeaderManager.Hide();
                    }
                    CommonUserInterface.Instance.ShowConnectingAnimation(96);
                    // The blur needs both IsPostEnabled() and a present imageEffects; otherwise
                    // the scene stays unblurred behind the animation.
                    if (manager.IsPostEnabled() && null != manager.imageEffects)
                    {
                        manager.imageEffects.ShowAllEffectsWithTag("blur");
                    }
                    this.current = new WaitForSeconds(1f);
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    // The connecting animation is hidden before the popup appears, so the two are
                    // never shown together.
                    CommonUserInterface.Instance.HideConnectingAnimation();
                    manager.ShowRateGamePopup();
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Shows the connecting animation with the localized "hintsaving" text, waits one second and
    /// calls RetryDownloadAssets. This routine never hides the animation it showed.
    /// </summary>
    private sealed class SaveProgressRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        [System.Diagnostics.DebuggerHidden]
        public SaveProgressRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            if (this.state != 0)
            {
                if (this.state != 1)
                {
                    return false;
                }
                this.state = -1;
                // Called in the same step that returns false, so the routine has finished once the
                // retry starts.
                manager.RetryDownloadAssets();
                return false;
            }
            else
            {
                this.state = -1;
                CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintsaving"), 96);
                this.current = new WaitForSeconds(1f);
                this.state = 1;
                return true;
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Shows a thank-you or saving hint for 1.5 seconds, then clears the download queue and works
    /// out which reward scene to load. It queues that anthology reward bundle, resets
    /// autoReaderTimer and starts the download. The result arrives through
    /// onRewardScreenAssetsDownloadSuccess or onRewardScreenAssetsDownloadFailed, not through this
    /// enumerator.
    /// </summary>
    private sealed class LoungeRefreshEnumerator : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        [System.Diagnostics.DebuggerHidden]
        public LoungeRefreshEnumerator(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                default:
                {
                    return false;
                }
                case 0:
                {
                    this.state = -1;
                    int lastRating = StarRatingSelector.lastRating;
                    // Any positive lastRating shows the "ratethankyou" text; zero or a negative
                    // value shows "hintsaving".
                    if (lastRating > 0)
                    {
                        CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("ratethankyou"), 96);
                    }
                    else
                    {
                        CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintsaving"), 96);
                    }
                    this.current = new WaitForSeconds(1.5f);
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    // Runs before the reward bundle is queued below, so this clear cannot remove
                    // that bundle.
                    AssetsManager.Instance2.CleanupDownloadQueue();
                    // Later sources override earlier ones: the per-story anthology table, then the
                    // chapter's customRewardSceneIndex, then PendingAnthologyIndex. For example,
                    // table 4, custom 7 and pending -1 give 7; pending 2 gives 2; if nothing
                    // supplies a value, the result stays -1.
                    int indexOfReward = -1;
                    if (manager.anthology.header.rewardSceneIndices != null && manager.anthology.header.rewardSceneIndices.Count > 0)
                    {
                        int storyIndex = -1;
                        // The first entry of availableStories that equals
                        // storyProgress.Header.Index gives the position; with no match
                        // storyIndex stays -1 and the table is ignored.
                        for (int i = 0; i < manager.anthology.header.availableStories.Count; i++)
                        {
                            if (manager.anthology.header.availableStories[i] == manager.storyProgress.Header.Index)
                            {
                                storyIndex = i;
                                break;
                            }
                        }
                        // Guards against rewardSceneIndices being shorter than availableStories,
                        // and skips negative entries.
                        if (storyIndex >= 0 && storyIndex < manager.anthology.header.rewardSceneIndices.Count && manager.anthology.header.rewardSceneIndices[storyIndex] >= 0)
                        {
                            indexOfReward = manager.anthology.header.rewardSceneIndices[storyIndex];
                        }
                    }
                    // Any exception, such as chapterIndex being outside chapterAssetPacks, is
                    // logged, and the index from the table or -1 is kept.
                    try
                    {
                        if (null != manager.storyHeader && manager.storyHeader.chapterAssetPacks[manager.chapterIndex].customRewardSceneIndex >= 0)
                        {
                            indexOfReward = manager.storyHeader.chapterAssetPacks[manager.chapterIndex].customRewardSceneIndex;
                        }
                    }
                    catch (Exception exception)
                    {
                        GameUtils.LogException3(exception);
                    }
                    // A non-negative PendingAnthologyIndex overrides both earlier sources.
                    if (manager.PendingAnthologyIndex >= 0)
                    {
                        indexOfReward = manager.PendingAnthologyIndex;
                    }
                    // indexOfReward may still be -1 here and is passed on unchanged.
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyReward, manager.anthology.header.ResolveAssetIndexNonNegative(), indexOfReward, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
                    AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);

                    manager.autoReaderTimer = 0f;
                    // The routine ends right after starting the download; nothing waits on it
                    // here.
                    AssetsManager.Instance2.DownloadQueuedAssetBundles(onRewardScreenAssetsDownloadSuccess, onRewardScreenAssetsDownloadFailed, false);
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
    /// <summary>
    /// Waits 0.25 seconds, then until the end of that frame, then calls RetryDownloadAssets and
    /// ends. The owner is used only in the last step.
    /// </summary>
    private sealed class DelayedCloseRoutine : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public SceneStoryManager owner;
        [System.Diagnostics.DebuggerHidden]
        public DelayedCloseRoutine(int state)
        {
            this.state = state;
        }
        public bool MoveNext()
        {
            SceneStoryManager manager = this.owner;
            switch (this.state)
            {
                default:
                {
                    return false;
                }
                case 0:
                {
                    this.state = -1;
                    this.current = new WaitForSeconds(0.25f);
                    this.state = 1;
                    return true;
                }
                case 1:
                {
                    this.state = -1;
                    // A WaitForEndOfFrame after the timed wait makes the retry run after that
                    // frame has rendered.
                    this.current = new WaitForEndOfFrame();
                    this.state = 2;
                    return true;
                }
                case 2:
                {
                    this.state = -1;
                    manager.RetryDownloadAssets();
                    return false;
                }
            }
        }
        object System.Collections.Generic.IEnumerator<object>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
        }
    }
}
