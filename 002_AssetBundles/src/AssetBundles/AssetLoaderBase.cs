/*
 * Declares the abstract base for async operations that load one asset out of an asset bundle.
 */
using UnityEngine;
using System;


namespace AssetBundles
{
	///<summary>AssetBundle에 명시된 이름을 이용하여 에셋 하나를 로드하는 오퍼레이션</summary>
	public abstract class AssetLoaderBase : AsyncLoadEnumerator
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}
}
