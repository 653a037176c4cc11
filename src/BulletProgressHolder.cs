/*
 * Counts bullet hits per ally and fires that ally's special-charged callback each time its count
 * reaches its limit. Every Add...Hit call passes its own counter, limit and callback to
 * IncreaseCheckHitProgress, which updates the counter in place.
 */
using UnityEngine;

public class BulletProgressHolder
{
    public int priestBulletProgress;
    public int snakeBulletProgress;
    public int veteranBulletProgress;
    public int owlBulletProgress;
    public int xelgBulletProgress;
    public int girlBulletProgress;

    public const int PRIEST_HIT_LIMIT = 15;
    public const int SNAKE_HIT_LIMIT = 15;
    public const int VETERAN_HIT_LIMIT = 10;
    public const int XELG_HIT_LIMIT = 20;
    /// <summary>
    /// A limit of 1 makes every owl hit fire the callback and leaves the counter at 0.
    /// </summary>
    public const int OWL_HIT_LIMIT = 1;
    public const int GIRL_HIT_LIMIT = 15;

    /// <summary>
    /// These stay null unless the owner assigns them. With no callback, a full counter still
    /// resets, but nothing is signalled.
    /// </summary>
    public SpecialCharged priestSpecialChaged;
    public SpecialCharged snakeSpecialCharged;
    public SpecialCharged veteranSpecialCharged;
    public SpecialCharged girlSpecialCharged;
    public SpecialCharged owlSpecialCharged;
    public SpecialCharged xelgSpecialCharged;
    

    public void AddPriestHit() {
        IncreaseCheckHitProgress(ref priestBulletProgress, PRIEST_HIT_LIMIT,priestSpecialChaged);
    }

    public void AddSnakeHit() {
        IncreaseCheckHitProgress(ref snakeBulletProgress, SNAKE_HIT_LIMIT, snakeSpecialCharged);
    }

    public void AddVeteranHit() {
        IncreaseCheckHitProgress(ref veteranBulletProgress, VETERAN_HIT_LIMIT, veteranSpecialCharged);
    }

    public void AddXelgHit() {
        IncreaseCheckHitProgress(ref xelgBulletProgress, XELG_HIT_LIMIT, xelgSpecialCharged);
    }

    public void AddGirlHit() {
        IncreaseCheckHitProgress(ref girlBulletProgress, GIRL_HIT_LIMIT, girlSpecialCharged);
    }

    public void AddOwlHit() {
        IncreaseCheckHitProgress(ref owlBulletProgress, OWL_HIT_LIMIT, owlSpecialCharged);
    }

    public BulletProgressHolder() {
        priestBulletProgress = 0;
        snakeBulletProgress = 0;
        veteranBulletProgress = 0;
        owlBulletProgress = 0;
        xelgBulletProgress = 0;
        girlBulletProgress = 0;
    }

    public delegate void SpecialCharged();

   /// <summary>
   /// Takes the counter by ref so that one helper can update whichever field the caller passed.
   /// With VETERAN_HIT_LIMIT 10, the tenth call raises the count to 10, resets it to 0 and then
   /// invokes the callback.
   /// </summary>
   public void IncreaseCheckHitProgress(ref int amount, int LIMIT, SpecialCharged abilityChargedCallback) {
        amount = amount + 1;
        if (amount >= LIMIT) {
            amount = 0;
            if(abilityChargedCallback != null) abilityChargedCallback.Invoke();
        }
   }
}
