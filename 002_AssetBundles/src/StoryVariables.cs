/*
 * Keeps one Ink story in a static field and reads or writes its global variables by name through
 * the story's variablesState. Almost every getter casts the stored value to the asked type. On any
 * exception it logs through GameUtils.LogException3 and returns 0, false, "" or null, and it
 * returns the same default when the variable is null. Setters write straight into variablesState
 * and swallow failures the same way. AddItemsToListVariable splits text with
 * ParseCommaSeparatedList before adding list items. ResolvePercentVariables combines the existence
 * check, the type check and the string and int getters to fill placeholders, so a story must be
 * assigned through one of the Assign or Set methods before any accessor is used.
 */
using System;
using Ink.Runtime;
using System.Collections.Generic;

public class StoryVariables {
    /// <summary>
    /// Shared by all methods and null until a story is assigned. Accessors without a try block,
    /// such as HasVariableNonNull and GetLocalizedSelectedLanguageText, throw while it is null; the
    /// others log the failure and return their default.
    /// </summary>
    private static Story currentStory;
    public static bool IsStoryLoaded() {
        return currentStory != null;
    }
    /// <summary>
    /// The cast is an unboxing, so a value stored as anything other than an int, such as a float or
    /// a string, throws InvalidCastException. That exception is caught here and the method returns
    /// 0.
    /// </summary>
    public static int GetIntVariable(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (int)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return 0;
        }
        return 0;
    }
    public static int GetIntVariableOrZero(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (int)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return 0;
        }
        return 0;
    }
    /// <summary>
    /// Removes every space, not only the leading and trailing ones, and skips empty entries. For
    /// example, "a, b,,c d" gives ["a", "b", "cd"]. A null text throws when its Length is read.
    /// </summary>
    public static List<string> ParseCommaSeparatedList(string text) {
        List<string> items = new List<string>();
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < text.Length; i++) {
            if (text[i] == ',') {
                if (builder.Length > 0) {
                    items.Add(builder.ToString());
                }
                // Clears the builder so the next entry starts empty, whether or not the current
                // one was added.
                builder.Length = 0;
            } else if (text[i] != ' ') {
                builder.Append(text[i]);
            }
        }
        // The last entry has no comma after it, so it is added here.
        if (builder.Length > 0) {
            items.Add(builder.ToString());
        }
        return items;
    }
    /// <summary>
    /// Does nothing if the list variable is missing, is not a list, or value is null or empty.
    /// Names already in the list are skipped, so "x,y" added to a list holding x adds only y. Any
    /// exception from AddItem is logged and the remaining names are not added.
    /// </summary>
    public static void AddItemsToListVariable(string variableName, string value) {
        try {
            Ink.Runtime.InkList list = GetListVariableAlt2(variableName);
            if (list != null && value != null && value.Length > 0) {
                List<string> items = ParseCommaSeparatedList(value);
                for (int i = 0; i < items.Count; i++) {
                    if (!list.ContainsItemNamed(items[i])) {
                        list.AddItem(items[i]);
                    }
                }
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static int GetIntOrZero(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (int)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return 0;
        }
        return 0;
    }
    public static Ink.Runtime.InkList GetListVariableOrNull(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    public static bool IsStoryAssigned() {
        return currentStory != null;
    }
    public static void AssignStory(Story story) {
        currentStory = story;
    }
    public static bool IsStoryPresent() {
        return currentStory != null;
    }
    public static Ink.Runtime.InkList GetListVariableValue(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    public static void SetStory(Story story) {
        currentStory = story;
    }
    /// <summary>
    /// True only when the stored value unboxes to the int 1. A bool or a string fails the cast, is
    /// logged and gives false.
    /// </summary>
    public static bool IsIntVariableOne(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (int)currentStory.variablesState[variableName] == 1;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return false;
        }
        return false;
    }
    /// <summary>
    /// Compares the exact runtime type, so a stored float or bool returns false without throwing.
    /// Only a missing story reaches the catch block.
    /// </summary>
    public static bool IsIntVariable(string variableName) {
        try {
            object value = currentStory.variablesState[variableName];
            if (value != null && value.GetType() == typeof(int)) {
                return true;
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return false;
    }
    public static void SetStringVariableAlt(string variableName, string value) {
        try {
            // Any exception from the write, including one caused by a missing story, is logged and
            // the write is dropped without notice.
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static bool IsStoryReady() {
        return currentStory != null;
    }
    public static bool IsStoryActive() {
        return currentStory != null;
    }
    public static void SetTextVariable(string variableName, string value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static void AssignStoryInstance(Story story) {
        currentStory = story;
    }
    public static Ink.Runtime.InkList GetListVariableOrEmpty(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    /// <summary>
    /// The cast throws for non-string values, so a number stored under this name is logged and
    /// returns "", not its text.
    /// </summary>
    public static string GetStringVariable(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (string)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return "";
        }
        return "";
    }
    public static bool IsStoryAttached() {
        return currentStory != null;
    }
    public static void SetFlagVariable(string variableName, bool value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static void SetBoolVariableSimple(string variableName, bool value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static bool IsBoolVariable(string variableName) {
        try {
            object value = currentStory.variablesState[variableName];
            if (value != null && value.GetType() == typeof(bool)) {
                return true;
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return false;
    }
    public static bool IsStoryConnected() {
        return currentStory != null;
    }
    public static Ink.Runtime.InkList GetListVariableOrNullFinal(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    public static bool IsIntVariableFlag(string variableName) {
        try {
            object value = currentStory.variablesState[variableName];
            if (value != null && value.GetType() == typeof(int)) {
                return true;
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return false;
    }
    public static bool IsStoryAvailable() {
        return currentStory != null;
    }
    public static void SetNumberVariable(string variableName, int value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static void AssignStoryAlt(Story story) {
        currentStory = story;
    }
    /// <summary>
    /// Has no try block, so the variable must exist, hold a string, and split into enough parts for
    /// the selected language's index. Otherwise the indexing, the cast, or the null array throws to
    /// the caller.
    /// </summary>
    public static string GetLocalizedSelectedLanguageText(string variableName) {
        string[] texts = null;
        if (currentStory.variablesState[variableName] != null) {
            texts = LocalizationTextParser.SplitLanguageText((string)currentStory.variablesState[variableName], false);
        }
        // The selected language's numeric value is the index into the split parts. Every "+" in
        // the chosen part becomes "#".
        return texts[(int)LanguageManager.Instance.GetSelectedLanguage()].Replace("+", "#");
    }
    public static void SetBoolVariableAlt(string variableName, bool value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static bool IsStringVariableSet(string variableName) {
        try {
            object value = currentStory.variablesState[variableName];
            if (value != null && value.GetType() == typeof(string)) {
                return true;
            }
            return false;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return false;
    }
    public static void SetBoolVariableOverride(string variableName, bool value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    public static bool IsStoryLoadedAlt() {
        return currentStory != null;
    }
    public static Ink.Runtime.InkList GetListVariableAlt(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    public static void AssignStoryAlt2(Story story) {
        currentStory = story;
    }
    /// <summary>
    /// Unlike the getters, this method does not catch exceptions, so calling it with no story
    /// assigned throws. ResolvePercentVariables calls it before any typed read.
    /// </summary>
    public static bool HasVariableNonNull(string variableName) {
        if (currentStory.variablesState[variableName] != null) {
            return true;
        }
        return false;
    }
    public static void SetIntVariableAlt2(string variableName, int value) {
        try {
            currentStory.variablesState[variableName] = value;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    /// <summary>
    /// Finds the first %…% pair and replaces every occurrence of that placeholder in one pass. It
    /// repeats until no % is left. For example, "Hi %name%, %gold% gold" with name "Ann" and gold 5
    /// gives "Hi Ann, 5 gold" after two passes. Null input, or input without %, is returned as it
    /// is.
    /// </summary>
    public static string ResolvePercentVariables(string input) {
        if (input != null && input.Contains("%")) {
            string result = input;
            int iterations = 0;
            while (result.Contains("%")) {
                iterations++;
                // Stops after 100 passes and returns the original input. This covers inserted
                // values that contain % and keep the loop going.
                if (iterations > 100) {
                    GameUtils.LogDebugIfOn("InkUtils.ResolveCustomVariables(), breaking from infinite while loop, input is:" + input);
                    return input;
                }
                // The search starts just after the first %, so start is the index of the first
                // character of the name.
                int start = result.IndexOf("%") + 1;
                int end = -1;
                string variableName;
                for (int i = start; i < result.Length; i++) {
                    if (result[i] == '%') {
                        end = i;
                        break;
                    }
                }
                // A lone % with no closing partner returns the text with the replacements made
                // so far.
                if (end < 0) {
                    return result;
                }
                variableName = result.Substring(start, end - start);
                // A variable that is missing or null becomes empty text, so "%unknown%" disappears
                // from the output.
                if (HasVariableNonNull(variableName)) {
                    if (IsStringVariableSet(variableName)) {
                        string text = GetStringVariable(variableName);
                        if (text != null) {
                            // Replace changes all copies of the placeholder at once. This is why
                            // each name is looked up only once even when it appears several times.
                            result = result.Replace("%" + variableName + "%", text);
                        } else {
                            result = result.Replace("%" + variableName + "%", "");
                        }
                    } else if (currentStory.variablesState[variableName] is float) {
                        result = result.Replace("%" + variableName + "%", ((float)currentStory.variablesState[variableName]).ToString());
                    } else {
                        // Any other non-string value goes through the int getter, so a bool or list
                        // value fails the cast, is logged and is shown as "0".
                        int number = GetIntOrZero(variableName);
                        result = result.Replace("%" + variableName + "%", number.ToString());
                    }
                } else {
                    result = result.Replace("%" + variableName + "%", "");
                }
            }
            return result;
        }
        return input;
    }
    public static void AssignStoryAlt3(Story story) {
        currentStory = story;
    }
    /// <summary>
    /// Used by AddItemsToListVariable. It returns null both for a missing variable and, through the
    /// logged cast failure, for a value that is not an InkList.
    /// </summary>
    public static Ink.Runtime.InkList GetListVariableAlt2(string variableName) {
        try {
            if (currentStory.variablesState[variableName] != null) {
                return (Ink.Runtime.InkList)currentStory.variablesState[variableName];
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
            return null;
        }
        return null;
    }
    public static bool IsStoryPresentAlt() {
        return currentStory != null;
    }
    public static void AssignStoryAlt4(Story story) {
        currentStory = story;
    }
}
