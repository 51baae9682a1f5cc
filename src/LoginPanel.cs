/*
 * Sets GameManager's current player to the typed name, or to a fixed placeholder when the field is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour
{
    public InputField inp;
    
    public void OnConfirmButton()
    {
        if(inp.text.Equals(""))
            GameManager.Instance.SetCurPlayer("[空白]");
        else
        GameManager.Instance.SetCurPlayer(inp.text);
    }
}
