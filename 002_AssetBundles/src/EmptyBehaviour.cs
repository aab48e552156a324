/*
 * Declares a class with no fields, methods or behaviour of its own.
 */
using UnityEngine;

using UnityEngine.UI;





using DG.Tweening;

using TMPro;


public class EmptyBehaviour
{
}
