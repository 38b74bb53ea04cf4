// TEMPORARY placeholder by the lead so the build is whole; the hero helper replaces this file entirely.
using System;
using UnityEngine;
using Spine.Unity;
public class Hero
{
    public enum HeroType { Player, AI }
    public enum BodyPart { Head, Body_Top, Body_Bottom }
    public bool isDead;
    public SkeletonAnimation spineAnimation;
    public Hero(HeroConfig cfg, HeroType type, Vector3 bornPos, int level) { }
    public void Update() { }
    public void Relsease() { }
    public void SetHeroPauseState(bool pause) { }
    public HeroType GetHeroType() { return HeroType.Player; }
    public void OnHited(BodyPart bp, int damage, Collider hit = null) { }
    public void AddBuff(BuffType t, float duration, string effectName) { }
    public void AddBuff(BuffType t, float duration, string effectName, float factor) { }
    public void AddHP(float hpAdd) { }
    public int GetHeroMaxHp() { return 0; }
    public int getBaseHeroMaxHp() { return 0; }
    public int GetHeroAttackValue(BodyPart bp) { return 0; }
    public int GetBaseAttackValue() { return 0; }
    public void AddLife() { }
    public void ResumePlayer() { }
    public bool PlaySkill() { return false; }
    public void PlayAnimation(string name, bool loop, bool force, float mix, int track) { }
    public void EnqueWeaponDescriber(WeaponDescriber d) { }
    public void DequeWeaponDescriber() { }
    public string GetAnemyWeaponName() { return null; }
    public void ChangeHeroSkin() { }
    public void ResumeHeroSkin() { }
    public void ReSetColliderSize(float s) { }
    public void SetDeffendSkillEnhance(int v) { }
    public void SetAttackEnhance(int v) { }
    public void SetMaxHp(int v) { }
    public void SetMaxWeaponCount(int v) { }
    public void SetAttackEnhanceWhenPause(int v) { }
    public void SetDeffendSkillEnhanceWhenPause(int v) { }
    public void SetMaxHpWhenPause(int v) { }
    public void SetMaxWeaponCountWhenPause(int v) { }
    public void SetMovementCurve(AnimationCurve c, Transform node) { }
    public void SetRebornRandomPositonFlag(bool f) { }
    public void SetHitFactor(float f) { }
    public void SetHeroRenderQueue(int q) { }
    public void SetPreShootState(float angle, float force) { }
    public void Attack(float angle, float force) { }
    public void OnPreShootStart() { }
    public void SetRefreshScoreEvent(Action<int, HeroType> a) { }
    public void SetRefreshInfoEvent(Action<int, int, int, HeroType> a) { }
    public void SetGameOverEvent(Action<LevelController.GameOverState> a) { }
    public void SetRefreshSkillInfoEvent(Action<float, float> a) { }
    public void SetSkillCdOkEvent(Action a) { }
    public void SetSkillingEvent(Action<float, float> a) { }
}
