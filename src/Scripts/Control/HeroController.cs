/*
 * Holds the player and AI heroes and drives them. Update ticks the AI before the player each
 * frame, the helpers query or pause them, and Release tears both down and clears the references.
 */
using G.Model;
using UnityEngine;
[MonoSingletonPath("[controller]/HeroController(角色控制器)")]
public class HeroController : Singleton<HeroController>
{
    public Hero heroPlayer;
    public Hero heroAI;
    public void Update()
    {
        if (heroAI != null)
            heroAI.Update();
        if (heroPlayer != null)
            heroPlayer.Update();
    }

    #region PUBLILC_MEMBER_FUNCTION

    public bool IsPlayerDead()
    {
        // A missing player counts as dead.
        return heroPlayer == null || heroPlayer.isDead;
    }

    public void SetHeroPauseState(Hero.HeroType heroType, bool state)
    {
        if (heroType == Hero.HeroType.AI)
            heroAI.SetHeroPauseState(state);
        else
            heroPlayer.SetHeroPauseState(state);
    }

    public void SetHeroPauseState(bool state)
    {

        // Pauses or resumes both heroes together.
        heroAI.SetHeroPauseState(state);
        heroPlayer.SetHeroPauseState(state);
    }

    /// <summary>
    /// Returns the opposing hero: the player for AI, and the AI for any other type.
    /// </summary>
    public Hero GetEnemyHero(Hero.HeroType heroType)
    {
        if (heroType == Hero.HeroType.AI)
        {
            return heroPlayer;
        }
        return heroAI;
    }

    internal void Release()
    {
        if (heroAI != null)
            heroAI.Relsease();

        if (heroPlayer != null)
            heroPlayer.Relsease();

        heroAI = null;
        heroPlayer = null;
    }

    #endregion
}
