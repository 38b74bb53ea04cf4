/*
 * Shows the player's gold and listens for "UpdateGold" while enabled. On each notice it compares
 * PlayerInfo.PreGold with Gold and restarts a coroutine that moves the text toward the new value
 * in steps 0.1 seconds apart. When the value changed, it also punches the icon's scale. Disabling
 * kills the tween, stops the coroutine and removes the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 金币组件
/// </summary>
public class Coin : MonoBehaviour
{
    public Image imgCoin;

    public Text txtCoin;

    private double preGold;

    private DG.Tweening.Tweener tweener;

    private Coroutine updateCoin;

    private double diffNum;

    private double speed;
    private bool isAdd = true;

    void OnEnable()
    {
        Singleton<Notification>.Instance.RegistNotice("UpdateGold", OnUpdateCoin);
        imgCoin.transform.localScale = Vector3.one;
        txtCoin.text = Utils.NumToAdvancedChinese(Singleton<G.Model.PlayerInfo>.Instance.Gold);
    }

    //局内增加金币
    private void OnUpdateCoin(string _noticName, params object[] obj)
    {
        var newGold = Singleton<G.Model.PlayerInfo>.Instance.Gold;
        preGold = Singleton<G.Model.PlayerInfo>.Instance.PreGold;
        diffNum = System.Math.Abs(newGold - preGold); ;
        // The size of the change goes to diffNum and its direction to isAdd, so the coroutine only
        // ever subtracts from diffNum.
        isAdd = newGold > preGold;

        // The coroutine restarts even when nothing changed; its loop is then skipped and the text
        // is set straight to Gold.
        StopCoroutine();
        updateCoin = StartCoroutine(UpdateCoin());
        if (diffNum <= 0)
        {
            return;
        }

        tweener?.Kill();
        imgCoin.transform.localScale = Vector3.one;
        // Any running punch is killed and the scale reset first, so a punch stopped partway
        // through does not leave the icon resized.
        tweener = imgCoin.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1).SetLoops(2);
    }

    private IEnumerator UpdateCoin()
    {
        // Five equal steps: from 100 to 150 gives diff 50 and speed 10, reaching 150 after five
        // ticks. Any float remainder is covered by the final exact write of Gold.
        speed = diffNum / 5f;
        while (diffNum > 0)
        {
            yield return new WaitForSeconds(0.1f);
            diffNum -= speed;
            if (isAdd)
            {
                preGold += speed;
            }
            else
            {
                preGold -= speed;
            }
            txtCoin.text = Utils.NumToAdvancedChinese((long)preGold);
        }
        txtCoin.text = Utils.NumToAdvancedChinese(Singleton<G.Model.PlayerInfo>.Instance.Gold);
    }


    private void StopCoroutine()
    {
        if (updateCoin != null)
        {
            StopCoroutine(updateCoin);
        }
    }

    void OnDisable()
    {
        tweener?.Kill();
        StopCoroutine();
        Singleton<Notification>.Instance.RemoveNotice("UpdateGold", OnUpdateCoin);
    }
}
