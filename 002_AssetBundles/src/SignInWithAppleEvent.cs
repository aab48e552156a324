/*
 * A serializable UnityEvent that passes an AppleSignInManager.LoginResult to its
 * inspector-assigned listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class SignInWithAppleEvent : UnityEvent<AppleSignInManager.LoginResult> { }
