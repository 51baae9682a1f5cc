/*
 * QuitGame ends the application; the call has no effect in the editor.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    public void QuitGame()
    {
        Application.Quit();
    }

}
