/*
 * Holds one DecayingPoolItem, created from a float value, together with an integer priority. The
 * many release methods each pass that item to one of four DecayingPoolItem release routines and
 * then clear the reference. The constructor creates the item, so a handle exists until the first
 * release. After any release the field is null, so a later release call passes null to the pool
 * routine it uses.
 */
using UnityEngine;

#nullable disable
public class AssetHandleReleaser
{
  /// <summary>
  /// The only constructor always overwrites this default of 1 with its argument.
  /// </summary>
  public int Priority = 1;
  /// <summary>
  /// Owned pool item; null after any release method runs.
  /// </summary>
  public DecayingPoolItem handle;

  public void ReleaseHandleOne()
  {
    // ReleaseIndexed, ReleaseAt, ReleaseInstance and ReleaseEntry are the four routines that all
    // release methods choose among.
    DecayingPoolItem.ReleaseIndexed(this.handle);
    // Clearing the field stops this holder from still pointing at an item already returned to its
    // pool.
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwo()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleThree()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleFour()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleFive()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleSix()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleSeven()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleEight()
  {
    DecayingPoolItem.ReleaseIndexed(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleNine()
  {
    DecayingPoolItem.ReleaseIndexed(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTen()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleEleven()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwelve()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleThirteen()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleFourteen()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleFifteen()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleSixteen()
  {
    DecayingPoolItem.ReleaseIndexed(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleSeventeen()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleEighteen()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleNineteen()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwenty()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwentyOne()
  {
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  /// <summary>
  /// Creates the pooled item at once, so every release method has a handle to give back.
  /// </summary>
  public AssetHandleReleaser(float value, int priority)
  {
    this.handle = DecayingPoolItem.CreateValueEntry(value, true);
    this.Priority = priority;
  }

  /// <summary>
  /// Same release path as ReleaseHandleThree, Four, Seven, Fifteen, Nineteen and Twenty.
  /// </summary>
  public void ReleaseHandleTwentyTwo()
  {
    DecayingPoolItem.ReleaseInstance(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwentyThree()
  {
    DecayingPoolItem.ReleaseEntry(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwentyFour()
  {
    DecayingPoolItem.ReleaseIndexed(this.handle);
    this.handle = (DecayingPoolItem) null;
  }

  public void ReleaseHandleTwentyFive()
  {
    // Like every release method, this leaves handle null, so calling another release afterward
    // passes null to DecayingPoolItem.
    DecayingPoolItem.ReleaseAt(this.handle);
    this.handle = (DecayingPoolItem) null;
  }
}
