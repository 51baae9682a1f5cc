/*
 * The start button emits the game-start event, then destroys this panel's own GameObject.
 */
using TigerForge;
using UnityEngine;




public class StartGamePanel : MonoBehaviour
{
    public void OnStartGameButtonDown()
    {
        //发消息，开始游戏
        EventManager.EmitEvent(EventDefines.Event_GameStart);

        Destroy(this.gameObject);
    }
}
