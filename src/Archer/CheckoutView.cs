using UnityEngine;

/// <summary>
/// 结算界面（FightingView 的子节点 CheckoutView_sub）
/// </summary>
public class CheckoutView : MonoBehaviour
{
    public void RefreshView()
    {
    }

    public void HandleGameOverState(LevelController.GameOverState state)
    {
    }
}
