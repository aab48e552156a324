/*
 * Fills and shows a popup about another player in one of three layouts: a message, an animated
 * gift with a currency reward, or a currency notice. Each public Show method first calls Show,
 * which activates the object, stores the entry key and loads the player's avatar, name, favourite
 * heart, match value and level through LoadPlayer. It then toggles the containers and spacers for
 * its own layout. While enabled, the popup listens for the system back button to close itself.
 * OnProceedClick dispatches the stored key as an event before hiding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System.Collections.Generic;

public class FriendsMessagePopupManager : MonoBehaviour
{
	public AnimatedPopupManager animatedPopupManager;

	public const string onSystemBackButton = "OnSystemBackButton";

	public Image friendImage ;
	public TextMeshProUGUI friendTitleText ;
	public GameObject heartImage ;
	public TextMeshProUGUI matchNumberText ;
	public GameObject levelIcon;
	public GameObject levelHallOfFameIcon;
	public TextMeshProUGUI levelText ;
	public TextMeshProUGUI buttonText ;

	public GameObject playerContainer;
	public GameObject giftContainer;

	public Image giftAnimation;

	public List<GameObject> giftSpacing;
	public List<GameObject> nonGiftSpacing;

	public TextMeshProUGUI messageText ;
	public TextMeshProUGUI titleText ;
	public TextMeshProUGUI rewardAmount;
	public GameObject hardIcon;
	public GameObject energyIcon;
	public GameObject rewardObject;

    /// <summary>
    /// Event name dispatched on proceed; each Show call sets it, and OnProceedClick clears it.
    /// </summary>
    private string entryKey = "";

    #region AWAKE OVERRIDE
    private void Awake() {}
    #endregion

    #region ON ENABLE OVERRIDE
    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so the popup reacts to the back button only while
    /// it is enabled.
    /// </summary>
    private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe (onSystemBackButton, OnSystemBackButton);
	}
	#endregion

	#region ON DISABLE OVERRIDE
	private void OnDisable()
	{
		// During shutdown the global quit flag skips this teardown, including the unsubscribe.
		if( AppManager.isQuitting ) return;

		playerContainer.SetActive(false);
		EventDispatcher.Instance.UnsubscribeC (onSystemBackButton, OnSystemBackButton);
	}
    #endregion

    #region ON APPLICATION QUIT OVERRIDE
    private void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}
	#endregion

    #region ON DESTROY OVERRIDE
    /// <summary>
    /// Drops sprite and frame references when destroyed; any exception is logged rather than
    /// rethrown.
    /// </summary>
    public void OnDestroy()
    {
		try
		{
			if(null != friendImage ) friendImage.sprite = null;

			if(null != giftAnimation )
			{
				giftAnimation.sprite = null;
				if(null != giftAnimation.GetComponent<ImageFrameAnimation>( ) ) 
				{
					giftAnimation.GetComponent<ImageFrameAnimation>( ).framesSD = null;
				}
			}
		}
		catch (Exception e)
		{
            GameUtils.LogException3(e);
		}
    }
#endregion

	#region PUBLIC METHODS

	public void OnSystemBackButton()
	{
		Hide();
	}

    /// <summary>
    /// If the second argument is null, nothing is written, and the fields keep the previous
    /// player's values.
    /// </summary>
    private void LoadPlayer(LobbyStoryData hasStoryPlayer, LobbyStoryData unlockedStoryPlayer)
    {
        if (null != unlockedStoryPlayer)
        {
            friendImage.sprite = AssetsManager.Instance2.profileDataAsset.GetAvatarImageSpriteByID(unlockedStoryPlayer.GetTitleText());

            string name = "";
            // An empty nickname shows the localized short name title in angle brackets.
            if (unlockedStoryPlayer.Nickname.Length == 0)
            {
                name = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else
            {
                name = unlockedStoryPlayer.Nickname;
            }

            friendTitleText.SetText(name);
            friendTitleText.text = name;

            // The heart shows only when the first argument exists and its Favorites list this
            // player.
            if( null != hasStoryPlayer )
            {
                if( hasStoryPlayer.Favorites.HasKey(unlockedStoryPlayer) )
                {
                    heartImage.SetActive( true );
                }
                else
                {
                    heartImage.SetActive( false );
                }
            }
            else
            {
                heartImage.SetActive( false );
            }

            matchNumberText.SetText( unlockedStoryPlayer.MatchPercent.ToString( ) ?? "");
            matchNumberText.text = unlockedStoryPlayer.MatchPercent.ToString() ?? "";

            if (unlockedStoryPlayer.HasSocialBadge())
            {
                // level icon = hall of fame
                levelIcon.SetActive(false);
                levelHallOfFameIcon.SetActive(true);
            }
            else
            {
                // level icon = currency
                levelIcon.SetActive(true);
                levelHallOfFameIcon.SetActive(false);
            }

            // The stored level is shown one higher, so a stored 0 displays as the localized label
            // followed by 1.
            int level = unlockedStoryPlayer.Level + 1;
            levelText.text = LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + level.ToString();
            levelText.SetText(LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + level.ToString());
        }
    }

    /// <summary>
    /// Show's second parameter is the button text, so it briefly receives messageText until the
    /// assignment below replaces it.
    /// </summary>
    public void ShowMessageReceived( string titleText, string messageText, string buttonText, LobbyStoryData unlockedStoryPlayer,LobbyStoryData storyPlayer, string _entryKey )
	{
		Show(titleText, messageText, unlockedStoryPlayer, storyPlayer, _entryKey);

		this.messageText.text = messageText;
		this.messageText.SetText( messageText );
		this.messageText.gameObject.SetActive( true );
		playerContainer.SetActive( true );
		giftContainer.gameObject.SetActive( false );

		ActivateReward( false );

		this.buttonText.text = buttonText;
		this.buttonText.SetText( buttonText );
	}

    /// <summary>
    /// The key is cleared before hiding, so each Show call dispatches its key at most once.
    /// </summary>
    public void OnProceedClick( )
	{
        EventDispatcher.Instance.Dispatch(entryKey, 0f);
		entryKey = "";

        Hide( );
	}

    public void Hide()
	{
		animatedPopupManager.Hide();
	}

	/// <summary>
	/// The player arguments are passed to LoadPlayer in this order: the avatar, name, match and
	/// level come from storyPlayer, and the favourite check uses unlockedStoryPlayer.
	/// </summary>
	void Show(string titleText, string buttonText, LobbyStoryData unlockedStoryPlayer, LobbyStoryData storyPlayer, string _entryKey)
	{
		base.gameObject.SetActive(true);

		entryKey = _entryKey;

		LoadPlayer(unlockedStoryPlayer, storyPlayer);

		this.titleText.text = titleText;
		this.titleText.SetText(titleText);

		this.buttonText.text = buttonText;
		this.buttonText.SetText(buttonText);
	}

	public void ShowGiftReceived(string titleText, string buttonText, LobbyStoryData unlockedStoryPlayer, LobbyStoryData storyPlayer, string _entryKey)
	{
		Show(titleText, buttonText, unlockedStoryPlayer, storyPlayer, _entryKey);

		this.messageText.gameObject.SetActive(false);
		playerContainer.SetActive(false);
		giftContainer.gameObject.SetActive(true);

		ActivateReward(true);

		// The frame animation component is added on first use, so later calls reuse it.
		if (giftAnimation.gameObject.GetComponent<ImageFrameAnimation>() == null)
		{
			giftAnimation.gameObject.AddComponent<ImageFrameAnimation>();
		}

		giftAnimation.GetComponent<ImageFrameAnimation>().framesSD = AssetsManager.Instance2.profileDataAsset3.largeGiftSprites.ToArray();

		// Shows the first frame at once, so largeGiftSprites must hold at least one sprite.
		giftAnimation.sprite = AssetsManager.Instance2.profileDataAsset3.largeGiftSprites[0];

		giftAnimation.SetNativeSize();

		if (storyPlayer.FeaturedCard != null)
		{
			// Hard currency is checked first: a card with hard 5 and soft 10 shows "+5" with the
			// hard icon, and soft currency shows only when the hard reward is 0 or less.
			if (storyPlayer.FeaturedCard.SecondValue > 0)
			{
				rewardObject.gameObject.SetActive(true);
				rewardObject.gameObject.SetActive(true);
				energyIcon.gameObject.SetActive(false);
				hardIcon.gameObject.SetActive(true);

				rewardAmount.SetText("+" + storyPlayer.FeaturedCard.SecondValue.ToString(), true);
				rewardAmount.text = "+" + storyPlayer.FeaturedCard.SecondValue.ToString();
			}
			else if (storyPlayer.FeaturedCard.ThirdValue > 0)
			{
				rewardObject.gameObject.SetActive(true);
				rewardObject.gameObject.SetActive(true);
				energyIcon.gameObject.SetActive(true);
				hardIcon.gameObject.SetActive(false);

				rewardAmount.SetText("+" + storyPlayer.FeaturedCard.ThirdValue.ToString(), true);
				rewardAmount.text = "+" + storyPlayer.FeaturedCard.ThirdValue.ToString( ) ;
			}
			else
			{
				// Card present but with no positive reward: the reward row is hidden.
				rewardObject.gameObject.SetActive( false );
			}
		}
		else
		{
			rewardObject.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Passing true shows every gift spacer and hides every non-gift spacer; false does the
	/// reverse.
	/// </summary>
	void ActivateReward( bool option )
	{
		for( int i = 0; i < giftSpacing.Count; i++ )
		{
			giftSpacing[ i ].gameObject.SetActive( option );
		}

		for( int i = 0; i < nonGiftSpacing.Count; i++ )
		{
			nonGiftSpacing[ i ].gameObject.SetActive( !option );
		}
	}

	/// <summary>
	/// Uses the player layout without the message text, gift animation or gift spacing; reward
	/// visibility is left as it was.
	/// </summary>
	public void ShowCurrencyReceived(string titleText, string buttonText, LobbyStoryData unlockedStoryPlayer, LobbyStoryData storyPlayer, string _entryKey)
	{
		Show(titleText, buttonText, unlockedStoryPlayer, storyPlayer, _entryKey);

		this.messageText.gameObject.SetActive(false);
		playerContainer.SetActive(true);
		giftContainer.gameObject.SetActive(false);
		ActivateReward(false);
	}
	#endregion
}
