/*
 * Shows a story item's sprite at native size with its animation. For attack items it also makes
 * this object's own Image transparent and hides the first object in its hierarchy whose name
 * contains "flash", using a list gathered once into objList.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StoryItemManager : MonoBehaviour
{
    public Image itemImage;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void Initialize(AssetStoryItem _item, bool _attack = false)
    {
        // A null item is logged and leaves the display unchanged.
        if (null == _item)
        {
            GameUtils.LogError2("StoryItemManager.Initialize() - _item is null.");
            return;
        }

        itemImage.sprite = _item.sprite;
        itemImage.SetNativeSize();
        AssetLookup.ApplyStoryItemAnimation(itemImage, _item);
        if (_attack)
        {
            gameObject.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            try
            {
                // The walk runs only while the list is empty, so later calls reuse the objects
                // already gathered.
                if (0 == objList.Count)
                {
                    FindAllObjectsInChildren(gameObject);
                }
                for (int i = 0; i < objList.Count; ++i)
                {
                    // The list is in depth-first order starting with this object itself, and that
                    // order decides which match is hidden.
                    if (objList[i].name.ToLowerInvariant().Contains("flash"))
                    {
                        objList[i].SetActive(false);
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                GameUtils.LogException2(e);
            }
        }
    }

    /// <summary>
    /// Only ever appended to, so each extra walk adds duplicates.
    /// </summary>
    private List<GameObject> objList = new List<GameObject>();
    public void FindAllObjectsInChildren(GameObject g)
    {
        if (null != g)
        {
            objList.Add(g);
            for (int i = 0; i < g.transform.childCount; ++i)
            {
                FindAllObjectsInChildren(g.transform.GetChild(i).gameObject);
            }
        }
    }
}
