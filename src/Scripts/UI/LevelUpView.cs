/*
 * Shows a hero's stat gains after a level-up. onShow plays a sound and reads the hero id from
 * args[0]. It then compares the hero's stats at the current and previous level and shows one
 * labelled row for each stat that rose. Last, it sizes the panel to the number of rows. Clicking
 * the view's own Button closes the top view.
 */
using System;
using System.Collections.Generic;
using F;
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LevelUpView : BaseView
{
	private Image imgRoot;

	private Image imgHP;

	private Text txtHP;

	private Image imgAttack;

	private Text txtAttack;

	private Image imgDef;

	private Text txtDef;

	private Button btnMask;

	/// <summary>
	/// Collects each positive gain found by GetAttribute; ShowAttribute uses only its Count to pick
	/// the panel height.
	/// </summary>
	private List<int> addAttributes = new List<int>();

	private void Awake()
	{
		imgRoot = base.transform.Find("Image").GetComponent<Image>();
		imgHP = imgRoot.transform.Find("ImageHP").GetComponent<Image>();
		txtHP = imgHP.transform.Find("txtHP").GetComponent<Text>();
		imgAttack = imgRoot.transform.Find("ImageAttack").GetComponent<Image>();
		txtAttack = imgAttack.transform.Find("txtAttack").GetComponent<Text>();
		imgDef = imgRoot.transform.Find("ImageDef").GetComponent<Image>();
		txtDef = imgDef.transform.Find("txtDef").GetComponent<Text>();
		btnMask = base.transform.GetComponent<Button>();
	}

	protected override void onFirst()
	{
		PointerClickListener.Get(btnMask.gameObject).onClick = OnCloseClick;
	}

	protected override void onShow(params object[] args)
	{
		AudioManager.Instance.playSound("renwushengji");
		// GetAttribute must run first, since ShowAttribute reads the list it fills.
		GetAttribute(Convert.ToInt32(args[0]));
		ShowAttribute();
	}

	private void GetAttribute(int heroId)
	{
		// The hero's current Level is taken as the new level and Level - 1 as the old one; with
		// attack 50 at level 4 and 58 at level 5, the attack row reads +8.
		int level = Singleton<HeroDataMgr>.Instance.GetHeroInfo(heroId).Level;
		HeroConfig heroConfig = Singleton<HeroDataMgr>.Instance.GetHeroConfig(heroId);
		int oldHp = HeroAtributeHelper.GetHPByLevel(heroConfig.hpValue, level - 1);
		int oldAttack = HeroAtributeHelper.GetAttackByLevel(heroConfig.attack, level - 1);
		int oldDeffend = HeroAtributeHelper.GetDeffendByLevel(level - 1);
		int newHp = HeroAtributeHelper.GetHPByLevel(heroConfig.hpValue, level);
		int newAttack = HeroAtributeHelper.GetAttackByLevel(heroConfig.attack, level);
		int newDeffend = HeroAtributeHelper.GetDeffendByLevel(level);
		if (newAttack > oldAttack)
		{
			addAttributes.Add(newAttack - oldAttack);
			txtAttack.text = "攻击力   +" + (newAttack - oldAttack).ToString();
		}
		// A row is hidden when its stat did not rise, and its text then keeps whatever it held
		// before.
		imgAttack.gameObject.SetActive(newAttack > oldAttack);
		if (newHp > oldHp)
		{
			addAttributes.Add(newHp - oldHp);
			txtHP.text = "生命值   +" + (newHp - oldHp).ToString();
		}
		imgHP.gameObject.SetActive(newHp > oldHp);
		if (newDeffend > oldDeffend)
		{
			addAttributes.Add(newDeffend - oldDeffend);
			txtDef.text = "防御力   +" + (newDeffend - oldDeffend).ToString();
		}
		imgDef.gameObject.SetActive(newDeffend > oldDeffend);
	}

	private void ShowAttribute()
	{
		// Height is 520 plus 100 per gain for 0 to 3 gains, so two gains give 720; any other count
		// leaves the size unchanged.
		if (addAttributes.Count == 0)
		{
			imgRoot.rectTransform.sizeDelta = new Vector2(0f, 520f);
		}
		else if (addAttributes.Count == 1)
		{
			imgRoot.rectTransform.sizeDelta = new Vector2(0f, 620f);
		}
		else if (addAttributes.Count == 2)
		{
			imgRoot.rectTransform.sizeDelta = new Vector2(0f, 720f);
		}
		else if (addAttributes.Count == 3)
		{
			imgRoot.rectTransform.sizeDelta = new Vector2(0f, 820f);
		}
	}

	private void OnCloseClick(GameObject go)
	{
		UIManager.Instance.CloseTopView(true);
	}
}
