/*
 * Other names the profile pages use for ContentGridItem's two content setters: the sprite tiles
 * (still pictures) and the numbered tiles (live profile themes by index).
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ContentGridItem : MonoBehaviour
{
    public void ApplySpriteToGrid(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithAvatarRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithCardRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithCharRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithDefaultRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithDefaults(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithDualRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithInvertedRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }
    public void ApplySpriteWithOutlineRule(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) { SetContent(data, sprite, contentCategory, visibleRange, items); }

    public void InitNumberedTileFromCell(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithAvatar(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithBanner(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithCard(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithChar(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithFlip(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithFrames(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithOutline(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithPreview(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
    public void InitNumberedTileWithScene(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) { SetContentLive(data, themeIndex, contentCategory, range, items); }
}
