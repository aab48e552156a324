/*
 * Reveals a TextMeshPro label's text a little at a time, either in space-separated words or in
 * single characters. Initialize captures the target text, splits it into words in word mode,
 * resets the pooled timer and clears the label. Each time the timer reports expiry, Update appends
 * the next batch of units to the label, for as long as playback is enabled and units remain. Awake
 * must run before Initialize so that the timer and label exist; OnEnable can initialize and play
 * automatically. Every Stop, Pause or Play variant and every Is* query works only through the
 * animateEnabled flag and whether units remain.
 */
using UnityEngine;
using System.Text;

using TMPro;

using DG.Tweening;

using UnityEngine.UI;

public class AnimationTextType : MonoBehaviour {

#region Variables

    private TextMeshProUGUI textCanvasComponent;
	private DecayingPoolItem typeTimer;
	/// <summary>
	/// Counts words in word mode and characters otherwise; Initialize resets it to 0.
	/// </summary>
	private int currentPosition = 0;
	private string currentText;
	private string[] words;
    private bool animateEnabled = false;

    public float inputTypeSpeed = 0.02f;    
    public bool startOnEnable = true;
    public bool wordAnimation = true;
    
    /// <summary>
    /// Accumulates every unit revealed so far; the label is rewritten from it on each tick.
    /// </summary>
    private string finalText = "";
    #endregion
    public bool IsPlaybackDone()
    {
        return animateEnabled && !HasRemainingText();
    }

    #region Methods

    public void StopAnimation() {
        animateEnabled = false;
    }

    public bool IsIdle()
    {
        return !animateEnabled || !HasRemainingText();
    }

    public bool IsInactive()
    {
        return !animateEnabled || !HasRemainingText();
    }

    void OnEnable()
    {
        if (startOnEnable)
        {
            Initialize(currentText != null && HasRemainingText() ? currentText : "");
            PlayAnimation();
        }
    }

    public bool IsCompletedPlayback()
    {
        return animateEnabled && !HasRemainingText();
    }

    public void BeginAnimation() {
        animateEnabled = true;
    }

    public void PauseAnimation() {
        animateEnabled = false;
    }

    public bool IsPlayingExhausted() {
        return animateEnabled && !HasRemainingText();
    }

    /// <summary>
    /// Takes up to typeNoOfLetters units starting at currentPosition and advances past them; a
    /// count of 0 is treated as 1. For example, with words ["Hi ", "there "], position 0 and a
    /// count of 3, it returns "Hi there " and leaves the position at 2. It returns an empty string
    /// once every unit has been used.
    /// </summary>
    string GetFollowingWordsFromType(int typeNoOfLetters) {
		if(typeNoOfLetters == 0) {
			typeNoOfLetters = 1;
		}
		string word = "";
		if(wordAnimation) {
			if(currentPosition == words.Length) {
				return word;
			}
            for (int i = 0; i < typeNoOfLetters; i++)
            {
                if (currentPosition == words.Length)
                {
                    break;
                }
				word += words[currentPosition];				
				++currentPosition;
			}
		} else {
			if(currentPosition == currentText.Length) {
				return word;
			}
            for (int i = 0; i < typeNoOfLetters; i++)
            {
					if(currentPosition == currentText.Length) {
						break;
					}
					word += currentText.Substring(currentPosition,1);
                    currentPosition += 1;
            }
            	
		}		

		return word;
	}

    public bool IsIdleOrNoUnits()
    {
        bool res = true;
        return !animateEnabled || HasRemainingText() != res;
    }

    /// <summary>
    /// Splits the text on spaces but keeps rich-text tags whole. Spaces between '&lt;' and '&gt;'
    /// are swapped for '≡' before the split and restored afterwards. Each word gets a trailing
    /// space, so "a &lt;b x&gt;c" becomes ["a ", "&lt;b x&gt;c "].
    /// </summary>
    string[] GetWords(string value) {
		string[] words = null;
		bool sign = false;
		if(value.Contains("<") && value.Contains(">")) {
			sign = true;
			bool IsXML = false;
            StringBuilder builder = new StringBuilder();
			for(int i = 0; i < value.Length; i++) {
				if(value[i] == '<') {
					IsXML = true;					
				} else if(value[i] == '>') {
					IsXML = false;
				}
				if(IsXML && value[i] == ' ') {
                    builder.Append("≡");
				} else {
                    builder.Append(value[i]);
				}
			}
			words = builder.ToString().Split(new char[]{' '});
		} else {
			words = value.Split(new char[]{' '});
		}
		for(int i = 0; i < words.Length; i++) {
			words[i] += " ";
			if(sign && words[i].Contains("≡")) {
				words[i] = words[i].Replace("≡", " ");
			}
		}
		if (words == null || words.Length == 0) {
			words = new string[1];
			words [0] = " ";
		}		
		return words;
	}

    public bool IsPlayingNoWords()
    {
        return animateEnabled && !HasRemainingText();
    }

    public bool IsNotAnimating()
    {
        return !animateEnabled || !HasRemainingText();
    }

    /// <summary>
    /// A non-empty argument sets the text to reveal; an empty one replays what the label currently
    /// shows. The label is then cleared so that playback starts from nothing.
    /// </summary>
    public void Initialize(string targetText = "") {
		if(targetText.Length > 0) {
			currentText = targetText;
		} else {
			currentText = textCanvasComponent.text;
		}
		if(wordAnimation) {
			words = GetWords(currentText);
		}
		SetupAnimationIfNecessary();
		// The delay is inputTypeSpeed multiplied by the global scale; for example, 0.02 with a
		// scale of 2 gives 0.04.
		typeTimer.ResetTo(inputTypeSpeed * GameBalance.Instance.GetAsf2Scale());
		currentPosition = 0;
		finalText = "";
        textCanvasComponent.SetText(finalText, true);
    }

    void SetupAnimationIfNecessary() {
		if(typeTimer == null)
		{
			typeTimer = DecayingPoolItem.CreateDefaultEntry(true);
		}
	}

    /// <summary>
    /// Disabling stops playback; with startOnEnable set, enabling again restarts from the
    /// beginning.
    /// </summary>
    void OnDisable()
    {
        animateEnabled = false;
    }

    public void FreezeAnimation() {
        animateEnabled = false;
    }

    public void EndAnimation() {
        animateEnabled = false;
    }

    private void Update() {
        if (!animateEnabled)
            return;
        if (!HasRemainingText())
            return;

        if (typeTimer != null && typeTimer.IsExpiredMirror()) {
            typeTimer.ResetTo(inputTypeSpeed * GameBalance.Instance.GetAsf2Scale());
            
            // Passes the integer part of the timer's ratio plus one, so a ratio of 2.7 reveals 3
            // units and any ratio below 1 still reveals one.
            string getFollowing = GetFollowingWordsFromType((int)typeTimer.GetLastRatioFraction() + 1);
            if(getFollowing.Length > 0) {
				finalText += getFollowing;
            }
            textCanvasComponent.SetText(finalText, true);
        }
    }

    /// <summary>
    /// Word mode compares against the word array and character mode against the string length.
    /// </summary>
    private bool HasRemainingText() {
        if(wordAnimation) {
			return currentPosition < words.Length;
		} else {
			return currentPosition < currentText.Length;
		}
    }

    public bool IsPlayingWithUnits()
    {
        bool res = true;
        return animateEnabled && HasRemainingText() == res;
    }

    /// <summary>
    /// Initialize and Update rely on the timer and on the TextMeshProUGUI on this GameObject being
    /// set here.
    /// </summary>
    void Awake() {
        SetupAnimationIfNecessary();
        textCanvasComponent = GetComponent<TextMeshProUGUI>();
    }

    public void HaltAnimation()
    {
        animateEnabled = false;
    }

    public void ResumeAnimation() {
        animateEnabled = true;
    }

    public void PlayAnimation() {
        animateEnabled = true;
    }

    public bool AnimationComplete()
    {
        return animateEnabled && !HasRemainingText();
    }

    /// <summary>
    /// Returns the timer to its pool; clearing the field makes Update's null check skip any later
    /// ticks.
    /// </summary>
    void OnDestroy()
    {
        DecayingPoolItem.ReleaseInstance(typeTimer);
        typeTimer = null;
    }

#endregion
}
