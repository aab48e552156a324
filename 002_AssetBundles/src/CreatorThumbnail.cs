/*
 * Unity component holding a private LobbyStoryData profile and a shared read-only icon reference
 * string; its lifecycle callbacks and constructor do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreatorThumbnail : MonoBehaviour
{
    LobbyStoryData profile;

    void OnEnable ()
    {
    }

    void Start ()
    {
    }

    void Awake ()
    {
    }

    public static readonly string _iconRef = "FLjNybw+uplhsMhFOy+w5wNBHrVVXMh6w8h0E8w1TVXiSf6a6z1XNmNKjfeZHNgvtcEKX";

    public CreatorThumbnail ()
    {
    }
}
