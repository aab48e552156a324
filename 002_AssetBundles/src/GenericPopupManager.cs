/*
 * Drives one reusable modal popup. Each Show method activates the object, which runs OnEnable.
 * OnEnable resets every optional part to a default layout: positive and close buttons visible, all
 * other buttons hidden, and rewards, stars and badges off. The Show method then reveals what its
 * variant needs. Callers chain the SetOnClickListener methods to attach actions, and every button
 * also closes the popup through Hide. Reward amounts are kept in fields, and stars, discount
 * badges and close-button hiding are kept as flags, so they survive that reset. OnDisable then
 * clears actions, listeners, font overrides, rewards and the avatar animation, so the next show
 * starts clean.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class GenericPopupManager : MonoBehaviour
{
    /// <summary>
    /// The positive and close buttons are shown by default on every enable. The negative button and
    /// the three optional buttons start hidden and are revealed only by the Show variants that use
    /// them.
    /// </summary>
    [SerializeField] public Button buttonClose;
    [SerializeField] public Button buttonNegative;
    [SerializeField] public Button buttonPositive;

    public Button buttonOptional1;
    public Button buttonOptional2;
    public Button buttonOptional3;

    [SerializeField] public TextMeshProUGUI textBody;
    [SerializeField] public TextMeshProUGUI textTitle;
    [SerializeField] public TextMeshProUGUI textButtonPositive;
    [SerializeField] public TextMeshProUGUI textButtonNegative;

    public TextMeshProUGUI textButtonOptional1;
    public TextMeshProUGUI textButtonOptional2;
    public TextMeshProUGUI textButtonOptional3;

    public GameObject imageDiamonds;
    public TextMeshProUGUI textDiamonds;
    public GameObject imageEnergy;
    public TextMeshProUGUI textEnergy;
    public GameObject imageStarsDecor;
    public StarRatingSelector stars;
    public GameObject starsSpacing;

    public GameObject avatarObject;
    public Image avatarImageThumb;
    /// <summary>
    /// These objects are switched on and off together with avatarObject, so any extra layout around
    /// the avatar appears only while an avatar is shown.
    /// </summary>
    public System.Collections.Generic.List<GameObject> avatarImageSpacing;

    /// <summary>
    /// Reward amounts remembered across OnEnable's reset. The value -1 means "none": OnEnable
    /// re-shows a reward only when its amount is 0 or more.
    /// </summary>
    private int showDiamonds = -1;
    private int showEnergy = -1;
    /// <summary>
    /// Overwritten in Awake with the body text's size from the scene. OnDisable restores that size,
    /// which undoes any SetFontSize call.
    /// </summary>
    private int textFontSizeBody = 28;
    private int textFontSizeMaxButton = 42;
    /// <summary>
    /// The value -1 means no override is active. OnDisable restores the button maximum to
    /// textFontSizeMaxButton only while this is 0 or more.
    /// </summary>
    private int textFontSizeMaxButtonOverride = -1;

    public GameObject discountObjectButtonPositive;
    public GameObject discountObjectButtonNegative;
    public TextMeshProUGUI discountTextButtonPositive;
    public TextMeshProUGUI discountTextButtonNegative;

    /// <summary>
    /// Event name on the EventDispatcher that the popup subscribes to while enabled. The name is
    /// shared as a constant so other code can dispatch it.
    /// </summary>
    public const string onSystemBackButton = "OnSystemBackButton";
    public const string onGenericPopupManagerHide = "OnGenericPopupManagerHide";

    /// <summary>
    /// Caller actions are kept here rather than added straight to the buttons. Each button gets a
    /// fixed handler that calls the current action, and OnDisable sets them all to null.
    /// </summary>
    UnityEngine.Events.UnityAction actionButtonPositive;
    UnityEngine.Events.UnityAction actionButtonNegative;
    UnityEngine.Events.UnityAction actionButtonClose;
    UnityEngine.Events.UnityAction actionButtonOptional1;
    UnityEngine.Events.UnityAction actionButtonOptional2;
    UnityEngine.Events.UnityAction actionButtonOptional3;

    /// <summary>
    /// Deferred requests applied once by the next Update while the popup is active. Setting them
    /// before a Show call still works, because OnEnable's reset has already run by then. A flag set
    /// while the popup stays hidden remains pending until it is next active.
    /// </summary>
    bool displayStars = false;
    bool displayDiscount = false;
    bool hideCloseButton = false;

    /// <summary>
    /// Sets both reward fields, then shows both rewards at once. See ShowDiamonds for how each
    /// amount is formatted.
    /// </summary>
    public void ShowDiamondsAndEnergy(int diams, int energy)
    {
        showDiamonds = diams;
        showEnergy = energy;
        ShowDiamonds(diams);
        ShowEnergy(energy);
    }

    /// <summary>
    /// Every call adds another copy of the handler to the button. Repeated calls on one showing
    /// therefore run the action several times, until OnDisable removes all listeners.
    /// </summary>
    public GenericPopupManager SetOnClickListenerButtonOptional3(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonOptional3 = buttonAction;

        if (null != buttonOptional3)
        {
            AddListenerBeforeHide(buttonOptional3, ActionButtonOptional3Handler);
        }

        return this;
    }

    public GenericPopupManager SetOnClickListenerButtonOptional2(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonOptional2 = buttonAction;

        if (null != buttonOptional2)
        {
            AddListenerBeforeHide(buttonOptional2, ActionButtonOptional2Handler);
        }

        return this;
    }

    public GenericPopupManager SetOnClickListenerButtonOptional1(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonOptional1 = buttonAction;

        if (null != buttonOptional1)
        {
            AddListenerBeforeHide(buttonOptional1, ActionButtonOptional1Handler);
        }

        return this;
    }

    /// <summary>
    /// Sets the maximum font size for all buttons in this popup. Makes one size fit all.
    /// </summary>
    /// <param name="size">Size.</param>
    public void SetMaxButtonsTextsSize(int size)
    {
        // store
        textFontSizeMaxButtonOverride = size;  // so it can be restored later

        // affect current components
        if ((null != textButtonPositive) && (0 <= textFontSizeMaxButtonOverride))
        {
            textButtonPositive.fontSizeMax = textFontSizeMaxButtonOverride;
        }
        if ((null != textButtonNegative) && (0 <= textFontSizeMaxButtonOverride))
        {
            textButtonNegative.fontSizeMax = textFontSizeMaxButtonOverride;
        }
    }

    /// <summary>
    /// The new size lasts only until OnDisable puts back the size recorded in Awake.
    /// </summary>
    public void SetFontSize(int size)
    {
        if (null != textBody)
        {
            textBody.fontSize = size;
        }
    }

    /// <summary>
    /// Click order follows registration order, except that the Hide listener added in OnEnable is
    /// kept after this handler.
    /// </summary>
    public GenericPopupManager SetOnClickListenerButtonPositive(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonPositive = buttonAction;

        if (null != buttonPositive)
        {
            AddListenerBeforeHide(buttonPositive, ActionButtonPositiveHandler);
        }

        return this;
    }

    /// <summary>
    /// Stores the amount so OnEnable can re-apply it, then shows the icon, its parent container and
    /// the text. Positive amounts get a plus sign: 5 shows "+5", 0 shows "0", -3 shows "-3". A
    /// negative amount shown before activation is lost, because OnEnable only re-applies amounts of
    /// 0 or more.
    /// </summary>
    public void ShowDiamonds(int diams)
    {
        showDiamonds = diams;

        if (null != imageDiamonds)
        {
            // The parent has to be switched on as well, because Awake and OnEnable turn it off
            // together with the diamond icon.
            imageDiamonds.transform.parent.gameObject.SetActive(true);

            imageDiamonds.SetActive(true);
        }

        if (null != textDiamonds)
        {
            textDiamonds.gameObject.SetActive(true);
            if (diams > 0)
            {
                textDiamonds.SetText("+" + diams.ToString());
            }else{
                textDiamonds.SetText(diams.ToString());
            }
           
        }
    }

    /// <summary>Shows the reward amount as ShowDiamonds does, for a popup built in one chained call.</summary>
    public GenericPopupManager SetRewardAmount(int amount)
    {
        ShowDiamonds(amount);
        return this;
    }

    public void ShowEnergy(int energy)
    {
        showEnergy = energy;

        if (null != imageEnergy)
        {
            // Activates the energy icon's parent. Awake and OnEnable never switch this parent off,
            // only the icon itself.
            imageEnergy.transform.parent.gameObject.SetActive(true);

            imageEnergy.SetActive(true);
        }

        if (null != textEnergy)
        {
            textEnergy.gameObject.SetActive(true);
            if (energy > 0)
            {
                textEnergy.SetText("+" + energy.ToString());
            }else{

                textEnergy.SetText(energy.ToString());
            }  
        }
    }

    /// <summary>
    /// The close button also keeps the Hide listener from OnEnable, so the popup closes whether or
    /// not an action is given.
    /// </summary>
    public GenericPopupManager SetOnClickListenerButtonClose(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonClose = buttonAction;

        if (null != buttonClose)
        { 
            AddListenerBeforeHide(buttonClose, ActionButtonCloseHandler);
        }

        return this;
    }

    public GenericPopupManager SetOnClickListenerButtonNegative(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonNegative = buttonAction;

        if (null != buttonNegative)
        {
            AddListenerBeforeHide(buttonNegative, ActionButtonNegativeHandler);
        }

        return this;
    }
  
    /// <summary>
    /// The close button fires the negative action instead of actionButtonClose, so dismissing the
    /// popup counts the same as declining.
    /// </summary>
    public GenericPopupManager SetOnClickListenerButtonNegativeAndClose(UnityEngine.Events.UnityAction buttonAction)
    {
        actionButtonNegative = buttonAction;

        if (null != buttonNegative)
        {
            AddListenerBeforeHide(buttonNegative, ActionButtonNegativeHandler);
        }

        if (null != buttonClose)
        {
            AddListenerBeforeHide(buttonClose, ActionButtonNegativeHandler);
        }

        return this;
    }

    /// <summary>
    /// Hides the optional decorations before the first frame. Awake also records the body font size
    /// from the scene as the default that OnDisable restores.
    /// </summary>
    void Awake()
    {
        if (null != imageStarsDecor)
        {
            imageStarsDecor.SetActive(false);
        }

        if (null != starsSpacing)
        {
            starsSpacing.SetActive(false);
        }

        if (null != stars)
        {
            stars.gameObject.SetActive(false);
        }

        if (null != imageDiamonds)
        {
            imageDiamonds.SetActive(false);
            imageDiamonds.transform.parent.gameObject.SetActive(false);
        }
        if (null != imageEnergy)
        {
            imageEnergy.SetActive(false);
        }
        if (null != textDiamonds)
        {
            textDiamonds.gameObject.SetActive(false);
        }
        if (null != textEnergy)
        {
            textEnergy.gameObject.SetActive(false);
        }

        if (null != textBody)
        {
            textFontSizeBody = (int)textBody.fontSize;
        }

        if (null != avatarObject)
        {
            avatarObject.SetActive(false);
            if (null != avatarImageSpacing)
            {
                for (int i = 0; i < avatarImageSpacing.Count; ++i)
                {
                    avatarImageSpacing[i].SetActive(false);
                }
            }
        }

        if (null != discountObjectButtonPositive)
        {
            discountObjectButtonPositive.SetActive(false);
        }

        if (null != discountObjectButtonNegative)
        {
            discountObjectButtonNegative.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every SetActive(true), including the one inside each Show method, so everything set
    /// up here is the base layout that Show methods build on.
    /// </summary>
    void OnEnable()
    {
        // A shared flag that other code can read while the popup is open. OnDisable clears it.
        StoryInterfaceHeaderManager.modalDialogActive = true;
        if (null != imageStarsDecor)
        {
            imageStarsDecor.SetActive(false);
        }

        if (null != starsSpacing)
        {
            starsSpacing.SetActive(false);
        }

        if (null != stars)
        {
            stars.gameObject.SetActive(false);
        }

        if (null != imageDiamonds)
        {
            imageDiamonds.SetActive(false);
            imageDiamonds.transform.parent.gameObject.SetActive(false);
        }
        if (null != imageEnergy)
        {
            imageEnergy.SetActive(false);
        }
        if (null != textDiamonds)
        {
            textDiamonds.gameObject.SetActive(false);
        }
        if (null != textEnergy)
        {
            textEnergy.gameObject.SetActive(false);
        }

        if (null != buttonPositive)
        {
            buttonPositive.gameObject.SetActive(true);

            // Every button closes the popup, on top of any caller action. These Hide listeners are
            // removed in OnDisable and added again on the next enable, so they never pile up.
            buttonPositive.onClick.AddListener(Hide);
        }

        if (null != buttonNegative)
        {
            buttonNegative.gameObject.SetActive(false);

            buttonNegative.onClick.AddListener(Hide);
        }

        if (null != buttonOptional1)
        {
            buttonOptional1.gameObject.SetActive(false);

            buttonOptional1.onClick.AddListener(Hide);
        }

        if (null != buttonOptional2)
        {
            buttonOptional2.gameObject.SetActive(false);

            buttonOptional2.onClick.AddListener(Hide);
        }

        if (null != buttonOptional3)
        {
            buttonOptional3.gameObject.SetActive(false);

            buttonOptional3.onClick.AddListener(Hide);
        }

        if (null != buttonClose)
        {
            buttonClose.gameObject.SetActive(true);

            buttonClose.onClick.AddListener(Hide);
        }

        if (null != discountObjectButtonPositive)
        {
            discountObjectButtonPositive.SetActive(false);
        }

        if (null != discountObjectButtonNegative)
        {
            discountObjectButtonNegative.SetActive(false);
        }

        // Re-applies rewards that were set before the popup was shown, since the lines above have
        // just hidden them.
        if ( showDiamonds >= 0 )
        {
            ShowDiamonds( showDiamonds );
        }

        if ( showEnergy >= 0 )
        {
            ShowEnergy( showEnergy );
        }

        // Paired with the unsubscribe at the end of OnDisable, so the back button closes the popup
        // only while it is enabled.
        EventDispatcher.Instance.Subscribe(onSystemBackButton, OnSystemBackButton);  
    }

    /// <summary>
    /// Takes back everything a single showing may have set, so the same instance can be reused for
    /// a different dialog.
    /// </summary>
    private void OnDisable()
    {
        StoryInterfaceHeaderManager.modalDialogActive = false;
        if ( null != avatarObject )
        {
            DestroyAvatarIfNotNull();

            avatarObject.SetActive( false );

            if ( null != avatarImageSpacing )
            {
                for ( int i = 0; i < avatarImageSpacing.Count; ++i )
                {
                    avatarImageSpacing[i].SetActive(false);
                }
            }
        }

        // Both amounts go back to the "none" sentinel, so old rewards do not reappear on the next
        // OnEnable.
        showDiamonds = showEnergy = -1;
    
        actionButtonPositive = null;
        actionButtonNegative = null;
        actionButtonClose = null;
        actionButtonOptional1 = null;
        actionButtonOptional2 = null;
        actionButtonOptional3 = null;

        if (null != buttonPositive)
        {
            buttonPositive.onClick.RemoveAllListeners();
        }

        if (null != buttonNegative) 
        { 
            buttonNegative.onClick.RemoveAllListeners();
        }

        if (null != buttonOptional1) 
        { 
            buttonOptional1.onClick.RemoveAllListeners();
        }

        if (null != buttonOptional2) 
        { 
            buttonOptional2.onClick.RemoveAllListeners();
        }

        if (null != buttonOptional3) 
        { 
            buttonOptional3.onClick.RemoveAllListeners();
        }

        if (null != buttonClose)
        {
            buttonClose.onClick.RemoveAllListeners();
        }

        if (null != textBody)
        {
            // This runs before the quitting check, so the body size is restored even while the app
            // is shutting down.
            textBody.fontSize = textFontSizeBody;
        }

        // abort if the app is being quit
        if ( AppManager.isQuitting )
        {
            return; // do not reset any changes because we are closing down everything
        }

        if (null != textButtonPositive && 0 <= textFontSizeMaxButtonOverride)
        {
            // Restores the fixed default of 42, not any size the button had before the override.
            textButtonPositive.fontSizeMax = textFontSizeMaxButton;
        }

        if (null != textButtonNegative && 0 <= textFontSizeMaxButtonOverride)
        {
            textButtonNegative.fontSizeMax = textFontSizeMaxButton;
        }

        textFontSizeMaxButtonOverride = -1; // reset so next time something else can be applied. This is wanted behaviour.

        EventDispatcher.Instance.UnsubscribeC(onSystemBackButton, OnSystemBackButton);
    }

    private void OnDestroy()
    {
        DestroyAvatarIfNotNull();
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    /// <summary>
    /// The request is deferred to Update, so calling it before or after a Show method both work.
    /// </summary>
    public GenericPopupManager ShowStars()
    {
        displayStars = true;
        return this;
    }

    /// <summary>
    /// Deferred like ShowStars. A direct call to _HideCloseButton made before Show would be undone
    /// by OnEnable, which shows the close button again.
    /// </summary>
    public void HideCloseButton()
    {
        hideCloseButton = true;
    }

    /// <summary>
    /// Writes the text only for a badge whose discount is above 0, for example 20 gives "-20%".
    /// Update still activates both badge objects. So SetDiscountValues(20, 0) shows the negative
    /// badge with whatever text it already had.
    /// </summary>
    public GenericPopupManager SetDiscountValues(int discountPositive, int discountNegative)
    {
        displayDiscount = true;
        if (null != discountObjectButtonPositive && null != discountTextButtonPositive && discountPositive > 0)
        {
            discountTextButtonPositive.text = "-" + discountPositive + "%";
            discountTextButtonPositive.SetText("-" + discountPositive + "%");
        }

        if (null != discountObjectButtonNegative && null != discountTextButtonNegative && discountNegative > 0)
        {
            discountTextButtonNegative.text = "-" + discountNegative + "%";
            discountTextButtonNegative.SetText("-" + discountNegative + "%");
        }

        return this;
    }

    /// <summary>
    /// Each flag is cleared before it is applied, so every request takes effect exactly once per
    /// call of its setter.
    /// </summary>
    public void Update()
    {
        if ( this.gameObject.activeSelf )
        {
            if ( displayStars )
            {
                displayStars = false;
                _ShowStars();
            }

            if ( displayDiscount )
            {
                displayDiscount = false;
                if (null != discountObjectButtonPositive)
                {
                    discountObjectButtonPositive.SetActive(true);
                }
                if (null != discountObjectButtonNegative)
                {
                    discountObjectButtonNegative.SetActive(true);
                }
            }

            if (hideCloseButton)
            {
                hideCloseButton = false;
                _HideCloseButton();
            }
        }
    }

    /// <summary>
    /// Does nothing unless the avatar objects exist, the live theme assets are loaded and the theme
    /// id is found. Nothing signals that it did nothing.
    /// </summary>
    public GenericPopupManager ShowLiveAvatar( int profileThemeId )
    {
        // show it
        if ( null != avatarObject && null != avatarImageThumb && AssetsManager.Instance2.liveProfileThemesAssets.Count > 0 && null != AssetLookup.FindLiveProfileTheme( profileThemeId ) )
        {
            avatarObject.SetActive( true );
            if ( null != avatarImageSpacing )
            {
                for ( int i = 0; i < avatarImageSpacing.Count; ++i )
                {
                    avatarImageSpacing[i].SetActive(true);
                }
            }
            // An ImageFrameAnimation left from an earlier showing is reused and given the new
            // theme's frames and timing. Normally OnDisable has already destroyed it, so a new one
            // is added each time.
            if (null == avatarImageThumb.GetComponent<ImageFrameAnimation>())
            {
                ImageFrameAnimation animation = avatarImageThumb.gameObject.AddComponent<ImageFrameAnimation>();
                animation.framesSD = AssetLookup.FindLiveProfileTheme( profileThemeId ).frames.ToArray();
                animation.pauseTime = AssetLookup.FindLiveProfileTheme( profileThemeId ).pauseTime;
                animation.pauseFrame = AssetLookup.FindLiveProfileTheme( profileThemeId ).pauseFrame;
                animation.frameChangeInterval = AssetLookup.FindLiveProfileTheme( profileThemeId ).frameChangeInterval;
                animation.reverseDirection = AssetLookup.FindLiveProfileTheme( profileThemeId ).reverseDirection;
            }
            else
            {
                avatarImageThumb.GetComponent<ImageFrameAnimation>().framesSD = AssetLookup.FindLiveProfileTheme( profileThemeId ).frames.ToArray();
                avatarImageThumb.GetComponent<ImageFrameAnimation>().pauseTime = AssetLookup.FindLiveProfileTheme( profileThemeId ).pauseTime;
                avatarImageThumb.GetComponent<ImageFrameAnimation>().pauseFrame = AssetLookup.FindLiveProfileTheme( profileThemeId ).pauseFrame;
                avatarImageThumb.GetComponent<ImageFrameAnimation>().frameChangeInterval = AssetLookup.FindLiveProfileTheme( profileThemeId ).frameChangeInterval;
                avatarImageThumb.GetComponent<ImageFrameAnimation>().reverseDirection = AssetLookup.FindLiveProfileTheme( profileThemeId ).reverseDirection;
            }
        }

        return this;
    }

    /// <summary>
    /// Called only from Update, after OnEnable has hidden these same objects.
    /// </summary>
    void _ShowStars()
    {
        if (null != imageStarsDecor)
        {
            imageStarsDecor.SetActive(true);
        }

        if (null != starsSpacing)
        {
            starsSpacing.SetActive(true);
        }

        if (null != stars)
        {
            stars.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Acts at once, unlike HideCloseButton, so calling it before the popup is enabled has no
    /// lasting effect.
    /// </summary>
    public void _HideCloseButton()
    {
        if (null != buttonClose)
        {
            buttonClose.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Announces the close on the EventDispatcher and then deactivates. The deactivation runs
    /// OnDisable, which clears all actions and listeners.
    /// </summary>
    public void Hide()
    {        
        EventDispatcher.Instance.Dispatch( onGenericPopupManagerHide, 0.0f );
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes without dispatching onGenericPopupManagerHide. OnDisable still runs and resets the
    /// popup.
    /// </summary>
    public void HideSilent()
    {
        this.gameObject.SetActive(false);
    }

    public void OnSystemBackButton()
    {
        Hide();
    }

    /// <summary>
    /// OnEnable runs inside SetActive and turns the positive and close buttons on, so they are
    /// switched off again afterwards. This leaves a popup with no buttons, which the back button or
    /// Hide/HideSilent can still close.
    /// </summary>
    public void ShowNoButtons(string title, string body)
    {
        this.gameObject.SetActive(true);
        textBody.SetText(body);
        textTitle.SetText(title);

        if (null != buttonPositive)
        { 
            buttonPositive.gameObject.SetActive(false);
        }

        if (null != buttonClose)
        {
            buttonClose.gameObject.SetActive(false);
        }
    }


	/// <summary>
	/// The positive and close buttons come from OnEnable's defaults, so only the negative button
	/// needs switching on here.
	/// </summary>
	public void ShowTwoButtons(string title, string body, string textPositive, string textNegative )
    {
        this.gameObject.SetActive( true );
	    buttonNegative.gameObject.SetActive( true );
		textBody.SetText( body );
		textTitle.SetText( title );
        textButtonPositive.SetText( textPositive );
        textButtonNegative.SetText( textNegative );
    }

    /// <summary>
    /// The two extra labels go to the optional buttons, not the negative one. The negative button
    /// stays hidden, so only positive and optional actions apply.
    /// </summary>
    public void ShowThreeButtons(string title, string body, string textPositive, string textNegative1, string textNegative2 )
    {
        this.gameObject.SetActive( true );
        buttonOptional1.gameObject.SetActive(true);
        buttonOptional2.gameObject.SetActive(true);
        textBody.SetText( body );
        textTitle.SetText( title );
        textButtonPositive.SetText( textPositive );
        textButtonOptional1.SetText( textNegative1 );
        textButtonOptional2.SetText( textNegative2 );
    }

    public void ShowFourButtons(string title, string body, string textPositive, string textNegative1, string textNegative2, string textNegative3 )
    {
        this.gameObject.SetActive( true );
        buttonOptional1.gameObject.SetActive(true);
        buttonOptional2.gameObject.SetActive(true);
        buttonOptional3.gameObject.SetActive(true);
        textBody.SetText( body );
        textTitle.SetText( title );
        textButtonPositive.SetText( textPositive );
        textButtonOptional1.SetText( textNegative1 );
        textButtonOptional2.SetText( textNegative2 );
        textButtonOptional3.SetText( textNegative3 );
    }

    /// <summary>
    /// Relies entirely on OnEnable's default layout: the positive and close buttons are visible and
    /// nothing else is.
    /// </summary>
    public void ShowOneButton(string title, string body, string textPositive)
    {
        this.gameObject.SetActive(true);
        textBody.SetText(body);
        textTitle.SetText(title);
        textButtonPositive.SetText(textPositive);
    }

    
    /// <summary>
    /// Looks up the action at click time, so a listener added before the action changes still calls
    /// the newest one. After OnDisable has set the action to null it does nothing.
    /// </summary>
    void ActionButtonPositiveHandler()
    {
        if (null != actionButtonPositive)
        {
            actionButtonPositive();
        }
    }
    void ActionButtonNegativeHandler()
    {
        if (null != actionButtonNegative)
        {
            actionButtonNegative();
        }
    }
    void ActionButtonCloseHandler()
    {
        if (null != actionButtonClose)
        {
            actionButtonClose();
        }
    }
    void ActionButtonOptional1Handler()
    {
        if (null != actionButtonOptional1)
        {
            actionButtonOptional1();
        }
    }
    void ActionButtonOptional2Handler()
    {
        if (null != actionButtonOptional2)
        {
            actionButtonOptional2();
        }
    }
    void ActionButtonOptional3Handler()
    {
        if (null != actionButtonOptional3)
        {
            actionButtonOptional3();
        }
    }

    private void AddListenerBeforeHide(Button button, UnityEngine.Events.UnityAction handler)
    {
        button.onClick.AddListener(handler);
        if (isActiveAndEnabled)
        {
            // Keeps Hide last, so the action runs before OnDisable clears it.
            button.onClick.RemoveListener(Hide);
            button.onClick.AddListener(Hide);
        }
    }

    /// <summary>
    /// Clears the displayed frame and removes the animation component, so a later ShowLiveAvatar
    /// starts from an empty image. Called on both disable and destroy.
    /// </summary>
    void DestroyAvatarIfNotNull()
    {
        if (null != avatarImageThumb)
        {
            avatarImageThumb.GetComponent<Image>().sprite = null;
            ImageFrameAnimation animation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
            if (null != animation)
            {
                Destroy(animation);
            }
        }
    }
}
