/*
 * Runs a fixed one-second loading bar. Update advances a timer that starts at zero in Awake and
 * fills the bar, firing the mid-load callback once after 30% of the time. At the end it fires the
 * close callback once and asks UIManager to close the loading view.
 */
using System;
using F;
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : BaseView
{
	private Text textTitle;

	private Text textOrder;

	private Image progressBar;

	private float loadDuration = 1.0f;

	private float timer;

	private Action onLoadMid;

	private Action onCloseCallBack;

	private void Awake()
	{
		timer = 0.0f;
		InitObject();
	}

	private void InitObject()
	{
		textTitle = base.transform.Find("Text_title").GetComponent<Text>();
		textOrder = base.transform.Find("Text_order").GetComponent<Text>();
		progressBar = base.transform.Find("ProgressBg/ProgressFg").GetComponent<Image>();
	}

	public void InitUIData(LevelGroupConfig lgc, SubLevelConfig cfg)
	{
		textTitle.text = lgc.groupName;
		textOrder.text = "第" + cfg.levelID + "关";
		if (progressBar)
		{
			progressBar.fillAmount = 0f;
		}
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer < loadDuration)
		{
			if (progressBar)
			{
				progressBar.fillAmount = timer / loadDuration;
			}
			if (timer > loadDuration * 0.3f)
			{
				onLoadMid?.Invoke();
				// Cleared after invoking so the action runs once rather than on every later frame.
				onLoadMid = null;
			}
		}
		else
		{
			onCloseCallBack?.Invoke();
			onCloseCallBack = null;
			UIManager.Instance.CloseLoadingView();
		}
	}

	internal void SetOnLoadMid(Action delayCall)
	{
		onLoadMid = delayCall;
	}

	internal void SetOnClose(Action delayCall)
	{
		onCloseCallBack = delayCall;
	}
}
