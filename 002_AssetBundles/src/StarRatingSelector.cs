/*
 * Drives five star images and five matching highlight objects from a shared sprite list, and keeps
 * the chosen rating in a static field that every instance shares. Each public rating method writes
 * a number into lastRating, switches one highlight object on or off, and gives each star either
 * starSprites[0] or starSprites[1]. When the object is deactivated, Unity calls OnDisable, which
 * hides all highlights and puts every star on starSprites[0]. When the object is activated again,
 * OnEnable either replays the stored rating through one of five basic methods or sets it to zero,
 * depending on a static flag that callers must set before activation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// None of the ten image fields is null-checked, so all of them must be assigned in the Inspector
/// before any rating method, OnEnable or OnDisable runs.
/// </summary>
public class StarRatingSelector : MonoBehaviour
{
    /// <summary>
    /// Static, so one value outlives any single instance and is shared by all of them. The methods
    /// below write values from 0 to 8, but OnEnable redraws only 1 to 5.
    /// </summary>
    public static int lastRating;
    /// <summary>
    /// Only the sprite property of these star images is ever changed.
    /// </summary>
    public Image star1;
    public Image star2;
    public Image star3;
    public Image star4;
    public Image star5;
    /// <summary>
    /// Highlights are shown and hidden through their GameObject's active state, so anything else on
    /// that GameObject appears and disappears with them.
    /// </summary>
    public Image star1anim;
    public Image star2anim;
    public Image star3anim;
    public Image star4anim;
    public Image star5anim;

    /// <summary>
    /// Only indices 0 and 1 are read, so the list needs at least two entries or every method throws
    /// ArgumentOutOfRangeException. Below, "sprite 0" is the one OnDisable gives every star, and
    /// "sprite 1" is the one SelectFiveStars gives every star.
    /// </summary>
    public List<Sprite> starSprites;
    /// <summary>
    /// Static and false by default, so unless a caller turns it on, every OnEnable resets
    /// lastRating to 0. Five static setters below all write this one flag.
    /// </summary>
    static bool IS_REMEMBER_LAST_RATING;

    /// <summary>
    /// Records 6 and shows star2anim; stars 2, 4 and 5 get sprite 1. OnEnable has no case for 6, so
    /// on reopening this value is kept but nothing is drawn for it.
    /// </summary>
    public void SelectRatingSix()
    {
        lastRating = 6;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 7 and hides star3anim, leaving the other highlights as they were; stars 2, 3 and 5
    /// get sprite 1.
    /// </summary>
    public void SelectRatingSeven()
    {
        lastRating = 7;
        star3anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Runs whenever the component or its GameObject is deactivated. It resets only the visuals and
    /// leaves lastRating untouched, which is what lets OnEnable redraw the rating later.
    /// </summary>
    void OnDisable()
    {
        // All five highlights must be hidden here because each rating method switches only one of
        // them. For example, SelectOneStar followed by SelectTwoStars leaves both star1anim and
        // star2anim active.
        star1anim.gameObject.SetActive(false);
        star2anim.gameObject.SetActive(false);
        star3anim.gameObject.SetActive(false);
        star4anim.gameObject.SetActive(false);
        star5anim.gameObject.SetActive(false);

        // Every star goes back to sprite 0, the state that each restore in OnEnable starts from.
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Static, so no instance is needed. It zeroes the stored rating without touching any image, so
    /// a screen that is already showing stars keeps showing them.
    /// </summary>
    public static void ClearLastRating()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Records 1 and hides star1anim; stars 2 and 3 get sprite 1.
    /// </summary>
    public void SelectRatingOneAlt()
    {
        lastRating = 1;
        star1anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Runs each time the object becomes active, after OnDisable has cleared the visuals on an
    /// earlier close. For example, with remembering on and lastRating 3, SelectThreeStars gives
    /// stars 1 to 3 sprite 1, shows star3anim and writes 3 back.
    /// </summary>
    void OnEnable()
    {
        // When the flag is off, the else branch zeroes the stored rating, so a rating from an
        // earlier opening is dropped.
        if (IS_REMEMBER_LAST_RATING)
        {
            // Only 1 to 5 match. The values 0, 6, 7 and 8 fall through with no call, so the stars
            // stay on sprite 0 and the stored value is left as it is.
            if (lastRating == 1)
                SelectOneStar();
            else if (lastRating == 2)
                SelectTwoStars();
            else if (lastRating == 3)
                SelectThreeStars();
            else if (lastRating == 4)
                SelectFourStars();
            else if (lastRating == 5)
                SelectFiveStars();
            return;
        }
        else
            lastRating = 0;
    }

    /// <summary>
    /// Records 5, shows star5anim and gives all five stars sprite 1; OnEnable uses this method for
    /// a stored 5.
    /// </summary>
    public void SelectFiveStars()
    {
        lastRating = 5;
        star5anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Stores 0 while still drawing a pattern: star1anim is on, and stars 1 and 5 get sprite 1.
    /// OnEnable redraws nothing for 0, so this pattern does not come back on reopening.
    /// </summary>
    public void ResetToZeroWithStarOne()
    {
        lastRating = 0;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 3, shows star3anim and gives stars 1 to 3 sprite 1; OnEnable uses this method for a
    /// stored 3.
    /// </summary>
    public void SelectThreeStars()
    {
        lastRating = 3;
        star3anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 1, hides star2anim and gives only star 4 sprite 1. On a remembered reopening, 1 is
    /// redrawn through SelectOneStar, so star 1 gets sprite 1 instead.
    /// </summary>
    public void SelectRatingOneNoTwo()
    {
        lastRating = 1;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 8 and hides star3anim; every star except the third gets sprite 1.
    /// </summary>
    public void SelectRatingEight()
    {
        lastRating = 8;
        star3anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Stores 0 and hides star1anim; every star except the third gets sprite 1.
    /// </summary>
    public void ClearRatingKeepPattern()
    {
        lastRating = 0;
        star1anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 1 and shows star1anim; stars 1, 4 and 5 get sprite 1.
    /// </summary>
    public void SelectOneStarAlt()
    {
        lastRating = 1;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Static; stores 1 without drawing. With remembering on, the next OnEnable draws it through
    /// SelectOneStar.
    /// </summary>
    public static void SetLastRatingToOne()
    {
        lastRating = 1;
    }

    /// <summary>
    /// Records 4, shows star4anim and gives stars 1 to 4 sprite 1; OnEnable uses this method for a
    /// stored 4.
    /// </summary>
    public void SelectFourStars()
    {
        lastRating = 4;
        star4anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 3 and hides star2anim; stars 4 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingThreeNoTwo()
    {
        lastRating = 3;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 8 and hides star2anim, with the same sprites as SelectRatingEight.
    /// </summary>
    public void SelectRatingEightAlt()
    {
        lastRating = 8;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 1 and shows star3anim; stars 1, 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingOneThree()
    {
        lastRating = 1;
        star3anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 5 and shows star3anim; only star 1 gets sprite 1. A stored 5 is later redrawn
    /// through SelectFiveStars, which fills all five stars.
    /// </summary>
    public void SelectRatingFiveAlt()
    {
        lastRating = 5;
        star3anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 1, shows star1anim and gives only star 1 sprite 1; OnEnable uses this method for a
    /// stored 1.
    /// </summary>
    public void SelectOneStar()
    {
        lastRating = 1;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 2 and hides star4anim; stars 1 and 4 get sprite 1.
    /// </summary>
    public void SelectRatingTwoNoFour()
    {
        lastRating = 2;
        star4anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 1 and shows star2anim; stars 3 and 4 get sprite 1.
    /// </summary>
    public void SelectRatingOneTwo()
    {
        lastRating = 1;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// The new value has no effect until the next OnEnable; whichever of the five flag setters runs
    /// last decides what that call does.
    /// </summary>
    public static void SetRememberRating(bool rememberLastRating)
    {
        IS_REMEMBER_LAST_RATING = rememberLastRating;
    }

    /// <summary>
    /// Records 1 and hides star1anim; only star 2 gets sprite 1, the same result as
    /// SelectRatingOneClean.
    /// </summary>
    public void SelectRatingOneOff()
    {
        lastRating = 1;
        star1anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Writes the same flag as SetRememberRating.
    /// </summary>
    public static void SetRatingMemoryB(bool rememberLastRating)
    {
        IS_REMEMBER_LAST_RATING = rememberLastRating;
    }

    /// <summary>
    /// Records 6 and shows star2anim; stars 2 and 3 get sprite 1.
    /// </summary>
    public void SelectRatingSixTwo()
    {
        lastRating = 6;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 6 and shows star4anim; only star 1 gets sprite 1.
    /// </summary>
    public void SelectRatingSixFour()
    {
        lastRating = 6;
        star4anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Static; has the same effect as SetLastRatingToOne.
    /// </summary>
    public static void SetRatingOneDirect()
    {
        lastRating = 1;
    }

    /// <summary>
    /// Stores 0 and shows star1anim; stars 4 and 5 get sprite 1. OnEnable ignores 0, so this is not
    /// restored.
    /// </summary>
    public void SelectNoneWithStarOne()
    {
        lastRating = 0;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Writes the same flag as SetRememberRating.
    /// </summary>
    public static void RememberLastRating(bool rememberLastRating)
    {
        IS_REMEMBER_LAST_RATING = rememberLastRating;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Records 1 and hides star1anim; only star 2 gets sprite 1.
    /// </summary>
    public void SelectRatingOneClean()
    {
        lastRating = 1;
        star1anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 3 and hides star4anim; stars 2, 4 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingThreeFour()
    {
        lastRating = 3;
        star4anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Stores 0 and shows star2anim; stars 1, 2 and 4 get sprite 1.
    /// </summary>
    public void SelectNoneWithStarTwo()
    {
        lastRating = 0;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 3 and hides star3anim; every star except the first gets sprite 1.
    /// </summary>
    public void SelectRatingThreeThree()
    {
        lastRating = 3;
        star3anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Static; zeroes the stored rating without redrawing, like ClearLastRating.
    /// </summary>
    public static void ResetRatingToZero()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Records 8 and shows star2anim; only star 1 gets sprite 1.
    /// </summary>
    public void SelectRatingEightTwo()
    {
        lastRating = 8;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 2 and hides star5anim; stars 1, 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingTwoNoFive()
    {
        lastRating = 2;
        star5anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 7 and hides star2anim; every star except the fourth gets sprite 1.
    /// </summary>
    public void SelectRatingSevenTwo()
    {
        lastRating = 7;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Stores 0 and shows star2anim; stars 1 to 3 get sprite 1.
    /// </summary>
    public void SelectNoneWithStarTwoAlt()
    {
        lastRating = 0;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 5 and shows star4anim; stars 1 and 4 get sprite 1.
    /// </summary>
    public void SelectRatingFiveFour()
    {
        lastRating = 5;
        star4anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Static; stores 1 without drawing.
    /// </summary>
    public static void SetRatingOneStatic()
    {
        lastRating = 1;
    }

    /// <summary>
    /// Static; stores 0 without drawing.
    /// </summary>
    public static void ClearRatingStatic()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Writes the same flag as SetRememberRating.
    /// </summary>
    public static void SetRatingMemoryC(bool rememberLastRating)
    {
        IS_REMEMBER_LAST_RATING = rememberLastRating;
    }

    /// <summary>
    /// Static; has the same effect as ClearRatingStatic.
    /// </summary>
    public static void ClearRatingStaticB()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Stores 0 and shows star1anim; stars 3 and 4 get sprite 1.
    /// </summary>
    public void SelectNoneWithStarOneAlt()
    {
        lastRating = 0;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 4 and hides star4anim; only star 5 gets sprite 1. A remembered reopening redraws 4
    /// through SelectFourStars instead.
    /// </summary>
    public void SelectRatingFourNoFour()
    {
        lastRating = 4;
        star4anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Writes the same flag as SetRememberRating.
    /// </summary>
    public static void SetRatingMemoryD(bool rememberLastRating)
    {
        IS_REMEMBER_LAST_RATING = rememberLastRating;
    }

    /// <summary>
    /// Static and touches no image: it only zeroes the stored rating, so the stars keep whatever
    /// sprites they have.
    /// </summary>
    public static void SelectNoStars()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Records 3 and hides star3anim; only star 2 gets sprite 1.
    /// </summary>
    public void SelectRatingThreeAlt()
    {
        lastRating = 3;
        star3anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 5 and shows star5anim; every star except the third gets sprite 1.
    /// </summary>
    public void SelectRatingFiveFive()
    {
        lastRating = 5;
        star5anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 7 and hides star5anim; stars 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingSevenFive()
    {
        lastRating = 7;
        star5anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Static; zeroes the stored rating only.
    /// </summary>
    public static void ClearRatingStaticC()
    {
        lastRating = 0;
    }

    /// <summary>
    /// Records 5 and shows star4anim; stars 1, 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingFiveAltFour()
    {
        lastRating = 5;
        star4anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 8 and hides star2anim; stars 2 to 4 get sprite 1.
    /// </summary>
    public void SelectRatingEightNoTwo()
    {
        lastRating = 8;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 3 and hides star2anim; only star 3 gets sprite 1.
    /// </summary>
    public void SelectRatingThreeNoTwoAlt()
    {
        lastRating = 3;
        star2anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 1 and hides star4anim; stars 2, 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingOneNoFour()
    {
        lastRating = 1;
        star4anim.gameObject.SetActive(false);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Stores 0 and shows star1anim; stars 4 and 5 get sprite 1, the same result as
    /// SelectNoneWithStarOne.
    /// </summary>
    public void SelectNoneWithStarOneB()
    {
        lastRating = 0;
        star1anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[1];
        star5.sprite = starSprites[1];
    }

    /// <summary>
    /// Records 2 and hides star4anim; stars 1 and 3 get sprite 1.
    /// </summary>
    public void SelectRatingTwoNoFourAlt()
    {
        lastRating = 2;
        star4anim.gameObject.SetActive(false);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[0];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 2, shows star2anim and gives stars 1 and 2 sprite 1; OnEnable uses this method for a
    /// stored 2.
    /// </summary>
    public void SelectTwoStars()
    {
        lastRating = 2;
        star2anim.gameObject.SetActive(true);
        star1.sprite = starSprites[1];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[0];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[0];
    }

    /// <summary>
    /// Records 8 and shows star5anim; stars 2, 3 and 5 get sprite 1.
    /// </summary>
    public void SelectRatingEightFive()
    {
        lastRating = 8;
        star5anim.gameObject.SetActive(true);
        star1.sprite = starSprites[0];
        star2.sprite = starSprites[1];
        star3.sprite = starSprites[1];
        star4.sprite = starSprites[0];
        star5.sprite = starSprites[1];
    }
}
