/*
 * Holds one shared JSON array of story rows, reached through the lazily created Instance, and
 * answers queries by scanning it from first row to last. SetRows replaces the table and ClearRows
 * drops it. Only HasRows and CountRowsOrZero allow for the cleared state, so the lookups must run
 * after SetRows. Each lookup reads fields by key as integers.
 */
using System.Collections.Generic;
using SimpleJSON;

public class JsonRowStore
{
    private JSONArray rows;

    private static JsonRowStore instance;

    public static JsonRowStore Instance
    {
        get
        {
            // Created on first read, so every caller shares this one table.
            if (instance == null)
            {
                instance = new JsonRowStore();
            }
            return instance;
        }
    }

    public JsonRowStore()
    {
    }

    public void SetRows(JSONArray newRows)
    {
        // Keeps the given array reference, replacing any earlier table.
        rows = newRows;
    }

    public void ClearRows()
    {
        rows = null;
    }

    public bool HasRows()
    {
        return rows != null;
    }

    public int CountRowsOrZero()
    {
        if (HasRows())
        {
            return rows.Count;
        }
        return 0;
    }

    public List<int> CollectChapterIdsBelow(int maxValue)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject jSONObject = rows[i].AsObject;
            // The test is inclusive: with maxValue 3, a row whose sp0 is 3 is kept.
            if (jSONObject["sp0"].AsInt <= maxValue)
            {
                list.Add(jSONObject["cid"].AsInt);
            }
        }
        return list;
    }

    public List<int> CollectSidsByRevision(int maxValue)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject jSONObject = rows[i].AsObject;
            if (jSONObject["rev"].AsInt <= maxValue)
            {
                // Ids are added in row order, and a sid found in several qualifying rows is added
                // each time.
                list.Add(jSONObject["sid"].AsInt);
            }
        }
        return list;
    }

    public bool HasDefaultSid(int id)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject jSONObject = rows[i].AsObject;
            // A matching sid alone is not enough; def must be exactly 1.
            if (jSONObject["sid"].AsInt == id && jSONObject["def"].AsInt == 1)
            {
                return true;
            }
        }
        return false;
    }

    public int FindMiniValue(int id)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject jSONObject = rows[i].AsObject;
            if (jSONObject["mini"].AsInt == id)
            {
                // The first matching row wins; -1 means no row matched.
                return jSONObject["p"].AsInt;
            }
        }
        return -1;
    }

    public int FindDropBySid(int id)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject jSONObject = rows[i].AsObject;
            if (jSONObject["sid"].AsInt == id)
            {
                return jSONObject["drop"].AsInt;
            }
        }
        return -1;
    }

    public static JsonRowStore FetchInstance()
    {
        return Instance;
    }

    public void ReplaceRowSet(JSONArray newRows)
    {
        SetRows(newRows);
    }

    public void DetachRows()
    {
        ClearRows();
    }
}
