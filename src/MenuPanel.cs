using MaskTransitions;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MenuPanel : MonoBehaviour
{
    private bool active = true;
    // Start is called before the first frame update
    void Start()
    {
        // Blocks repeated clicks from starting several loads. It is never reset, since the scene
        // changes.
        active = true;
        // The resolution is forced to fullscreen 1920x1080 each time the menu starts.
        Screen.SetResolution(1920, 1080, true);

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnStartGameButtonDown()
    {
        if (!active) return;
        active = false;


        TransitionManager.Instance.LoadLevel("GameLand",0);
    }
    public void OnExitGameButtonDown()
    {
        Application.Quit();
    }
}
