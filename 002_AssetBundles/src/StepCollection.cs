/*
 * Turns JSON arrays into a growing list of JsonRecordLoader records. Each ParseStepArrayPass
 * method walks its array, builds one new record per element, fills it with its own
 * PopulateFromJsonVariant call and appends it to Steps. The passes differ only in which variant
 * fills the record and whether reading starts at element 0 or element 1. Steps is never cleared,
 * so running several passes, or one pass twice, keeps appending to the same list. Index is
 * overwritten by every record read, so after a pass it holds the NumberValue of the last one.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class StepCollection
{
    /// <summary>
    /// Holds the NumberValue of the last record that any pass read; an empty array leaves it
    /// unchanged, as does a one-element array for a pass that starts at element 1.
    /// </summary>
    public int Index;
    /// <summary>
    /// Records stay in the order they were read, pass after pass, and the same data parsed twice
    /// appears twice.
    /// </summary>
    public List<JsonRecordLoader> Steps = new List<JsonRecordLoader>();

    /// <summary>
    /// Reads every element from 0 using Variant38; for an array whose records have NumberValue 4, 7
    /// and 9, this adds three records and leaves Index at 9.
    /// </summary>
    public void ParseStepArrayPass01(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            // A fresh record is made for every element, so no two entries in Steps share a record.
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant38(data[i].AsObject);
            // This is set on every iteration, so each record overwrites the value from the one
            // before, and only the last element's NumberValue survives the loop.
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Fills each element from 0 using Variant46; a null array throws on data.Count before anything
    /// is added.
    /// </summary>
    public void ParseStepArrayPass02(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant46(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads all elements from 0, filling each with Variant11.
    /// </summary>
    public void ParseStepArrayPass03(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant11(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass04(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant16(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Fills every element from index 0 using Variant07; an empty array adds nothing and keeps the
    /// previous Index.
    /// </summary>
    public void ParseStepArrayPass05(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant07(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Uses the same loop as Pass01 but with Variant32, so element 0 is included.
    /// </summary>
    public void ParseStepArrayPass06(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant32(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass07(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant33(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass08(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant16(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Starts at element 1, so element 0 is never read; with records 4, 7 and 9, this adds the two
    /// records for 7 and 9, and Index ends at 9. It uses Variant22, as Pass16 does.
    /// </summary>
    public void ParseStepArrayPass09(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant22(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads from element 1 using Variant17; a one-element array adds nothing.
    /// </summary>
    public void ParseStepArrayPass10(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant17(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Skips element 0 and fills the rest using Variant36.
    /// </summary>
    public void ParseStepArrayPass11(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant36(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass12(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant45(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass13(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant46(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads from element 0 using Variant41, adding data.Count records.
    /// </summary>
    public void ParseStepArrayPass14(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant41(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads from element 1 using Variant01, adding data.Count - 1 records when the array is not
    /// empty.
    /// </summary>
    public void ParseStepArrayPass15(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant01(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Behaves the same as Pass09: it starts at element 1 and fills each record using Variant22.
    /// </summary>
    public void ParseStepArrayPass16(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant22(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass17(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant16(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Leaves out element 0 and fills each later element using Variant20.
    /// </summary>
    public void ParseStepArrayPass18(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant20(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads elements 1 onward using Variant14.
    /// </summary>
    public void ParseStepArrayPass19(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant14(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass20(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant21(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass21(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant18(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads elements 1 onward using Variant53, so Index comes from the last element.
    /// </summary>
    public void ParseStepArrayPass22(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant53(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass23(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant50(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads all elements from 0 using Variant23.
    /// </summary>
    public void ParseStepArrayPass24(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant23(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads all elements from 0 using Variant40.
    /// </summary>
    public void ParseStepArrayPass25(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant40(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass26(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant02(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass27(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant08(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Starts at element 1 and fills each record using Variant08.
    /// </summary>
    public void ParseStepArrayPass28(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant08(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass29(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant24(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Skips element 0 and lets Variant51 fill the rest.
    /// </summary>
    public void ParseStepArrayPass30(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant51(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass31(JSONArray data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant24(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    /// <summary>
    /// Reads from element 1 using Variant04; an array of three elements adds two records.
    /// </summary>
    public void ParseStepArrayPass32(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant04(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }

    public void ParseStepArrayPass33(JSONArray data)
    {
        for (int i = 1; i < data.Count; i++)
        {
            JsonRecordLoader record = new JsonRecordLoader();
            record.PopulateFromJsonVariant15(data[i].AsObject);
            Index = record.NumberValue;
            Steps.Add(record);
        }
    }
}
