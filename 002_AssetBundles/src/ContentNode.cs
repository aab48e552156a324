/*
 * Parses an entry string into a label, a query part and two integers, then uses the same raw text
 * to pick a product tier and to build string lists from the child entries. ParseEntry must run
 * first: until then the text fields are empty and both numbers are 0, so AssignTier returns free
 * and each list method yields one empty string. The many getters and list methods repeat each
 * other and read the same private fields. The list methods read each child's private label or
 * rawText directly and go only one level deep.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 保存内容条目的原始文本、标签、查询部分及子条目。
/// Holds the raw text, label, query part and child entries of a content entry.
/// </summary>
public class ContentNode
{
    /// <summary>
    /// 构造函数 Constructor
    /// </summary>
    public ContentNode()
    {
    }

    /// <summary>
    /// 解析条目文本：'?' 之前为标签，之后为查询部分，并从标签中读取 "id" 前后的数字。
    /// Parses the entry text: the label is the part before '?', the query the part after it,
    /// and the numbers before and after "id" are read from the label.
    /// </summary>
    /// <param name="entryText">字符串 String</param>
    public void ParseEntry(string entryText)
    {
        // Any exception is handed to GameUtils.LogException3, such as a NullReferenceException
        // from a null entryText or a FormatException from a non-numeric part. Fields that were
        // already assigned keep their new values.
        try
        {
            // All three fields are set before any check. An entry without 's' and 'id' therefore keeps
            // its whole text as label, an empty query and its previous numbers.
            rawText = entryText;
            label = entryText;
            query = "";
            // The test is ordinal and case-sensitive, and the two substrings may sit anywhere.
            // Text such as 'said' passes and then fails at int.Parse, which the catch logs.
            // AssignTier repeats this test to pick premium.
            if (entryText.Contains("s") && entryText.Contains("id"))
            {
                if (entryText.Contains("?"))
                {
                    // Only the first '?' splits. For 's12id34?a=1?b' the query is 'a=1?b' and the
                    // label is 's12id34'.
                    query =
                        entryText.Substring(entryText.IndexOf('?') + 1);
                    label = entryText.Substring(0, entryText.IndexOf('?'));
                }

                // The 'id' position is found in entryText but cut from label. The two agree
                // because label is a prefix of entryText, as long as the first 'id' lies before
                // any '?'. For 's12id34' the index is 3, so the text after it is '34' and
                // trailingNumber becomes 34.
                trailingNumber = int.Parse(label.Substring(
                    entryText.IndexOf("id") + 2));
                // Character 0 is skipped and the next index-1 characters are taken, so 's12id34'
                // gives Substring(1, 2) = '12'. The trailing number is parsed first, so if that
                // parse throws, leadingNumber keeps its old value.
                leadingNumber = int.Parse(label.Substring(1, entryText.IndexOf("id") - 1));
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// 根据原始文本返回商品等级。 Returns the product tier of the raw text.
    /// </summary>
    public ProductTier AssignTier()
    {
        // The ordinal '$$$' match is checked before the premium test. The method reads rawText, so
        // a node that was never parsed has empty rawText and falls through to free.
        if (rawText.Equals("$$$"))
        {
            return ProductTier.bulk;
        }

        // This uses the same 's' and 'id' test as ParseEntry, so premium entries are exactly those
        // whose numbers ParseEntry tries to read.
        if (rawText.Contains("s") && rawText.Contains("id"))
        {
            return ProductTier.premium;
        }

        return ProductTier.free;
    }

    # region Fields

    /// <summary>
    /// 子条目列表。 List of child entries.
    /// </summary>
    public List<ContentNode> Children = new();

    /// <summary>
    /// 标签中 "id" 之后的数字。 Number after "id" in the label.
    /// </summary>
    private int trailingNumber;

    /// <summary>
    /// 标签中 "id" 之前的数字。 Number before "id" in the label.
    /// </summary>
    private int leadingNumber;

    /// <summary>
    /// 标签文本。 Label text.
    /// </summary>
    private string label = "";

    /// <summary>
    /// 查询部分文本。 Query part text.
    /// </summary>
    private string query = "";

    /// <summary>
    /// 原始文本。 Raw text.
    /// </summary>
    private string rawText = "";

    public bool IsEnabled;

    public int Priority;

    public int SortOrder;

    /// <summary>
    /// Index starts at -1, while the other numeric fields start at 0.
    /// </summary>
    public int Index = -1;

    # endregion

    #region Methods

    /// <summary>
    /// This getter and the ten after it all return leadingNumber. It stays 0 until ParseEntry reads
    /// a label containing 'id'.
    /// </summary>
    public int GetLeadingNumber()
    {
        return leadingNumber;
    }

    public int ReadLeadingNumber()
    {
        return leadingNumber;
    }

    public int FetchLeadingNumber()
    {
        return leadingNumber;
    }

    public int PeekLeadingNumber()
    {
        return leadingNumber;
    }

    public int ObtainLeadingNumber()
    {
        return leadingNumber;
    }

    public int RetrieveLeadingNumber()
    {
        return leadingNumber;
    }

    public int LookupLeadingNumber()
    {
        return leadingNumber;
    }

    public int ExtractLeadingNumber()
    {
        return leadingNumber;
    }

    public int FindLeadingNumber()
    {
        return leadingNumber;
    }

    public int QueryLeadingNumber()
    {
        return leadingNumber;
    }

    public int GetLeadingValue()
    {
        return leadingNumber;
    }

    /// <summary>
    /// This getter and the eight after it all return trailingNumber, the digits after 'id' in the
    /// label.
    /// </summary>
    public int GetTrailingNumber()
    {
        return trailingNumber;
    }

    public int ReadTrailingNumber()
    {
        return trailingNumber;
    }

    public int FetchTrailingNumber()
    {
        return trailingNumber;
    }

    public int PeekTrailingNumber()
    {
        return trailingNumber;
    }

    public int ObtainTrailingNumber()
    {
        return trailingNumber;
    }

    public int RetrieveTrailingNumber()
    {
        return trailingNumber;
    }

    public int LookupTrailingNumber()
    {
        return trailingNumber;
    }

    public int ExtractTrailingNumber()
    {
        return trailingNumber;
    }

    public int QueryTrailingNumber()
    {
        return trailingNumber;
    }

    /// <summary>
    /// This getter and the seven after it all return label. When the entry had no 's' and 'id', or
    /// no '?', the label is the whole entry text.
    /// </summary>
    public string GetLabel()
    {
        return label;
    }

    public string ReadLabel()
    {
        return label;
    }

    public string FetchLabel()
    {
        return label;
    }

    public string PeekLabel()
    {
        return label;
    }

    public string ObtainLabel()
    {
        return label;
    }

    public string LookupLabel()
    {
        return label;
    }

    public string ExtractLabel()
    {
        return label;
    }

    public string GetLabelText()
    {
        return label;
    }

    /// <summary>
    /// This getter and the nine after it all return query. It stays empty unless the entry held
    /// 's', 'id' and a '?', and a trailing '?' also leaves it empty.
    /// </summary>
    public string GetQuery()
    {
        return query;
    }

    public string ReadQuery()
    {
        return query;
    }

    public string FetchQuery()
    {
        return query;
    }

    public string PeekQuery()
    {
        return query;
    }

    public string RetrieveQuery()
    {
        return query;
    }

    public string LookupQuery()
    {
        return query;
    }

    public string ExtractQuery()
    {
        return query;
    }

    public string GetQueryString()
    {
        return query;
    }

    public string ReadQueryString()
    {
        return query;
    }

    public string GetQueryPart()
    {
        return query;
    }

    /// <summary>
    /// 返回子条目的标签；无子条目时返回自身标签。
    /// Returns the labels of the children, or the own label when there are none.
    /// </summary>
    public List<string> CollectLabels()
    {
        var localizedStrings = new List<string>();
        // With no children the node stands in for itself as a one-element list. Otherwise only the
        // children's labels appear, in list order, and the node's own label is left out, so
        // children A, B and C give [A, B, C].
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// ListPeerLabels, CollectChildLabels, GatherPeerLabels, ListAllLabels and ListBranchLabels
    /// repeat CollectLabels step for step.
    /// </summary>
    public List<string> ListPeerLabels()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    public List<string> CollectChildLabels()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    public List<string> GatherPeerLabels()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    public List<string> ListAllLabels()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    public List<string> ListBranchLabels()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// 返回第一个之后的子条目标签。 Returns the labels of the children after the first one.
    /// </summary>
    public List<string> CollectLabelsAfterFirst()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            // The loop starts at 1, so children A, B and C give [B, C]. A single child gives an
            // empty list rather than the node's own label.
            for (var i = 1; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// Same body as CollectLabelsAfterFirst.
    /// </summary>
    public List<string> CollectLabelsSkipFirst()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(label);
        }
        else
        {
            for (var i = 1; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].label);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// 返回子条目的原始文本；无子条目时返回自身原始文本。
    /// Returns the raw texts of the children, or the own raw text when there are none.
    /// </summary>
    public List<string> GatherRawTexts()
    {
        var localizedStrings = new List<string>();
        // Same shape as CollectLabels, but it reads rawText, which still holds any '?' query part.
        // A child parsed from 's1id2?x' contributes 's1id2?x', not 's1id2'.
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// ListRawTexts, CollectRawTextsAll and ListAllRawTexts repeat GatherRawTexts.
    /// </summary>
    public List<string> ListRawTexts()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    public List<string> CollectRawTextsAll()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    public List<string> ListAllRawTexts()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 0; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// 返回第一个之后的子条目原始文本。 Returns the raw texts of the children after the first one.
    /// </summary>
    public List<string> CollectRawTextsAfterFirst()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            // Starts at 1 like CollectLabelsAfterFirst, so a single child yields an empty list.
            for (var i = 1; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    /// <summary>
    /// GatherRawTextsSkipFirst and GatherRawTextsFromSecond repeat CollectRawTextsAfterFirst.
    /// </summary>
    public List<string> GatherRawTextsSkipFirst()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 1; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    public List<string> GatherRawTextsFromSecond()
    {
        var localizedStrings = new List<string>();
        if (Children.Count == 0)
        {
            localizedStrings.Add(rawText);
        }
        else
        {
            for (var i = 1; i < Children.Count; i++)
            {
                localizedStrings.Add(Children[i].rawText);
            }
        }

        return localizedStrings;
    }

    # endregion
}
