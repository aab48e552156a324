/*
 * Copies a split-alpha material for this object's Image and passes the sprite's texture into its
 * _AlphaTex slot in Awake, first swapping an "@SD" sprite for its HD twin from Resources on
 * screens taller than 1200; OnDestroy frees the copy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 使用方法：
/// 1.将此脚本挂载到要显示的UGUI物体上
/// 2.将原图像的图片拖动到alphaChannelSD上
/// 3.将Etc1AlphaSplit材质拖动到etc1AlphaSplitMaterial
/// </summary>
//alpha分通道显示物体
public class Etc1AlphaSplitManager : MonoBehaviour {
    public Sprite alphaChannelSD; //SD图片
    public Material etc1AlphaSplitMaterial; //纹理分离材质
    
    /// <summary>
    /// Per-object instance, so setting _AlphaTex never changes the shared material asset.
    /// </summary>
    private Material newMaterial; //使用物体自身的材质

    private void Awake()
    {
        //获取组件Image
        Image s = gameObject.GetComponent<Image>();
        // If the sprite, the Image or the material is missing, the Image is left untouched.
        if (null != alphaChannelSD && null != s && null != etc1AlphaSplitMaterial)
        {
            if (DisplayTuning.IsScreenTallerThan1200() && alphaChannelSD.name.Contains("@SD")) {
                // Every "SD" in the name becomes "HD", so "bg@SD" loads "bg@HD"; if that load
                // fails, the SD sprite is kept.
                string aaa = alphaChannelSD.name.Replace("SD", "HD");
                var asd = Resources.Load<Sprite>(aaa);
                if (asd == null) {
                    GameUtils.LogDebugIfEnabled("Etc1AlphaSplitManager - could not load HD sprite:" + aaa);
                    
                } else {
                    alphaChannelSD = asd;
                }
            }

            if (null == newMaterial)
            {
                //将纹理分离材质实例化
                newMaterial = Instantiate(etc1AlphaSplitMaterial);
                //将image组件的材质指向自身的材质
                s.material = newMaterial;
            }

            //将SD图片传递给材质中的参数_AlphaTex
            s.material.SetTexture("_AlphaTex", alphaChannelSD.texture);
        }
    }

    void OnDestroy(){
        Destroy(newMaterial);
    }

    // Use this for initialization
    void Start () {
        
    }
}
