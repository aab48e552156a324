/*
 * Declares a class with no fields, methods or behaviour of its own.
 */
using UnityEngine;

using UnityEngine.UI;




using GameDataEditor;

using DG.Tweening;

using TMPro;

using YIUIFramework;

public class EmptyBehaviour
{
}
