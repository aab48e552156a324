/*
 * The sketches data the lobby loads next to the sketch frames (SketchRegistry): the actors, the
 * layers and the dialog entries of the sketches data bundle. Like SketchRegistry each keeps one
 * ItemList per JSON text asset; loading is skipped while lists are held unless reload is set.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

internal static class SketchDataLists
{
    public static void Load(List<ItemList> target, List<TextAsset> assets, string key, bool reload)
    {
        if (reload)
        {
            target.Clear();
        }
        if (target.Count > 0 || null == assets)
        {
            return;
        }
        for (int i = 0; i < assets.Count; i++)
        {
            if (null == assets[i])
            {
                continue;
            }
            JSONNode json = JSON.Parse(assets[i].text);
            ItemList item = new ItemList();
            item.LoadAllItemsNested(json[key].AsArray);
            target.Add(item);
        }
    }
}

public static class StepLoader
{
    private static readonly List<ItemList> actors = new List<ItemList>();

    public static bool HasEntries()
    {
        return actors.Count > 0;
    }

    public static void LoadSketchActors(List<TextAsset> assets, bool reload)
    {
        SketchDataLists.Load(actors, assets, "sketchActors", reload);
    }

    public static void ClearSketchSteps()
    {
        actors.Clear();
    }

    public static void ClearFallbackSteps()
    {
        actors.Clear();
    }
}

public static class TextTableLoader
{
    private static readonly List<ItemList> layers = new List<ItemList>();

    public static bool HasEntries12()
    {
        return layers.Count > 0;
    }

    public static void LoadSketchLayers(List<TextAsset> assets, bool reload)
    {
        SketchDataLists.Load(layers, assets, "sketchLayers", reload);
    }

    public static void ClearSections3()
    {
        layers.Clear();
    }

    public static void ClearSections12()
    {
        layers.Clear();
    }
}

public static class CardImporter
{
    private static readonly List<ItemList> dialogs = new List<ItemList>();

    public static bool HasAnyCardsStored()
    {
        return dialogs.Count > 0;
    }

    public static void ImportSketchDialogEntries(List<TextAsset> assets, bool reload)
    {
        SketchDataLists.Load(dialogs, assets, "sketchDialogs", reload);
    }

    public static void ClearSketchDialogCards()
    {
        dialogs.Clear();
    }

    public static void ClearChoiceCards()
    {
        dialogs.Clear();
    }
}
