/*
 * Holds at most one JSONArray reference and lets callers store it, read it, test it for null,
 * clear it, or count its items. Many static getters and the Instance property all lazily create
 * and return the same static object, so every caller that goes through them shares one stored
 * array. The instance methods all act on the single array field: setters replace the reference,
 * clearers set it to null, getters return it, and checks compare it with null. The count methods
 * fall back to either zero or one when no array is stored.
 */
using SimpleJSON;

public class JsonArrayHolder
{
    /// <summary>
    /// Null means nothing is stored, and every presence check tests only this. An empty JSONArray
    /// therefore still counts as present.
    /// </summary>
    private JSONArray array;

    /// <summary>
    /// Shared by every static getter below. The first call to any of them creates the object, and
    /// later calls return that same one.
    /// </summary>
    private static JsonArrayHolder instance;

    /// <summary>
    /// Creates the shared instance on first use rather than at class load. Every other static
    /// accessor repeats this same check.
    /// </summary>
    public static JsonArrayHolder GetInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    /// <summary>
    /// True for any non-null array, including one with zero items. The other Has/Is methods give
    /// the same answer, because each returns array != null.
    /// </summary>
    public bool HasArray()
    {
        return array != null;
    }

    public static JsonArrayHolder GetSharedInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public static JsonArrayHolder GetDefaultInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public bool IsArrayPresent()
    {
        return array != null;
    }

    public bool IsArrayLoaded()
    {
        return array != null;
    }

    /// <summary>
    /// Only the reference is dropped, and the JSONArray itself is left unchanged. Code that already
    /// got the array from a getter still holds it and can keep using it.
    /// </summary>
    public void ClearArray()
    {
        array = null;
    }

    /// <summary>
    /// Returns the stored reference, not a copy. Items added or removed through it are seen by
    /// every later caller of any getter.
    /// </summary>
    public JSONArray GetJsonArray()
    {
        return array;
    }

    public bool HasArrayData()
    {
        return array != null;
    }

    /// <summary>
    /// Overwrites whatever was stored. Passing null has the same effect as the clear methods.
    /// </summary>
    public void SetArray(JSONArray value)
    {
        array = value;
    }

    public static JsonArrayHolder GetCachedInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public void AssignArray(JSONArray value)
    {
        array = value;
    }

    public void ResetArray()
    {
        array = null;
    }

    public void EmptyArray()
    {
        array = null;
    }

    public JSONArray GetStoredArray()
    {
        return array;
    }

    public bool HasArrayContent()
    {
        return array != null;
    }

    public void StoreArray(JSONArray value)
    {
        array = value;
    }

    /// <summary>
    /// Counts through IsArrayBound, which is a plain null test. With three items stored this
    /// returns 3, with an empty array 0, and with nothing stored 1. A result of 1 therefore does
    /// not tell a one-item array from a missing one.
    /// </summary>
    public int GetArrayCountOrOne()
    {
        if (IsArrayBound()) { return array.Count; }
        return 1;
    }

    public bool IsArrayAvailable()
    {
        return array != null;
    }

    public JSONArray GetCurrentArray()
    {
        return array;
    }

    public JSONArray GetHeldArray()
    {
        return array;
    }

    public JSONArray GetTrackedArray()
    {
        return array;
    }

    public void UpdateArray(JSONArray value)
    {
        array = value;
    }

    /// <summary>
    /// Unlike the OrOne variants, this returns 0 both when nothing is stored and when the stored
    /// array is empty. For example, a null field gives 0 and a two-item array gives 2.
    /// </summary>
    public int GetArrayCountOrZero()
    {
        if (HasArrayReference()) { return array.Count; }
        return 0;
    }

    public static JsonArrayHolder GetSingleton()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public void DropArray()
    {
        array = null;
    }

    public bool HasArrayValue()
    {
        return array != null;
    }

    /// <summary>
    /// Shares the OrOne fallback. HasArrayContent is also only a null test, so it never looks at
    /// the number of items.
    /// </summary>
    public int GetContentCountOrOne()
    {
        if (HasArrayContent()) { return array.Count; }
        return 1;
    }

    public void ReplaceArray(JSONArray value)
    {
        array = value;
    }

    public int GetItemCountOrOne()
    {
        if (IsArrayFilled()) { return array.Count; }
        return 1;
    }

    public void SetCurrentArray(JSONArray value)
    {
        array = value;
    }

    public int GetDataCountOrZero()
    {
        if (HasArrayData()) { return array.Count; }
        return 0;
    }

    public bool IsArrayAssigned()
    {
        return array != null;
    }

    public int GetStoredCountOrZero()
    {
        if (IsArrayReady()) { return array.Count; }
        return 0;
    }

    public JSONArray GetAssignedArray()
    {
        return array;
    }

    public static JsonArrayHolder GetLazyInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    /// <summary>
    /// Property form of the same lazy creation. It returns the same object as GetInstance and the
    /// other static getters.
    /// </summary>
    public static JsonArrayHolder Instance
    {
        get { if (instance == null) { instance = new JsonArrayHolder(); } return instance; }
    }

    public static JsonArrayHolder GetActiveInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public void SetHeldArray(JSONArray value)
    {
        array = value;
    }

    public void RemoveArray()
    {
        array = null;
    }

    public bool IsArrayReady()
    {
        return array != null;
    }

    public static JsonArrayHolder GetGlobalInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public bool HasArrayItems()
    {
        return array != null;
    }

    public JSONArray GetActiveArray()
    {
        return array;
    }

    public bool IsArrayFilled()
    {
        return array != null;
    }

    public void ClearStoredArray()
    {
        array = null;
    }

    public void SetTrackedArray(JSONArray value)
    {
        array = value;
    }

    public JSONArray GetSavedArray()
    {
        return array;
    }

    public bool HasArrayReference()
    {
        return array != null;
    }

    public void ResetStoredArray()
    {
        array = null;
    }

    public void EmptyStoredArray()
    {
        array = null;
    }

    public void SetActiveArray(JSONArray value)
    {
        array = value;
    }

    /// <summary>
    /// Public, so callers can also build separate holders whose array is not shared. Only objects
    /// obtained through the static accessors share state.
    /// </summary>
    public JsonArrayHolder() { }

    public void DropStoredArray()
    {
        array = null;
    }

    public bool IsArrayBound()
    {
        return array != null;
    }

    public JSONArray GetRawArray()
    {
        return array;
    }

    public void SetSavedArray(JSONArray value)
    {
        array = value;
    }

    public void SetRawArray(JSONArray value)
    {
        array = value;
    }

    public JSONArray GetPendingArray()
    {
        return array;
    }

    public bool HasArrayHandle()
    {
        return array != null;
    }

    public static JsonArrayHolder GetRootInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    public JSONArray GetBoundArray()
    {
        return array;
    }

    /// <summary>
    /// Through IsArrayFilled, an empty but non-null array returns its Count of 0, and a null field
    /// also gives 0.
    /// </summary>
    public int GetFilledCountOrZero()
    {
        if (IsArrayFilled()) { return array.Count; }
        return 0;
    }

    public void ClearHeldArray()
    {
        array = null;
    }

    /// <summary>
    /// HasArrayValue gates the count, so with nothing stored the result is 1, and with a five-item
    /// array it is 5.
    /// </summary>
    public int GetValueCountOrOne()
    {
        if (HasArrayValue()) { return array.Count; }
        return 1;
    }

    public bool IsArrayPopulated()
    {
        return array != null;
    }

    public void ClearCurrentArray()
    {
        array = null;
    }

    public void ResetCurrentArray()
    {
        array = null;
    }

    public void EmptyCurrentArray()
    {
        array = null;
    }

    public void SetPendingArray(JSONArray value)
    {
        array = value;
    }

    public void SetBoundArray(JSONArray value)
    {
        array = value;
    }

    public JSONArray GetLoadedArray()
    {
        return array;
    }

    public JSONArray GetRegisteredArray()
    {
        return array;
    }

    public void ClearActiveArray()
    {
        array = null;
    }

    public JSONArray GetWrappedArray()
    {
        return array;
    }

    public JSONArray GetSourceArray()
    {
        return array;
    }

    public JSONArray GetTargetArray()
    {
        return array;
    }

    public void ResetActiveArray()
    {
        array = null;
    }

    public void ClearTrackedArray()
    {
        array = null;
    }

    public JSONArray GetBufferedArray()
    {
        return array;
    }

    public void ResetTrackedArray()
    {
        array = null;
    }

    public void SetLoadedArray(JSONArray value)
    {
        array = value;
    }

    public bool HasArrayBinding()
    {
        return array != null;
    }

    public void ClearRawArray()
    {
        array = null;
    }

    public static JsonArrayHolder GetMainInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }

    /// <summary>
    /// Same result as GetArrayCountOrZero, because IsArrayPopulated is also array != null.
    /// </summary>
    public int GetPopulatedCountOrZero()
    {
        if (IsArrayPopulated()) { return array.Count; }
        return 0;
    }

    /// <summary>
    /// The last of the static accessors. Whichever of them runs first decides when the shared
    /// holder is created.
    /// </summary>
    public static JsonArrayHolder GetPrimaryInstance()
    {
        if (instance == null) { instance = new JsonArrayHolder(); }
        return instance;
    }
}
