/*
 * Turns a mouse drag into a shot angle and power. A press records the start point. While the
 * button is held, power comes from drag length and angle from drag direction, and both go to the
 * pre-shoot callback while a colored aim line is drawn. On release, the shoot callback fires if
 * power passed the threshold. Each callback slot holds one handler, which registration replaces.
 * Outside the Gaming state the line is hidden and the shown power is reset to zero.
 */
using G.Model;
using System;
using UnityEngine;
[MonoSingletonPath("[controller]/InputController(用户输入控制)")]
public class InputController : Singleton<InputController>
{
    private Action<float, float> shootAction;
    private Action<float, float> preShootAction;
    private Action onPreshootStart;  //开始蓄力后触发
    private Camera _camMain;  //可能会变
    /// <summary>
    /// Caches the camera, falling back to any camera when Camera.main is missing, and looks again
    /// if the cached one was destroyed.
    /// </summary>
    Camera camMain
    {
        get
        {
            if (!_camMain)
                _camMain = Camera.main;
            if (!_camMain)
                _camMain = UnityEngine.Object.FindObjectOfType<Camera>();
            return _camMain;
        }
    }

    public void RegOnShootCallBack(Action<float, float> action)   //action <角度 , 力度0.0 ~ 1.0>
    {
        shootAction = action;
    }

    public void UnRegOnShootCallBack(Action<float, float> action)
    {
        shootAction = null;
    }

    public void RegPreShootCallBack(Action<float, float> action)  //action <角度 , 力度0.0 ~ 1.0>
    {
        preShootAction = action;
    }

    public void RegOnPreShootStartCallBack(Action action)
    {
        onPreshootStart = action;
    }

    public void UnRegPreShootCallBack(Action<float, float> action)
    {
        preShootAction = null;
    }

    /// <summary>
    /// Power below this value counts as no deliberate drag, both for showing the aim and for
    /// firing.
    /// </summary>
    float minDragDistLimite = 0.2f;  //小于它的力度 被忽略掉
    Vector3[] pos = new Vector3[2];
    Color colorPowerLow = Color.gray;
    Color colorPowerHigh = Color.green;
    Color colorBeyondAngle = Color.red;

    bool operationSettingIsRight { get { return PlayerInfo.Instance.IsDir; } }  // 游戏中右手/左手操作

    bool mouseDownState;
    Vector3 downPosScreen;
    Vector3 downPos;
    Vector3 currentPosScreen;
    Vector3 currentPos;
    float force;
    float angle;
    bool playPreSoundState;
    public void Update()
    {
        if (LevelController.gameState != LevelController.GameState.Gaming)
        {
            if (lr.gameObject.activeSelf)
                lr.gameObject.SetActive(false);
            LevelController.Instance.OnForceChange(0);
            return;
        }


        if (Input.GetMouseButtonUp(0))
        {
            mouseDownState = false;
            if (lr.gameObject.activeSelf)
                lr.gameObject.SetActive(false);

            // force holds the last held frame's value and is reset to 0 on each press, so a tap
            // that never moved far releases nothing.
            if (force > minDragDistLimite)   // 力度过微弱时 ，视作无效拖动
            {
                //任何情况都触发
                shootAction?.Invoke(angle, force);
                LevelController.Instance.OnForceChange(0);
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            mouseDownState = true;
            downPosScreen = Input.mousePosition;
            downPos = camMain.ScreenToWorldPoint(downPosScreen);
            force = 0;    // 每次按下重新蓄力，不沿用上一次的力度
            playPreSoundState = true;
        }
        else if (mouseDownState && Input.GetMouseButton(0))
        {
            currentPosScreen = Input.mousePosition;
            currentPos = camMain.ScreenToWorldPoint(currentPosScreen);

            // Power is the screen-space drag length over a fifth of the screen width. On a
            // 1000-pixel-wide screen a 100-pixel drag gives 0.5, and 200 pixels or more gives full
            // power after clamping.
            var dist = Vector3.Distance(downPosScreen, currentPosScreen);
            var limitLen = Screen.width * 0.2f;
            force = dist / limitLen;

            if (force < minDragDistLimite)    // 力度小于0.2 不算故意射击
                return;
            // The start callback fires once per press, on the first frame power crosses the
            // threshold.
            if (playPreSoundState)
            {
                onPreshootStart?.Invoke();
                playPreSoundState = false;
            }
            force = Mathf.Clamp01(force);  //0 ~ 1

            var vect = (currentPos - downPos).normalized;
            //角度计算
            angle = Vector3.Angle(vect, operationSettingIsRight ? Vector3.right : Vector3.left);
            var isDown = Vector3.Dot(Vector3.up, vect) < 0f;

            // Right-hand mode makes downward drags negative, and left-hand mode makes upward drags
            // negative.
            if (operationSettingIsRight)
            {
                if (isDown)
                    angle = -angle;
            }
            else
            {
                if (!isDown)
                    angle = -angle;
            }
            angle = Mathf.Clamp(angle, -50, 70);   // 有效懈击角度区间

            if (preShootAction != null)
            {
                preShootAction(angle, force);
                // The line turns red when the angle is within a degree of either clamp limit,
                // which covers every clamped value; for example, a straight-up drag measures 90
                // and becomes 70.
                UpdatePreShootDir(downPos, currentPos, force, angle > 69 || angle < -49);
                LevelController.Instance.OnForceChange(force);
            }
        }
        else
        {
            if (lr.gameObject.activeSelf)
                lr.gameObject.SetActive(false);
        }
    }


    LineRenderer lr_;
    /// <summary>
    /// Created on first use; the nested lr read during setup returns lr_ because it is already
    /// assigned.
    /// </summary>
    LineRenderer lr
    {
        get
        {
            if (lr_ == null)
            {
                lr_ = new GameObject("line_tip").AddComponent<LineRenderer>();
                lr_.useWorldSpace = true;
                lr_.endWidth = lr.startWidth = 0.18f;
                lr_.material = new Material(Shader.Find("Legacy Shaders/Diffuse"));
                lr_.gameObject.layer = LayerMask.NameToLayer("hero_fighting");
            }
            return lr_;
        }
    }

    void UpdatePreShootDir(Vector3 startPos, Vector3 endPos, float force, bool isBeyondAngle)
    {
        if (!lr.gameObject.activeSelf)
            lr.gameObject.SetActive(true);
        pos[0] = startPos;
        pos[1] = endPos;
        lr.SetPositions(pos);

        Color co;
        if (isBeyondAngle)
        {
            lr.material.color = lr.startColor = lr.endColor = co = colorBeyondAngle;
            lr.material.color = co;
            return;
        }

        // Within the allowed angle, the color blends from gray at zero power to green at full
        // power.
        lr.material.color = lr.startColor = lr.endColor = co = Color.Lerp(colorPowerLow, colorPowerHigh, force);
        lr.material.color = co;

    }
}
