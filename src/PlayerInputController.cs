/*
 * Stores the latest value from each Input System action callback in public fields that
 * PlayerController polls each frame. Move and rotate are vectors; shoot and dash are button
 * states.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputController : MonoBehaviour
{
    public Vector2 move;
    public bool shoot;
    public bool dash;
    public Vector2 rotate;

    public bool rollUp;
    public bool rollDown;

    // 玩家使用摇杆，GetMoveInput每场回调
    public void GetMoveInput(InputAction.CallbackContext ctx)
    {
        move = ctx.ReadValue<Vector2>();
    }
    public void GetShootInput(InputAction.CallbackContext ctx)
    {
        shoot = ctx.ReadValueAsButton();
    }

    public void GetRotateInput(InputAction.CallbackContext ctx)
    {
        rotate = ctx.ReadValue<Vector2>();
    }

    public void GetDashInput(InputAction.CallbackContext ctx)
    {
        dash = ctx.ReadValueAsButton();
    }

    public void GetRollUpInput(InputAction.CallbackContext ctx)
    {
        // Holds ctx.canceled, so it is true only after the release callback and false after
        // started or performed.
        rollUp = ctx.canceled;
    }
    public void GetRollDownInput(InputAction.CallbackContext ctx)
    {
        rollDown = ctx.canceled;
    }

}
