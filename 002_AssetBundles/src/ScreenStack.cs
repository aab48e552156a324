/*
 * Keeps a static record of open UI screens in two stacks. screenStack holds the open screens,
 * while previousStack copies every push and pop and is also used by PopScreenReturnPrevious to
 * look back one screen. Every change is logged as a path from bottom to top.
 */
using UnityEngine;
using System.Collections;

public class ScreenStack
{
    private static Stack screenStack = new Stack();
    private static Stack previousStack = new Stack();

    public static void PushScreen(UiScreenId screen)
    {
        screenStack.Push(screen);
        previousStack.Push(screen);
        LogStack("Push " + screen.ToString());
    }

    public static void PopScreen()
    {
        // Popping an empty stack does nothing, so an extra close is ignored.
        if (screenStack.Count > 0)
        {
            UiScreenId screen = (UiScreenId)screenStack.Pop();
            previousStack.Pop();
            LogStack("Pop " + screen.ToString());
        }
    }

    public static void PopIfTopOnly(UiScreenId screen)
    {
        // Removes the screen only when it is on top, leaving any deeper copies in place.
        if (PeekScreen() == screen)
        {
            screenStack.Pop();
            previousStack.Pop();
            LogStack("PopIfOnly " + screen.ToString());
        }
    }

    public static UiScreenId PeekScreen()
    {
        if (screenStack.Count == 0)
        {
            return UiScreenId.none;
        }
        return (UiScreenId)screenStack.Peek();
    }

    public static UiScreenId PopScreenReturnPrevious()
    {
        if (previousStack.Count == 0)
        {
            return UiScreenId.none;
        }
        // Drops the top entry, reads the one below, then pushes the current screen back so the
        // count is unchanged. For example, [A,B] returns A and is left as [A,B].
        previousStack.Pop();
        if (previousStack.Count == 0)
        {
            previousStack.Push(screenStack.Peek());
            return UiScreenId.none;
        }
        UiScreenId previous = (UiScreenId)previousStack.Peek();
        previousStack.Push(screenStack.Peek());
        return previous;
    }

    /// <summary>The stack is static; Instance serves callers that reach it through an object.</summary>
    public static readonly ScreenStack Instance = new ScreenStack();

    /// <summary>Records the top screen again (in the screen log) after the view under it was rebuilt.</summary>
    public void RefreshTopScreen()
    {
        LogStack("Refresh " + PeekScreen().ToString());
    }

    private static void LogStack(string action)
    {
        object[] screens = screenStack.ToArray();
        string path = "";
        // Walks backwards because Stack.ToArray lists the top first, so the path reads bottom >
        // top.
        for (int i = screens.Length - 1; i >= 0; i--)
        {
            if (path.Length > 0)
            {
                path += " > ";
            }
            path += ((UiScreenId)screens[i]).ToString();
        }
        GameUtils.LogDebugIfEnabledFlag("ScreenStack " + action + " -> [" + path + "]");
    }

    public static UiScreenId PopScreenReturnPreviousNoneOnEmpty() { return PopScreenReturnPrevious(); }
    public static UiScreenId PopScreenReturnPreviousNoneFallback() { return PopScreenReturnPrevious(); }
    public static UiScreenId PopScreenReturnPreviousHubOnEmpty() { return PopScreenReturnPrevious(); }
}
