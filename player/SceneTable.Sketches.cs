// The sketches part's rows: the lobby's sketches button and its sketches screen (SketchesItem inside its
// backdrop sketchesFade, which the lobby fades in, so both start hidden, as the profile's), the screen's pages
// (each scroll view holding the content root its thumbnails go to), its filter bars with their titles and tab
// buttons, its close button, and the thumbnails it clones (SketchThumbnail, CreatorThumbnail); the sketch view
// (scene SceneSketchView of the Common pack assetbundlesketchview) and the music of the sample story's asset
// pack 1 (the bundle's clips, which the sketch view's frames play, in the pack's AudioBundles container).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class SceneTable
{
    const string SketchesItemPath = "SceneLobbyManager2/sketchesFade/sketchesItem/";

    // a thumbnail: its home buttons (play, lock, duplicate) and its editor ones (edit, delete, publish), each
    // shown by the page that lists it; a creator's thumbnail
    static readonly string[] SketchPrefabs =
    {
        "SketchesItem.sketchThumbnailPrefab = SketchThumbnail SketchThumbnailButtons",
        "SketchThumbnail.homePlayButton = Button",
        "SketchThumbnail.homeLockButton = Button",
        "SketchThumbnail.homeDuplicateButton = Button",
        "SketchThumbnail.editorEditButton = Button",
        "SketchThumbnail.editorDeleteButton = Button",
        "SketchThumbnail.editorPublishButton = Button",
        "SketchesItem.creatorThumbnailPrefab = CreatorThumbnail",
    };

    static partial void AddSketchesRows()
    {
        // the screen holds the views' semaphore while it is shown, and its close button answers the back key
        // unless a popup is open over it
        Add("SceneLobby2",
            "SceneLobbyManager2/sketchesButton = Button",
            "SceneLobbyManager2/sketchesFade = CanvasGroup SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLobbyManager2/sketchesFade/sketchesItem = SketchesItem",
            "SceneLobbyManager2.sketchesItem = @SceneLobbyManager2/sketchesFade/sketchesItem",
            "SceneLobbyManager2.sketchesFade.active = False",
            "SketchesItem.lobbyCameras = @Main Camera",
            SketchesItemPath + "closeButton = Button SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups",
            SketchesItemPath + "editorInProgressScrollRect/editorInProgressEmptyThumbnail = SketchThumbnailEmpty",
            "SketchesItem.editorInProgressEmptyThumbnail = @" + SketchesItemPath + "editorInProgressScrollRect/editorInProgressEmptyThumbnail");
        FieldInfo[] fields = typeof(SketchesItem).GetFields();
        foreach (FieldInfo view in fields.Where(f => f.FieldType == typeof(ScrollRect)))
        {
            string root = fields.First(f => f.FieldType == typeof(Transform) && f.Name.StartsWith(view.Name.Replace("ScrollRect", ""))).Name;
            Add("SceneLobby2", SketchesItemPath + view.Name + "/" + root + " =", "SketchesItem." + root + " = @" + SketchesItemPath + view.Name + "/" + root);
        }
        // the editor's and the explore pages' tab buttons and titles sit in their filter bars
        foreach (FieldInfo tab in fields.Where(f => f.FieldType == typeof(Button) || f.FieldType == typeof(TMPro.TextMeshProUGUI)))
        {
            string bar = SketchesItemPath + (tab.Name.StartsWith("editor") ? "editorFilter/" : "exploreFilter/") + tab.Name;
            Add("SceneLobby2", bar + " = " + tab.FieldType.Name, "SketchesItem." + tab.Name + " = @" + bar);
        }
        Add("SceneSketchView",
            "SketchView = SketchViewManager",
            "SketchView/backButton = Button");
        Add("SceneStory0AssetPack1",
            "SceneStoryAssetPackManager/AudioBundles = AudioContainer",
            "AudioContainer.go.active = False");
        SceneManager.sceneLoaded += LinkSketchObjects;
    }

    static void LinkSketchObjects(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "SceneSketchView")
        {
            // the view's back button leaves it, as the scene wires it
            SketchViewManager view = scene.GetRootGameObjects().Select(root => root.GetComponent<SketchViewManager>()).First(v => v != null);
            view.transform.Find("backButton").GetComponent<Button>().onClick.AddListener(() => view.Hide());
        }
        if (scene.name == "SceneStory0AssetPack1")
        {
            AudioContainer music = scene.GetRootGameObjects().Select(root => root.GetComponentInChildren<AudioContainer>(true)).First(c => c != null);
            AssetBundle pack = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == "assetbundlestory0assetpack1");
            if (pack != null) music.musicList.AddRange(pack.LoadAllAssets<AudioClip>());
            music.gameObject.SetActive(true);
        }
        if (scene.name != "SceneLobby2") return;
        var lobby = Object.FindObjectOfType<SceneLobbyManager2>();
        SketchesItem item = lobby.sketchesItem.GetComponent<SketchesItem>();
        BuildPrefabs(SketchPrefabs, item);
        // the thumbnail's buttons are hidden until its page shows them
        SketchThumbnail thumbnail = item.sketchThumbnailPrefab.GetComponent<SketchThumbnail>();
        foreach (GameObject button in new[] { thumbnail.homePlayButton, thumbnail.homeLockButton, thumbnail.homeDuplicateButton,
            thumbnail.editorEditButton, thumbnail.editorDeleteButton, thumbnail.editorPublishButton, thumbnail.editorResetButton, thumbnail.editorPlayButton })
        {
            button.SetActive(false);
        }
        // the lobby's sketches button, the screen's close and its tab buttons, as the scene wires them
        lobby.transform.Find("sketchesButton").GetComponent<Button>().onClick.AddListener(lobby.OnSketchesButtonClick);
        item.transform.Find("closeButton").GetComponent<Button>().onClick.AddListener(item.OnSketchesItemClose);
        item.editorInProgressButton.onClick.AddListener(item.OnEditorInProgressClick);
        item.editorPublishedButton.onClick.AddListener(item.OnEditorPublishedClick);
        item.exploreLatestButton.onClick.AddListener(item.OnExploreLatestClick);
        item.exploreViewedButton.onClick.AddListener(item.OnExploreViewedClick);
        item.exploreRatedButton.onClick.AddListener(item.OnExploreRatedClick);
        item.explorePicksButton.onClick.AddListener(item.OnExplorePicksClick);
        item.exploreFavoritesButton.onClick.AddListener(item.OnExploreFavoritesClick);
        item.exploreSearchButton.onClick.AddListener(item.OnExploreSearchClick);
    }
}

/// <summary>A sketch thumbnail's buttons tap its own handlers, as the prefab wires them; a thumbnail cloned from it carries this too.</summary>
public class SketchThumbnailButtons : MonoBehaviour
{
    void Awake()
    {
        var thumbnail = GetComponent<SketchThumbnail>();
        thumbnail.homePlayButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnHomePlayClick);
        thumbnail.homeLockButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnHomeLockClick);
        thumbnail.homeDuplicateButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnHomeDuplicateClick);
        thumbnail.editorEditButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnEditorEditClick);
        thumbnail.editorDeleteButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnEditorDeleteClick);
        thumbnail.editorPublishButton.GetComponent<Button>().onClick.AddListener(thumbnail.OnEditorPublishClick);
    }
}
